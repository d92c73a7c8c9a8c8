/*
 * Title screen panel that keeps the loader up through first-play setup and, when play is pressed,
 * closes itself, destroys its object and restarts the game. Awake fills unassigned references,
 * OnPanelReady manages the loader, and ClickPlay hands CleanUp to the panel manager as the close
 * callback. CleanUp uses SINGLE_GAME_PLATFORM to pick either the platform manager or the scene
 * manager, both for the restart and for the challenge-or-tutorial choice.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;



public class GameTitle : Panel
{
    public GameObject page;
    public Button playButton;

    private void Awake()
    {
        
        // When the inspector leaves these fields empty, they fall back to a child named Page1 and
        // the first Button below this object; a missing Page1 child throws here.
        if (page == null)
        {
            page = transform.Find("Page1").gameObject;
        }

        if (playButton == null)
        {
            playButton = GetComponentInChildren<Button>();
        }

        page.SetActive(true);
    }

    private void OnEnable()
    {
        base.OnEnabled();
    }

    public override void Init()
    {
        base.Init();

        _panelType = PANEL.GAME_TITLE;
        _isShowStripPanel = true;
    }

    public override void OnPanelReady()
    {
        base.OnPanelReady();

        if (Constants.IS_FIRST_PLAY)
        {
            ForegroundManager.Instance.ShowLoader(true);

            StartCoroutine(WaitForUserGet());
        }
        else
        {
            ForegroundManager.Instance.HideLoader();
        }
    }

    IEnumerator WaitForUserGet()
    {
        // Polls once per frame until first-play setup has cleared the flag and no load is in
        // progress, so the loader stays visible for the whole wait.
        while (Constants.IS_FIRST_PLAY || ForegroundManager.Instance.isLoading)
        {
            yield return new WaitForEndOfFrame();
        }

        ForegroundManager.Instance.HideLoader();
    }

    public override void AddListeners()
    {
        base.AddListeners();

        playButton.onClick.AddListener(ClickPlay);
    }

    public override void RemoveListeners()
    {
        playButton.onClick.RemoveAllListeners();
    }

    void ClickPlay()
    {
        ForegroundManager.Instance.PlayTouchEffectForwardSound();

        page.SetActive(false);

        // CleanUp is given as the callback for closing this panel, so the destroy, restart and
        // in-game view choice go through the panel manager's close.
        PanelManager.Instance.CloseCurrentPanel(CleanUp);
    }

    void CleanUp()
    {
        Destroy(this.gameObject);

        Resources.UnloadUnusedAssets();

        if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
        {
            PlatformPanelManager.Instance.Restart();
        }
        else
        {
            SceneManager.Instance.Restart();
        }

        ForegroundManager.Instance.ingameUI.gameObject.SetActive(false);

        if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
        {
            if (PlatformPanelManager.Instance.CheckTutorial() == false)
            {
                PlatformPanelManager.Instance.ShowInGameChallenge();
            }
            else
            {
                PlatformPanelManager.Instance.ShowInGameTutBar();
            }
        }
        else
        {
            if (SceneManager.Instance.CheckTutorial() == false)
            {
                SceneManager.Instance.ShowInGameChallenge();
            }
            else
            {
                SceneManager.Instance.ShowInGameTutBar();
            }
        }
    }
}
