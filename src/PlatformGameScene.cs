/*
 * Sets up the in-game scene around a loaded game. Awake finds the midground canvas, the game-over
 * panel, the foreground fade objects and the scene background, and starts the fade at 0.75 alpha.
 * StartPlaying must run before the tutorial, challenge and tutorial-bar methods are used, because
 * it creates those UI pieces under the midground canvas. It also removes the fade, starts the game
 * on a single-game platform and destroys the background. Update plays touch effects and
 * deactivates the fade panel once its animation reports hidden. If login finishes while the
 * game-over panel is showing, the end score is submitted and the best score refreshed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/**
 * \ingroup common
 * \file PlatformGameScene.cs
 * \brief This game class takes care of initializing a level.
 **/
public class PlatformGameScene : Scene 
{
    #region Private Fields

    private GameObject _background;
    private GameObject _middleCanvas;
    private GameObject _title;  

    private Gameover _gameover;
    private FingerTutorial _fingerTutorial;
    private InGameChallenge _ingameChallenge;
    private InGameTutorialBar _ingameTutorialBar;

    private GameObject _foregroundFadePanel;
    private GameObject _foregroundFade;
    /// <summary>
    /// Alpha that the fade returns to when the scene is disabled.
    /// </summary>
    private readonly float _foregroundDefaultAlpha = 0.8f;

    /// <summary>
    /// Text of the Help resource, empty until Start or StartPlaying loads it. Start skips it for
    /// slot games; StartPlaying does not.
    /// </summary>
    private string _helpText = string.Empty;
    #endregion
       
    #region Public Properties

    public Gameover gameoverPanel
    {
        get
        {
            return _gameover;
        }
    }

    public string helpData
    {
        get
        {
            return _helpText;
        }
    }

    /// <summary>
    /// Tutorial step count, or 0 until StartPlaying has created the finger tutorial.
    /// </summary>
    public int maxHelpStep
    {
        get
        {
            if(_fingerTutorial != null)
            {
                return _fingerTutorial.MaxStep;
            }
            return 0;
        }
    }

    public bool IsTutorialReady
    {
        get
        {
            if(_fingerTutorial != null)
            {
                return _fingerTutorial.IsReady;
            }
            return false;
        }
    }

    #endregion

    #region Public Functions
    /// <summary>
    /// Uses the same conditions under which StartPlaying creates _fingerTutorial, so it only has an
    /// effect after StartPlaying has run.
    /// </summary>
    public void ShowTutorialAtLocation(Vector3 viewPort, int step = 0)
    {
        if(ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.CheckTutorial())
        {
            _fingerTutorial.FadeInWithLocation(viewPort, step);
        }
    }

    public void ShowTutorial(int step = 0)
    {
        if (ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.CheckTutorial())
        {
            _fingerTutorial.FadeIn(step);
        }
    }

    /// <summary>
    /// _ingameChallenge is null until StartPlaying creates it.
    /// </summary>
    public void ShowChallenge()
    {
        _ingameChallenge.Show();
    }

    /// <summary>
    /// _ingameTutorialBar is null until StartPlaying creates it.
    /// </summary>
    public void ShowTutorialBar()
    {
        _ingameTutorialBar.Show();
    }

    #region overrides
    /// <summary>
    /// Connection changes only update the foreground indicator and the open panel. No popup or
    /// logout happens here.
    /// </summary>
    protected override void CheckConnection(bool isConnect, REST rest)
    {
        ForegroundManager.Instance.UpdateConnection(isConnect);
        if (PanelManager.Instance.type != PANEL.NONE)
        {
            PanelManager.Instance.currentPanel.isConnect = isConnect;
        }
    }

    protected override void OnLoginGameFinished()
    {
        // Work is done only while the game-over panel is showing. The open panel is then cast to
        // Gameover, so that panel must be the current one.
        if (_gameover.gameObject.activeSelf)
        {
            // A player without a name gets OnLeaderFailed instead of a score update.
            if (PlayerProfile.Name != null && PlayerProfile.Name != string.Empty)
            {
                long score = 0;
                // score stays 0 when no end score is stored. On other platforms nothing is
                // submitted and only the best score is refreshed.
                if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
                {
                    if (PlatformPanelManager.Instance.EndScore != null && PlatformPanelManager.Instance.EndScore != string.Empty)
                    {
                        score = TALNETRO.Encryption.DecryptLong("<address-salt>", "<lock-salt>",
                            PlatformPanelManager.Instance.EndScore);
                    }
                    NetworkCommunication.Instance.AddUserScoreLB(PlatformPanelManager.Instance.gameInfo.IdAsString, score);
                }
                ((Gameover)PanelManager.Instance.currentPanel).UpdateBestScore();
            }
            else
            {
                ((Gameover)PanelManager.Instance.currentPanel).OnLeaderFailed();
            }
        }

        ForegroundManager.Instance.HideLoader();
    }
    #endregion

    #endregion

    #region Unity MonoBehaviour Functions


    void Awake()
    {     
        // Find all canvases
        if (_middleCanvas == null)
        {           
            _middleCanvas = GameObject.Find("MidgroundCanvas");
            // Passing true includes inactive children, so the game-over panel is found even while
            // hidden. The first match is used.
            _gameover = _middleCanvas.GetComponentsInChildren<Gameover>(true)[0];
            // Creates an empty ad list only when none exists yet.
            if (Constants.AD_LISTS == null)
            {
                Constants.AD_LISTS = new AdShowList(null,null,null);
            }              
        }
        if (_foregroundFadePanel == null)
        {
            _foregroundFadePanel = GameObject.Find("MiniGameForegroundPanel");
        }
        if (_foregroundFade == null)
        {
            
            _foregroundFade = GameObject.Find("GameForegroundFade");
            if (_foregroundFade != null)
            {
                // The scene begins with the fade at 0.75 alpha; StartPlaying later drops it to 0.
                _foregroundFade.GetComponent<GameFadeAnimation>().FadeIn(0.75f, false);
            }
        }
        if (_background == null)
        {            
            _background = GameObject.Find("BackgroundGameScene");          
        }

        float ambient = 0.83137256f;// 212/255 grey color
        RenderSettings.ambientLight = new Color(ambient, ambient, ambient);
    }    
    

    /// <summary>
    /// Besides unsubscribing, this activates the fade panel and fades it back to 0.8 alpha on the
    /// way out.
    /// </summary>
    void OnDisable()
    {
        NetworkCommunication.OnConnection -= CheckConnection;
        NetworkCommunication.OnLoginGameFinished -= OnLoginGameFinished;
        ShowForegroundFade(_foregroundDefaultAlpha);
    }

        
    /// <summary>
    /// Runs as a coroutine so it can wait one frame at a time until the midground canvas is known.
    /// </summary>
    IEnumerator Start()
    {
        while (_middleCanvas == null)
        {
            yield return new WaitForEndOfFrame();
        }

        bool isSlot = false;

        if(ExclusiveConstants.SINGLE_GAME_PLATFORM)
        {
            isSlot = PlatformPanelManager.Instance.gameInfo.IsSlot;
        }

        // Slot games on a single-game platform don't load the Help text here. Elsewhere isSlot
        // stays false, so the text is always loaded.
        if (!isSlot)
        {
            TextAsset help = Resources.Load("Help") as TextAsset;
            _helpText = help.text;          
        }
    }

    #endregion

    #region Logic Functions
    public void StartPlaying()
    {
        // Remove the foreground fade
        ShowForegroundFade(0.0f);

        TextAsset help = Resources.Load("Help") as TextAsset;
        _helpText = help.text;

        if (ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.CheckTutorial())
        {
            // Each UI piece is created at most once per scene instance. The null checks make
            // repeated StartPlaying calls reuse what already exists.
            if (_fingerTutorial == null)
            {
                GameObject o = Resources.Load("TALNETRO/UI/FingerTutorial") as GameObject;
                GameObject fingerTutorial = Instantiate(o);
                // SetParent keeps the world position by default, so local position and scale are
                // reset afterwards to place the prefab at the canvas origin at unit scale.
                fingerTutorial.transform.SetParent(_middleCanvas.transform);
                fingerTutorial.transform.localPosition = Vector3.zero;
                fingerTutorial.transform.localScale = Vector3.one;
                _fingerTutorial = fingerTutorial.GetComponent<FingerTutorial>();
            }
        }
       
        if (ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentAssetBundle != null)
        {
            AudioManager.Instance.bundle = PlatformPanelManager.Instance.currentAssetBundle;
        }
       
        if (_ingameChallenge == null)
        {
            GameObject challenge = Resources.Load("TALNETRO/UI/ChallengeBar") as GameObject;
            GameObject o = Instantiate(challenge);
            o.transform.SetParent(_middleCanvas.transform);
            o.transform.localPosition = Vector3.zero;
            o.transform.localScale = Vector3.one;
            _ingameChallenge = o.GetComponent<InGameChallenge>();
        }

        if (_ingameTutorialBar == null)
        {
            GameObject instructions = Resources.Load("TALNETRO/UI/TutorialBar") as GameObject;
            GameObject o = Instantiate(instructions);
            o.transform.SetParent(_middleCanvas.transform);
            o.transform.localPosition = Vector3.zero;
            o.transform.localScale = Vector3.one;
            _ingameTutorialBar = o.GetComponent<InGameTutorialBar>();
        }

        if (_title == null)
        {
            _title = Instantiate(Resources.Load("Prefab/Title") as GameObject);
            if (_title != null)
            {
                _title.name = "Title";
                // The title is parented under the game-over panel's header, not the midground
                // canvas.
                _title.transform.SetParent(_gameover.header);
                _title.transform.localPosition = Vector3.zero;
                _title.transform.localRotation = Quaternion.identity;
                _title.transform.localScale = Vector3.one;
            }
        }

        PanelManager.Instance.CheckPanelAgain();
        // Called after the prefabs are loaded, so assets no longer referenced are released before
        // play starts.
        Resources.UnloadUnusedAssets();

        ForegroundManager.Instance.ingameUI.gameObject.SetActive(false);

        if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
        {
            PlatformPanelManager.Instance.StartGame();
        }
        ForegroundManager.Instance.HideLoader();

        // The background found in Awake is removed once play starts.
        Destroy(_background);
    }

    #endregion

    #region Animation

    void Update()
    {
        // Touch effects play only after loading is over and while a panel is open, once for each
        // touch that began this frame.
        if(!ForegroundManager.Instance.isLoading && PanelManager.Instance.type != PANEL.NONE)
        {            
            foreach(Touch touch in Input.touches)
            {
                if (touch.phase == TouchPhase.Began)
                {
                    ForegroundManager.Instance.PlayTouchEffectAtPosition(touch.position);
                }
            }
        }

        // Deactivates the fade panel once its fade animation reports hidden, so the invisible
        // overlay no longer stays active.
        if (_foregroundFade != null && _foregroundFadePanel != null &&
            _foregroundFadePanel.activeSelf &&
            _foregroundFade.GetComponent<GameFadeAnimation>().IsHidden() == true)
        {
            _foregroundFadePanel.SetActive(false);
        }
    }

    #endregion
    private GameObject _starBar;

    /// <summary>
    /// StarBar is looked up by name on each call until found, then cached. The challenge title is
    /// shown only when a challenge is set for the current game.
    /// </summary>
    public void ShowStars(bool show)
    {
        if(_starBar == null)
        {
            _starBar = GameObject.Find("StarBar");
        }
        if(_starBar != null)
        {
            if(_starBar.GetComponentInChildren<ChallengeStarTitleSprite>()!=null)
            {
                if (PlatformPanelManager.Instance.isSetChallenge)
                {
                    _starBar.GetComponentInChildren<ChallengeStarTitleSprite>().ShowChallenge(PlatformPanelManager.Instance.gameInfo.Id);
                }
            }
        }
    }
    public void ShowTitle(bool show)
    {
    }

    /// <summary>
    /// Activates the fade panel and fades to alphaValue. StartPlaying passes 0 to remove the fade,
    /// and OnDisable passes the default.
    /// </summary>
    public void ShowForegroundFade(float alphaValue = 0.8f)
    {
        if (_foregroundFadePanel != null)
        {
            _foregroundFadePanel.SetActive(true);
        }
        if (_foregroundFade != null)
        {
            _foregroundFade.GetComponent<GameFadeAnimation>().FadeIn(alphaValue, false);
        }
    }
}
