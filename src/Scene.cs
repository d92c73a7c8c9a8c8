/*
 * Base class for the menu and game scenes. It relays game control requests through static events,
 * so every scene raises the same shared events, and it subscribes the subclass's connection and
 * login-finished handlers while enabled. It also chains a version check or product-info reply into
 * an asset-bundle request: each step unsubscribes itself, subscribes GetAssetBundle and requests
 * the bundle. GetAssetBundle then stores the version, reports the bundle loaded if it is not yet
 * flagged, and loads the intro asset when the intro scene is current.
 */
using UnityEngine;


/**
 * \ingroup common
 * \file Scene.cs
 * \brief This game class takes care of initializing a level.
 **/
public abstract class Scene : MonoBehaviour 
{
    #region Public Fields

    public delegate void OnRestart();
    /// <summary>
    /// The events are static, so handlers stay subscribed across scene instances until they are
    /// removed.
    /// </summary>
    public static event OnRestart onRestart;

    public delegate void OnPause(bool isPause);
    public static event OnPause onPause;   

    public delegate void OnStartGame();
    public static event OnStartGame onStartGame;

    public delegate void OnQuitGame();
    public static event OnQuitGame onQuitGame;

    public delegate void OnLevelList();
    public static event OnLevelList onLevelList;

    public delegate void OnRetryLevel();
    public static event OnRetryLevel onRetryLevel;

    public delegate void OnNextLevel();
    public static event OnNextLevel onNextLevel;

    #endregion

    #region Private Fields
    /// <summary>
    /// Panel to open on start instead of the normal login flow. NONE means no request.
    /// </summary>
    protected PANEL _toPanel;

    #endregion

    #region Public Properties

    public PANEL toPanel
    {
        get
        {
            return _toPanel;
        }
        set
        {
            _toPanel = value;
        }
    }
    #endregion

    #region Unity MonoBehaviour Functions

    void OnEnable()
    {
        NetworkCommunication.OnConnection += CheckConnection;
        NetworkCommunication.OnLoginGameFinished += OnLoginGameFinished;
    }

    void OnDisable()
    {
        NetworkCommunication.OnConnection -= CheckConnection;
        NetworkCommunication.OnLoginGameFinished -= OnLoginGameFinished;
    }
    #endregion

    #region Public Functions

    /// <summary>
    /// Unsubscribes itself first, so one request produces one handling. data must be an integer
    /// string: Convert.ToInt32 throws FormatException otherwise and returns 0 for null. For
    /// example, a stored -1 (never saved) and data "12" result in 12 being saved.
    /// </summary>
    public void GetAssetBundle(string data)
    {
        NetworkCommunication.OnGetBundleVersion -= GetAssetBundle;

        int bundleVersion = PlayerPrefs.GetInt("BigTimeBundleVersion", -1);
        int newBundleVersion = System.Convert.ToInt32(data);

        if (bundleVersion != newBundleVersion)
        {
            bundleVersion = newBundleVersion;
            PlayerPrefs.SetInt("BigTimeBundleVersion", bundleVersion);
        }

        // The network layer is told about the bundle only while the loaded flag is still 0.
        if (PlayerPrefs.GetInt("BigTimeBundleLoaded", 0) == 0)
        {
            NetworkCommunication.Instance.AssetBundleLoaded();
        }
      
        ForegroundManager.Instance.HideLoader();
        
        if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
        {
            if (PlatformPanelManager.Instance.currentScene == SCENE.INTRO)
            {
                PlatformPanelManager.Instance.LoadIntroAsset();
            }
        }
        else
        {
            if (SceneManager.Instance.currentScene == SCENE.INTRO)
            {
                SceneManager.Instance.LoadIntroAsset();
            }
        }
    }
    /// <summary>
    /// Versions the check complete.
    /// </summary>
    /// <param name="data">Data.</param>
    public void VersionCheckComplete(string data)
    {
        NetworkCommunication.OnCheckVersion -= VersionCheckComplete;
        // GetAssetBundle is subscribed before the request is sent, so the reply is caught.
        // ReceivedProductInfo ends the same way.
        NetworkCommunication.OnGetBundleVersion += GetAssetBundle;
        NetworkCommunication.Instance.GetAssetBundle();
    }

    public void ReceivedProductInfo()
    {
        NetworkCommunication.OnGetProductInfo -= ReceivedProductInfo;
        NetworkCommunication.OnGetBundleVersion += GetAssetBundle;
        NetworkCommunication.Instance.GetAssetBundle();
    }

    /// <summary>
    /// A saved flag of 1 means the tutorial has been seen, so IS_FIRST_TIME_TUTORIAL is cleared and
    /// game selection opens. Any other value opens the first tutorial.
    /// </summary>
    public void CheckFirstTimeTutorial()
    {
        if(PlayerPrefs.GetInt("BigTimeFirstTimeTutorial", 0) == 1)
        {
            Constants.IS_FIRST_TIME_TUTORIAL = false;
            PanelManager.Instance.OpenPanel(PANEL.GAME_SELECTION);
        }
        else
        {
            Constants.IS_FIRST_TIME_TUTORIAL = true;
            PanelManager.Instance.OpenPanel(PANEL.FIRST_TUTORIAL);
        }
    }

    protected abstract void OnLoginGameFinished();

    protected abstract void CheckConnection(bool isConnect, REST rest);

    #endregion

    #region Cleanup
    /// <summary>
    /// A sort of Deconstructor
    /// </summary>
    void OnDestroy()
    {
        CleanupEvents();
    }

    /// <summary>
    /// Gets rid of Event Handler Memory Leaks
    /// </summary>
    public void CleanupEvents()
    {
        // Removing a handler that isn't subscribed does nothing, so calling this more than once
        // has no further effect.
        NetworkCommunication.OnGetProductInfo -= ReceivedProductInfo;
        NetworkCommunication.OnCheckVersion -= VersionCheckComplete;
        NetworkCommunication.OnGetBundleVersion -= GetAssetBundle;
    }
    #endregion

    #region Logic Functions

    /// <summary>
    /// The restart is followed by an unpause, so listeners end in the running state.
    /// </summary>
    public void CallRestartGame()
    {
        if (onRestart != null)
        {
            onRestart();
        }
        if (onPause != null)
        {
            onPause(false);
        }
    }

    public void PauseGame()
    {
        if(onPause != null)
        {
            onPause(true);
        }
    }

    public void ResumeGame()
    {
        if(onPause != null)
        {
            onPause(false);
        }
    }

    public void CallStartGame()
    {
        if(onStartGame != null)
        {
            onStartGame();
        }
    }

    public void CallQuitGame()
    {
        if(onQuitGame != null)
        {
            onQuitGame();
        }
    }

    public void CallRetryLevel()
    {
        if(onRetryLevel != null)
        {
            onRetryLevel();
        }
    }

    public void CallLevelScreen()
    {
        if(onLevelList != null)
        {
            onLevelList();
        }
    }

    public void CallNextLevel()
    {
        if(onNextLevel != null)
        {
            onNextLevel();
        }
    }


    // Update is called once per frame
    void Update()
    {      
        // Touch effects run here only outside the game scene, and only while a panel is open.
        if( (ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene != SCENE.GAME) ||
            (!ExclusiveConstants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene != SCENE.GAME))
        {
            if (PanelManager.Instance.type != PANEL.NONE)
            {
                foreach (Touch touch in Input.touches)
                {
                    if (touch.phase == TouchPhase.Began)
                    {
                        ForegroundManager.Instance.PlayTouchEffectAtPosition(touch.position);
                    }
                }
            }

        }
    }

    #endregion
}
