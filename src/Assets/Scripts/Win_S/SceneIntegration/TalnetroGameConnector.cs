/*
 * Connects a game to the platform. It forwards handlers to Scene's static events, passes the
 * game-over score to PlatformPanelManager and ticket events to ScoreManager, and answers tutorial
 * and priority questions from their current state. Paused starts true, so InteractionAllowed
 * returns false until something clears it.
 */
using UnityEngine;

public class TalnetroGameConnector : MonoBehaviour
{
	public bool Paused = true;
	
    /// <summary>
    /// SetDelegates adds the value these events hold at that moment. Delegates are immutable, so
    /// handlers subscribed here later do not reach Scene, and a null event adds nothing.
    /// </summary>
    public static event Scene.OnRestart _onRestart;
    public static event Scene.OnPause _onPause;
    public static event Scene.OnStartGame _onStartGame;
    public static event Scene.OnQuitGame _onQuitGame;
    public static event Scene.OnLevelList _onLevelList;
    public static event Scene.OnRetryLevel _onRetryLevel;
    public static event Scene.OnNextLevel _onNextLevel;

    public void SetDelegates()
    {
        Scene.onRestart += _onRestart;
        Scene.onPause += _onPause;
        Scene.onStartGame += _onStartGame;
        Scene.onQuitGame += _onQuitGame;
        Scene.onLevelList += _onLevelList;
        Scene.onRetryLevel += _onRetryLevel;
        Scene.onNextLevel += _onNextLevel;
    }

    /// <summary>
    /// Takes four handlers directly and uses the static events only for level list, retry and next
    /// level. RemoveDelegates subtracts only the static events' values, so handlers passed here
    /// stay on Scene.
    /// </summary>
    public void SetDelegates(Scene.OnStartGame onStartGame, Scene.OnRestart onRestart, Scene.OnPause onPause, Scene.OnQuitGame onQuitGame)
    {
        Scene.onRestart += onRestart;
        Scene.onPause += onPause;
        Scene.onStartGame += onStartGame;
        Scene.onQuitGame += onQuitGame;
        Scene.onLevelList += _onLevelList;
        Scene.onRetryLevel += _onRetryLevel;
        Scene.onNextLevel += _onNextLevel;
    }

    /// <summary>
    /// Each subtraction removes the last matching occurrence, so calling SetDelegates twice needs
    /// two removals.
    /// </summary>
    public void RemoveDelegates()
    {
        Scene.onRestart -= _onRestart;
        Scene.onPause -= _onPause;
        Scene.onStartGame -= _onStartGame;
        Scene.onQuitGame -= _onQuitGame;
        Scene.onLevelList -= _onLevelList;
        Scene.onRetryLevel -= _onRetryLevel;
        Scene.onNextLevel -= _onNextLevel;
    }

    public void TransitionToGameOver(EncryptedGameVariable encryptedScore, int highestPuzzleSolved =0)
    {
        PlatformPanelManager.Instance.GameOver(encryptedScore, highestPuzzleSolved);
    }

    /// <summary>
    /// Both checks require an active tutorial; this one is true for any step past 0, while
    /// CheckForFirstTutorial is true only at step 0.
    /// </summary>
    public bool CheckForTutorial()
    {
        if (PlatformPanelManager.Instance.CheckTutorial() && PlatformPanelManager.Instance.tutorialStep > 0)
        {
            return true;
        }
        return false;
    }

    public bool CheckForFirstTutorial()
    {
        if (PlatformPanelManager.Instance.CheckTutorial() && PlatformPanelManager.Instance.tutorialStep == 0)
        {
            return true;
        }
        return false;
    }

    public bool IsTutorialReady()
    {
        if (PlatformPanelManager.Instance.CheckTutorial() && PlatformPanelManager.Instance.IsTutorialReady())
        {
            return true;
        }
        return false;
    }

    public void ShowInGameTutorial()
    {
        PlatformPanelManager.Instance.ShowInGameTutorial(false);
    }

    public void FinishedStepTutorial()
    {
        PlatformPanelManager.Instance.FinishedStepTutorial(true);
    }

    public void AddEventToScore(string eventId, bool addFakeTickets = false)
    {
        ScoreManager.Instance.QueueGameTickets(eventId, addFakeTickets, false);
    }

    public void AddEventToScoreWithPosition(string eventId, Vector3 startPos, bool addFakeTickets = false)
    {
        ScoreManager.Instance.QueueGameTickets(eventId, startPos, addFakeTickets, false);
    }

    /// <summary>
    /// An open popup takes precedence, so the game has priority only when no popup is shown and the
    /// current scene is GAME.
    /// </summary>
    public bool GameHasPriority()
    {
        if (ForegroundManager.Instance.isPopupShow)
        {
            return false;
        }
        if (PlatformPanelManager.Instance.currentScene == SCENE.GAME)
        {
            return true;
        }
        return false;
    }

    public bool MainMenuHasPriority()
    {
        if (PlatformPanelManager.Instance.GameUIScene.activeInHierarchy 
            && PlatformPanelManager.Instance.currentScene == SCENE.MAIN)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Apart from Paused, input is blocked only at step 0 or at or past maxTutorialStep, and only
    /// while the challenge or tutorial bar is showing. With maxTutorialStep 3, step 1 with the bar
    /// shown still returns true.
    /// </summary>
    public bool InteractionAllowed()
    {
        if (Paused)
        {
            return false;
        }

        if (PlatformPanelManager.Instance.tutorialStep == 0)
        {
            if (PlatformPanelManager.Instance.isShowChallenge || PlatformPanelManager.Instance.isShowTutBar)
            {
                return false;
            }
        }
        if (PlatformPanelManager.Instance.tutorialStep >= PlatformPanelManager.Instance.maxTutorialStep)
        {
            if (PlatformPanelManager.Instance.isShowChallenge || PlatformPanelManager.Instance.isShowTutBar)
            {
                return false;
            }
        }
        
        return true;
    }

    /// <summary>
    /// Returns -1 when neither the challenge nor the tutorial bar is shown, whatever the stored
    /// step.
    /// </summary>
    public int GetCurrentTutorialStep()
    {
        if (PlatformPanelManager.Instance.isShowChallenge || PlatformPanelManager.Instance.isShowTutBar)
        {
            return PlatformPanelManager.Instance.tutorialStep;
        }
        return -1;
    }
}
