/*
 * Coordinates game flow between the external mini-game manager, the player and the block spawner:
 * start, game over, reset, pause and resume, plus a four-step scripted tutorial. StartGame waits
 * one second, and then for any challenge panel to close, before enabling the player and queuing
 * the first block. Pause and resume act only while a game is playing and only on a real change of
 * state. Each tutorial step is a coroutine that freezes the spawner, waits for a touch or Space,
 * makes the player jump, waits for the landing and sets its flag.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TALNETRO.MiniGame;
using TALNETRO;

public class LLManager : Singleton<LLManager>
{
    bool paused;
    bool playing;

    public TALNETRO.MiniGame.GameManager talnetroManager;

    bool[] tutorialStep = new bool[4]; 
    
    private void Awake()
    {
        Messenger.AddListener<QualitySetting>("OnSetQuality", OnSetQuality);
    }

    /// <summary>
    /// HIGH sets 2, MEDIUM 1 and LOW 0; any other value leaves antiAliasing unchanged.
    /// </summary>
    private void OnSetQuality(QualitySetting setting)
    {
        switch (setting)
        {
            case QualitySetting.HIGH:
                QualitySettings.antiAliasing = 2;
                break;
            case QualitySetting.MEDIUM:
                QualitySettings.antiAliasing = 1;
                break;
            case QualitySetting.LOW:
                QualitySettings.antiAliasing = 0;
                break;
        }
    }

    public void StartGame()
    {
        playing = true;
        paused = false;
        StartCoroutine(WaitToStart());
    }

    IEnumerator WaitToStart()
    {
        // Wait 1 second after start to begin spawning.
        yield return new WaitForSeconds(1f);
        // Checks once per frame until the challenge panel is closed.
        while(PlatformPanelManager.Instance.isShowChallenge)
        {
            yield return null;
        }
        Singleton<PlayerController>.Instance.OnStart();
        Singleton<BlockSpawner>.Instance.SpawnNextBlock();
    }

    public void GameOver()
    {
        playing = false;
        Singleton<PlayerController>.Instance.PlayDeath();
        talnetroManager.GameOver();
    }

    /// <summary>
    /// The player is reset first, so the spawner's PlaceRestack reads the player's reset position.
    /// </summary>
    public void Reset()
    {
        playing = false;
        Singleton<PlayerController>.Instance.Reset();
        Singleton<BackgroundManager>.Instance.Reset();
        Singleton<BlockSpawner>.Instance.Reset();
    }

    public void OnPause()
    {
        if (!paused && playing)
        {
            paused = true;
            Singleton<BlockSpawner>.Instance.OnPause();
            Singleton<PlayerController>.Instance.OnPause();
        }
    }

    public void OnResume()
    {
        if (paused && playing)
        {
            paused = false;
            Singleton<BlockSpawner>.Instance.OnResume();
            Singleton<PlayerController>.Instance.OnResume();
        }
    }

    public void BeginTutorialStep(int step)
    {
        switch(step)
        {
            case 0:
                StartCoroutine(TutStep0());
                break;
            case 1:
                StartCoroutine(TutStep1());
                break;
            case 2:
                StartCoroutine(TutStep2());
                break;
            case 3:
                StartCoroutine(TutStep3());
                break;
        }
    }

    /// <summary>
    /// OnPause runs 0.2 s later and acts only if a game is playing and not already paused.
    /// </summary>
    public void CompleteTutorial()
    {
        DOVirtual.DelayedCall(0.2f, OnPause);
    }

    /// <summary>
    /// Throws for a step outside 0 to 3.
    /// </summary>
    public bool CheckTutorialStep(int step)
    {
        return tutorialStep[step];
    }

    /// <summary>
    /// The first block is spawned directly, not through SpawnNextBlock, and frozen mid-slide after
    /// 0.75 s. The player is only started after the first input, so it cannot act before then.
    /// </summary>
    IEnumerator TutStep0()
    {
        // Spawn the first block, then pause it shortly after.
        Singleton<BlockSpawner>.Instance.Spawn();

        var t = DOVirtual.DelayedCall(0.75f, () =>
        {
            Singleton<BlockSpawner>.Instance.OnPause();
        });

        yield return t.WaitForCompletion();

        // Exits on any active touch, or on the frame Space is pressed.
        while(Input.touchCount <= 0 && !Input.GetKeyDown(KeyCode.Space))
        {
            yield return null;
        }

        Singleton<BlockSpawner>.Instance.OnResume();
        Singleton<PlayerController>.Instance.OnStart();
        Singleton<PlayerController>.Instance.DoJump();

        // canJump turns true again when the player lands on a block or the start platform.
        while(!Singleton<PlayerController>.Instance.canJump)
        {
            yield return null;
        }

        tutorialStep[0] = true;
    }

    /// <summary>
    /// Assumes the player was already started in step 0; waits 1.25 s before freezing the spawner.
    /// </summary>
    IEnumerator TutStep1()
    {
        var t = DOVirtual.DelayedCall(1.25f, () =>
        {
            Singleton<BlockSpawner>.Instance.OnPause();
        });

        yield return t.WaitForCompletion();

        while (Input.touchCount <= 0 && !Input.GetKeyDown(KeyCode.Space))
        {
            yield return null;
        }

        Singleton<BlockSpawner>.Instance.OnResume();
        Singleton<PlayerController>.Instance.DoJump();

        while (!Singleton<PlayerController>.Instance.canJump)
        {
            yield return null;
        }

        tutorialStep[1] = true;
    }

    IEnumerator TutStep2()
    {
        var t = DOVirtual.DelayedCall(1.25f, () =>
        {
            Singleton<BlockSpawner>.Instance.OnPause();
        });

        yield return t.WaitForCompletion();

        while (Input.touchCount <= 0 && !Input.GetKeyDown(KeyCode.Space))
        {
            yield return null;
        }

        Singleton<BlockSpawner>.Instance.OnResume();
        Singleton<PlayerController>.Instance.DoJump();

        while (!Singleton<PlayerController>.Instance.canJump)
        {
            yield return null;
        }

        tutorialStep[2] = true;
    }

    /// <summary>
    /// Stops the pickup's loop and places it 3 units above the player, so the jump reaches it and
    /// starts a restack.
    /// </summary>
    IEnumerator TutStep3()
    {
        Singleton<BlockSpawner>.Instance.OnPause();
        Singleton<BlockSpawner>.Instance.restackTween.Kill();
        Singleton<BlockSpawner>.Instance.restackItem.transform.position = Singleton<PlayerController>.Instance.transform.position + Vector3.up * 3f;

        while (Input.touchCount <= 0 && !Input.GetKeyDown(KeyCode.Space))
        {
            yield return null;
        }

        Singleton<PlayerController>.Instance.DoJump();

        while (!Singleton<PlayerController>.Instance.canJump)
        {
            yield return null;
        }

        tutorialStep[3] = true;
    }
}
