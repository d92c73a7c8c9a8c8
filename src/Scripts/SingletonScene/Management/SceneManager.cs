/*
 * Keeps one persistent object in charge of which Unity scene is loaded, which scene-logic
 * component (IntroScene, MainScene, GameScene or DailyScene) is attached to it, and the tutorial,
 * challenge and score state of the mini-game being played. SwitchScene records the target scene
 * and panel and closes the open panel. LoadNewLevel or LoadNewLevelFromBundle then destroys the
 * old component and starts WaitForLoadLevelAsync, which attaches the next component once the Unity
 * scene has loaded. For the game scene, the mini-game asset bundle is fetched or downloaded, and
 * Update polls AssetBundleManager.LoaderProgress each frame to drive the loader bar and attach
 * GameScene. Challenge counts live in _challenges under per-game "-Challenge" keys;
 * GetChallengeNum turns a count into a score target, GameOver checks the score against it, and
 * CompleteChallenge increments and saves it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TALNETRO;
using Object = UnityEngine.Object;
using UnityEngine.SceneManagement;
using System.Security;
using SmartLocalization;
using LanlaTix;
using Facebook.Unity;
using Analytics = UnityEngine.Analytics;

/// <summary>
/// Scene-logic components are added to and destroyed on this same GameObject, and _scene always
/// points at the one currently in use. Many members cast _scene to GameScene, so they rely on
/// _currentscene being GAME and on that component already being attached.
/// </summary>
public class SceneManager : MonoBehaviour
{
    //This is a singleton	
    //It's job is to allow you to access its public fields and methods from anywhere in the app and load in the scene you ask it to. 

    public ProgressLoader progressBar;
    /// <summary>
    /// Searched by Id in SwitchScene(SCENE, GameId) to choose _currentGameInfo; if no entry
    /// matches, the previously selected game info stays in place.
    /// </summary>
    public GameInfo[] gamesToLoad;
    /// <summary>
    /// Extra bundles for the intro and daily flow. When the array is empty, the daily scene loads
    /// as a built-in scene and LoadIntroAsset goes straight to the main scene. Element 0 is used by
    /// LoadDialogBundleWithCache.
    /// </summary>
    public AssetInfo[] extraAssets;

    /// <summary>
    /// Raised by FinishedStepTutorial while the step counter is still at or below maxTutorialStep;
    /// the bool passes the caller's showChallenge argument through.
    /// </summary>
    public static event Action<bool> onFinishedStepTutorial;
    /// <summary>
    /// Raised by FinishedStepTutorial once the step counter has gone past maxTutorialStep.
    /// </summary>
    public static event Action<bool> onFinishedTutorial;
    /// <summary>
    /// _toScene is set as soon as a switch is requested. _currentscene changes only when
    /// LoadNewLevel or LoadDailyFromAsset starts the load, so the two differ while the current
    /// panel is closing.
    /// </summary>
    private SCENE _currentscene, _toScene;
    /// <summary>
    /// Active scene-logic component. It is set to null in WaitForLoadLevelAsync after a Unity scene
    /// load, and for the game scene it stays null until LoadMiniGameAssetBundle adds GameScene.
    /// </summary>
    private Scene _scene;
    /// <summary>
    /// Set in SwitchScene(SCENE, GameId). Read by the tutorial, challenge and bundle members, which
    /// expect it to be non-null whenever a game is involved.
    /// </summary>
    private GameInfo _currentGameInfo;
    /// <summary>
    /// Panel to open once the main scene is ready; WaitForLoadLevelAsync hands it to
    /// MainScene.toPanel.
    /// </summary>
    private PANEL _toPanel;
    /// <summary>
    /// Bundle of the current mini-game. A non-null value is what makes UnloadAssetBundle release
    /// it.
    /// </summary>
    private AssetBundle _assetBundle;
    /// <summary>
    /// Bundles loaded for extraAssets. LoadNewLevelFromBundle and Update treat element 1 as the
    /// bundle holding the daily scene.
    /// </summary>
    private AssetBundle[] _introAssetBundle;
    /// <summary>
    /// Completed-challenge count per challenge key. It is null before SetChallenge and after
    /// ClearChallenge, and then the challenge getters return 0.
    /// </summary>
    private Dictionary<string, int> _challenges;

    private bool _isSetChallenge;
    /// <summary>
    /// While true, Resume keeps the in-game UI hidden; it is cleared only by ResetInGameChallenge.
    /// </summary>
    private bool _isShowChallenge;
    /// <summary>
    /// Also acts as the wait flag for WaitForFirstTutorial, which spins until something sets it
    /// back to false, for example ResetInGameTutBar.
    /// </summary>
    private bool _isShowTutBar;
    /// <summary>
    /// Encrypted text form of the last game-over score, written in GameOver.
    /// </summary>
    private string _endScore;
    /// <summary>
    /// MD5 hash string written by HandleSetFingerPrint; it stays empty until that runs.
    /// </summary>
    private string _webGLFingerPrint = string.Empty;
    /// <summary>
    /// Threshold for _countToSync in LoadNewLevel. Non-intro returns to the main scene bump the
    /// counter from 0 up to 3, and the next return resets it and refreshes user info, so the
    /// refresh happens on every fourth such return.
    /// </summary>
    private const int SYNC_COUNT = 3;
    #region Singleton

    private static SceneManager _instance;

    /// <summary>
    /// Lazily resolves the single instance: first it reuses any SceneManager already in a loaded
    /// scene, and only if none exists does it create a new GameObject carrying this component.
    /// Callers therefore never receive null.
    /// </summary>
    public static SceneManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(SceneManager)) as SceneManager;
                if (_instance == null)
                {
                    _instance = new GameObject("SceneManager").AddComponent<SceneManager>();
                }
            }
            return _instance;
        }
    }
    #endregion

    #region Public Properties
    //returns which scene we are currently in
    public SCENE currentScene
    {
        get
        {
            return _currentscene;
        }
    }

    public SCENE toScene
    {
        get
        {
            return _toScene;
        }
    }

    public GameInfo gameInfo
    {
        get
        {
            return _currentGameInfo;
        }
    }

    public bool isSetChallenge
    {
        get
        {
            return _isSetChallenge;
        }
    }

    public bool isAssetsLoaded
    {
        get { return _isAssetsLoaded; }
    }

    public string WebGLFingerPrint
    {
        get
        {
            return _webGLFingerPrint;
        }
    }

    /// <summary>
    /// Reads the help text from the attached GameScene in the game scene and gives an empty string
    /// elsewhere.
    /// </summary>
    public string gameHelpData
    {
        get
        {
            if (_currentscene == SCENE.GAME)
            {
                return ((GameScene)_scene).helpData;
            }
            else
            {
                return string.Empty;
            }
                
        }
    }

    private int _tutorialStep;
    public int tutorialStep
    {
        get
        {
            return _tutorialStep;
        }

        set
        {
            _tutorialStep = value;
        }
    }

    private int _maxTutorialStep;
    /// <summary>
    /// Recomputed on every read from GameScene.maxHelpStep, so it follows the attached game;
    /// outside the game scene it is 0.
    /// </summary>
    public int maxTutorialStep
    {
        get
        {
            if (_currentscene == SCENE.GAME)
            {
                _maxTutorialStep = ((GameScene)_scene).maxHelpStep;
            }
            else
            {
                _maxTutorialStep = 0;
            }
            return _maxTutorialStep;
        }
    }

    public string EndScore
    {
        get
        {
            return _endScore;
        }
    }

    public AssetBundle currentAssetBundle
    {
        get
        {
            return _assetBundle;
        }
    }

    public Dictionary<string, int> Challenges
    {
        get
        {
            return _challenges;
        }
    }

    public bool isShowChallenge
    {
        get
        {
            return _isShowChallenge;
        }
    }

    public bool isShowTutBar
    {
        get
        {
            return _isShowTutBar;
        }

        set
        {
            _isShowTutBar = value;
        }
    }

    /// <summary>
    /// True when the lower-cased game Id contains "slot"; for example Slot001 becomes "slot001" and
    /// matches. It is false when no game has been selected.
    /// </summary>
    public bool IsSlot
    {
        get
        {
            if (_currentGameInfo != null)
            {
                return (_currentGameInfo.Id.ToString().ToLower().IndexOf("slot") > -1);
            }
            else
            {
                return false;
            }
        }
    }

    private bool _gameIsAlreadyOver;
    /// <summary>
    /// While true, OnApplicationPause skips its automatic pause. It is cleared by Restart and
    /// whenever SwitchScene is called from the game scene.
    /// </summary>
    public bool GameIsAlreadyOver
    {
        get
        {
            return _gameIsAlreadyOver;
        }
        set
        {
            _gameIsAlreadyOver = value;
        }
    }

    #endregion
    private AudioClip[] _gameAudioClips;

    /// <summary>
    /// Handlers are attached here and removed in OnDisable, so native alerts reach OnAlert only
    /// while this component is enabled.
    /// </summary>
    void OnEnable()
    {
        NativeManager.alertEvent += OnAlert;
    }

    void OnDisable()
    {
        NativeManager.alertEvent -= OnAlert;
    }

    /// <summary>
    /// Stores the MD5 hash string of key; WebGLFingerPrint returns the stored value.
    /// </summary>
    private void HandleSetFingerPrint(string key)
    {
        _webGLFingerPrint = MD5Core.GetHashString(key);
    }

    /// <summary>
    /// Reserved to get response from native alert.
    /// </summary>
    /// <param name="isSucceed">True if user click 'ok, false if else</param>
    /// <param name="id">Identifier of opened alert</param>
    void OnAlert(bool isSucceed, int id)
    {
        // Alert 0 is the review prompt. Accepting opens the store rating page, and the answer is
        // stored as 1 or 0 under the review key.
        if (id == 0)
        {
            if (isSucceed)
            {
                OpenAppStore.RateApp("BigTimeUserReview", "YOUR_APP_STORE_ID", "YOUR_ANDROID_PACKAGE_ID");
                PlayerPrefs.SetInt("BigTimeUserReview", 1);
            }
            else
            {
                PlayerPrefs.SetInt("BigTimeUserReview", 0);
            }
        }
        else if(id == 1)
        {
            // Alert 1 is the invite prompt. Any other alert id is ignored.
            if(isSucceed)
            {

                // Users flagged as Facebook users get the 50-friend invite directly, after a
                // connection check when offline. Everyone else is sent to the invite-friends
                // panel, switching to the main scene first if needed.
                if(PlayerPrefs.GetInt("BigTimeFacebookUser", 0) == 1)
                {
                    if(NetworkCommunication.Instance.isOnline)
                    {
                        FacebookManager.Instance.Invite50Friends();
                    }
                    else
                    {
                        NetworkCommunication.Instance.CheckConnectionWithCallback(() =>
                        {
                            FacebookManager.Instance.Invite50Friends();
                        });
                    }
                }
                else
                {
                    if(_currentscene != SCENE.MAIN)
                    {
                        SwitchScene(SCENE.MAIN, PANEL.INVITE_FRIENDS);
                    }
                    else
                    {
                        PanelManager.Instance.OpenPanel(PANEL.INVITE_FRIENDS);
                    }
                }

                // Stores the player's answer to the invite prompt: 1 for accept, 0 for decline.
                PlayerPrefs.SetInt("BigTimeUserInvitePopup", 1);
            }
            else
            {
                PlayerPrefs.SetInt("BigTimeUserInvitePopup", 0);
            }
        }
    }

    /// <summary>
    /// DontDestroyOnLoad keeps this object, and the scene component attached to it, alive across
    /// every scene load that SwitchScene triggers.
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad(gameObject);

        // Marks a first login only when the one-time marker is still 0 and no first-login date
        // string is stored. The marker is then set to 1, so later launches skip the check even if
        // no date has been saved yet.
        if (PlayerPrefs.GetInt("SPECIAL VARIABLE FOR FIRST LOGIN", 0) == 0)
        {
            if (!PlayerPrefs.HasKey("BigTimePlayerFirstLogInDate") || PlayerPrefs.GetString("BigTimePlayerFirstLogInDate", string.Empty) == string.Empty)
            {
                Constants.IsFirstLogin = true;
                PlayerPrefs.SetInt("SPECIAL VARIABLE FOR FIRST LOGIN", 1);
            }
        }

        LocalizationManager.Instance.Initialize();
    }

    IEnumerator Start()
    {
        // Logs a start event on every launch. OnApplicationPause logs the same event again each
        // time the app resumes.
        Analytics.Analytics.CustomEvent("Start Application", new Dictionary<string, object>
        {
            { "Version", Constants.BIGTIME_PLATFORM_VERSION },
            { "Language", LocalizationManager.Instance.LanguageCode },
            { "Bundle Version", Constants.BUNDLE_VERSION },
            { "Platform", Constants.PLATFORM }
        });

        if (Constants.IsFirstLogin)
        {
            Analytics.Analytics.CustomEvent("First Launch", new Dictionary<string, object>
            {
                { "Version", Constants.BIGTIME_PLATFORM_VERSION },
                { "Language", LocalizationManager.Instance.LanguageCode },
                { "Bundle Version", Constants.BUNDLE_VERSION },
                { "Platform", Constants.PLATFORM }
            });
        }

        // Waits for the end of the first frame before the remaining setup runs.
        yield return new WaitForEndOfFrame();
        // FOR CLOUD SAVE
        Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");

        // A stored bundle version that differs from Constants.BUNDLE_VERSION, or no stored value
        // at all (read as -1), clears Unity's cached asset bundle downloads.
        if (PlayerPrefs.GetInt("BigTimeBundleVersion", -1) != Constants.BUNDLE_VERSION)
        {
            Caching.CleanCache();
        }

        // A saved invite limit overrides the constant; without one, the current value is kept.
        Constants.INVITE_LIMIT = PlayerPrefs.GetInt("BigTimeFacebookInviteLimit", Constants.INVITE_LIMIT);

        PlayerPrefs.SetString("BigTimeCurrentVersion", Constants.BIGTIME_PLATFORM_VERSION);
        // Marks these games as unlocked on every launch, regardless of earlier state.
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.KineticConsole.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.GustyGrove.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.BeamingBoxes.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.RoverRanger.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.GalacticGateways.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.Slot001.ToString(), 1);

        // Reset player parameters
        PlayerProfile.ResetParams();

        // The intro component is attached last, after preferences and player parameters are set.
        // With _currentscene at INTRO, Update moves to the main scene once the intro bundles
        // finish loading.
        _currentscene = SCENE.INTRO;
        _scene = gameObject.AddComponent<IntroScene>();
    }

    /// <summary>
    /// Counter for non-intro returns to the main scene, compared with SYNC_COUNT in LoadNewLevel.
    /// </summary>
    private int _countToSync = 0;
    void OnApplicationPause(bool pause)
    {
        // On pause, outside first play, the offline cache is saved. The game is then paused with
        // the pause panel only if all of these hold: the scene is GAME, no loader, popup or panel
        // is open, the game is not a slot game, and it is not already over.
        if (pause)
        {
            if (!Constants.IS_FIRST_PLAY)
            {
                OfflineCache.Instance.Save("bigtime-offline");
                if (!ForegroundManager.Instance.isLoading && !ForegroundManager.Instance.isPopupShow && currentScene == SCENE.GAME && PanelManager.Instance.type == PANEL.NONE && !IsSlot && !_gameIsAlreadyOver)
                {
                    Pause(true);
                }
            }
        }
        else
        {
            // When the app resumes registered but offline outside the intro, the current UTC hour
            // stamp is appended to the stored likes string with a "|" separator; a stored "X"
            // becomes "X|<stamp>". An empty value is written back unchanged.
            if (!Constants.IS_FIRST_PLAY && NetworkCommunication.Instance.registered && !NetworkCommunication.Instance.isOnline && currentScene != SCENE.INTRO)
            {
                string strLikes = PlayerPrefs.GetString("BigTimeLikeTALNETRO", string.Empty);
                if (strLikes != string.Empty)
                {
                    long offlineTime = TALNETRO.Utilities.GetUTCTimeStampOnlyHour();
                    strLikes = strLikes + "|" + offlineTime;
                }
                PlayerPrefs.SetString("BigTimeLikeTALNETRO", strLikes);
            }

            Constants.INVITE_LIMIT = PlayerPrefs.GetInt("BigTimeFacebookInviteLimit", Constants.INVITE_LIMIT);

            // A stored user id shows the player has an account, so the social-text counter is
            // reset to 1 and the text is fetched again.
            if (PlayerPrefs.GetString("BigTimeUserID", string.Empty) != string.Empty)
            {
                Constants.COUNT_SOCIALTEXT = 1;
                NetworkCommunication.Instance.GetSocialText();
            }

            Analytics.Analytics.CustomEvent("Start Application", new Dictionary<string, object>
            {
                { "Version", Constants.BIGTIME_PLATFORM_VERSION },
                { "Language", LocalizationManager.Instance.LanguageCode },
                { "Bundle Version", Constants.BUNDLE_VERSION },
                { "Platform", Constants.PLATFORM }
            });
        }
    }

    /// <summary>
    /// Advances the tutorial step and reports it. With maxTutorialStep 3, steps 1 and 2 raise
    /// onFinishedStepTutorial; step 3 saves the per-game done flag and still raises
    /// onFinishedStepTutorial; step 4 raises onFinishedTutorial. A game must be selected, because
    /// the done flag key uses its Id.
    /// </summary>
    public void FinishedStepTutorial(bool showChallenge = true)
    {
        _tutorialStep++;

        if (_tutorialStep == maxTutorialStep)
        {
            PlayerPrefs.SetInt("BigTimeInGameTutorial" + _currentGameInfo.Id.ToString(), 1);
        }

        if (_tutorialStep > maxTutorialStep)
        {
            if (onFinishedTutorial != null)
                onFinishedTutorial(showChallenge);
        }
        else
        {
            if (onFinishedStepTutorial != null)
                onFinishedStepTutorial(showChallenge);
        }
    }

    /// <summary>
    /// Moves the viewport point right by 0.075 and down by 0.05 before passing it on; for example
    /// (0.5, 0.5) becomes (0.575, 0.45). It also sets _isShowChallenge, so the next Resume keeps
    /// the in-game UI hidden.
    /// </summary>
    public void ShowInGameTutorialAtLocation(Vector3 viewPort)
    {
        if (_currentscene == SCENE.GAME)
        {
            _isShowChallenge = true;
            Vector3 offset = viewPort;
            offset.x += 0.075f;
            offset.y -= 0.05f;
            ((GameScene)_scene).ShowTutorialAtLocation(offset, _tutorialStep);
        }
    }

    /// <summary>
    /// With needWait, only the first call starts WaitForFirstTutorial, because _isShowTutBar is set
    /// here and blocks repeat calls. Without needWait, the current step is shown at once.
    /// </summary>
    public void ShowInGameTutorial(bool needWait = false)
    {
        if (_currentscene == SCENE.GAME)
        {
            _isShowChallenge = true;
            if(needWait)
            {
                if(!_isShowTutBar)
                {
                    _isShowTutBar = true;
                    StartCoroutine(WaitForFirstTutorial());
                }
            }
            else
            {
                ((GameScene)_scene).ShowTutorial(_tutorialStep);
            }
        }
    }

    /// <summary>
    /// Polls once per frame until _isShowTutBar is cleared, for example by ResetInGameTutBar, and
    /// then shows the current step. The wait is cancelled by StopAllCoroutines in SwitchScene.
    /// </summary>
    IEnumerator WaitForFirstTutorial()
    {
        while(_isShowTutBar)
        {
            yield return new WaitForEndOfFrame();
        }

        ((GameScene)_scene).ShowTutorial(_tutorialStep);
    }

    /// <summary>
    /// Restarts the tutorial step count at 0 and pauses without the pause panel, which hides the
    /// in-game UI in the game scene, before showing the challenge.
    /// </summary>
    public void ShowInGameChallenge()
    {
        if (_currentscene == SCENE.GAME)
        {
            _isShowChallenge = true;
            _tutorialStep = 0;

            Pause(false);

            ((GameScene)_scene).ShowChallenge();
        }
    }

    /// <summary>
    /// Clearing _isShowChallenge before Resume makes Resume show the in-game UI again.
    /// </summary>
    public void ResetInGameChallenge()
    {
        if (_currentscene == SCENE.GAME)
        {
            _tutorialStep = 0;
            _isShowChallenge = false;
            Resume();
        }
    }

    /// <summary>
    /// Shown only while CheckTutorial reports the tutorial as unfinished for this game. The game is
    /// paused without the pause panel, which also hides the in-game UI.
    /// </summary>
    public void ShowInGameTutBar()
    {
        if (_currentscene == SCENE.GAME)
        {
            if (CheckTutorial())
            {
                _isShowTutBar = true;
                _isShowChallenge = true;

                Pause(false);
                ((GameScene)_scene).ShowTutorialBar();
            }
        }
    }

    /// <summary>
    /// _isShowChallenge is left unchanged here, so if ShowInGameTutBar set it, Resume keeps the
    /// in-game UI hidden.
    /// </summary>
    public void ResetInGameTutBar()
    {
        if(_currentscene == SCENE.GAME)
        {
            _isShowTutBar = false;
                
            Resume();
        }
    }

    /// <summary>
    /// True while the per-game done flag is 0 or missing. FinishedStepTutorial sets the flag to 1
    /// when the last step is reached. _currentGameInfo must be non-null.
    /// </summary>
    public bool CheckTutorial()
    {
        return PlayerPrefs.GetInt("BigTimeInGameTutorial" + _currentGameInfo.Id.ToString(), 0) == 0;
    }

    public bool IsTutorialReady()
    {
        if(_currentscene == SCENE.GAME)
        {
            return ((GameScene)_scene).IsTutorialReady;
        }

        return false;
    }

    /// <summary>
    /// In the main scene the current component runs its check; from any other scene it only
    /// switches to the main scene.
    /// </summary>
    public void CheckFirstTimeTutorial()
    {
        if (_currentscene == SCENE.MAIN)
        {
            _scene.CheckFirstTimeTutorial();
        }
        else
        {
            SwitchScene(SCENE.MAIN);
        }
    }

    public void CleanupEvents()
    {
        if(_scene != null)
        {
            _scene.CleanupEvents();
        }
    }

    /// <summary>
    /// Does nothing when no challenges are set, so in that case _isSetChallenge keeps its current
    /// value.
    /// </summary>
    public void ClearChallenge()
    {
        if (_challenges != null)
        {
            _challenges.Clear();
            _challenges = null;
            _isSetChallenge = false;
        }
    }

    /// <summary>
    /// After the full data reset, the current version string and the default unlocked games are
    /// written back to preferences.
    /// </summary>
    public void ClearAllCache()
    {
        NetworkCommunication.Instance.ResetAllData(true);

        PlayerPrefs.SetString("BigTimeCurrentVersion", Constants.BIGTIME_PLATFORM_VERSION);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.KineticConsole.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.GustyGrove.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.BeamingBoxes.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.RoverRanger.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.GalacticGateways.ToString(), 1);
    }

    /// <summary>
    /// Sets the loaded flag in preferences, then runs callback synchronously when one is given.
    /// </summary>
    public void InitAssetBundle(int version = 0, Action callback = null)
    {
        PlayerPrefs.SetInt("BigTimeBundleLoaded", 1);
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Always builds a fresh dictionary. Supplied counts are copied in; otherwise every TicketEvent
    /// key containing "-Challenge" is seeded with 0. Both branches set _isSetChallenge, so the
    /// merge with shared data always runs.
    /// </summary>
    public void SetChallenge(Dictionary<string, int> challenges)
    {
        _challenges = new Dictionary<string, int>();

        if (challenges != null && challenges.Count > 0)
        {
            foreach (KeyValuePair<string, int> kvp in challenges)
            {
                _challenges.Add(kvp.Key, kvp.Value);
            }

            _isSetChallenge = true;
        }
        else
        {
            foreach (KeyValuePair<string, long> kvp in TicketEvent.Events)
            {
                if (kvp.Key.IndexOf("-Challenge") != -1)
                {
                    _challenges.Add(kvp.Key, 0);
                }
            }

            _isSetChallenge = true;
        }

        if (_isSetChallenge)
        {
            PlatformDebugConsole.Print("***** ROBIN CHALLENGES ARE SET");
            UpdateChallengesWithSharedKey();
        }

    }

    /// <summary>
    /// Merges saved shared challenge data by keeping the higher count per key. For example, local 2
    /// and shared 5 becomes 5, while local 5 and shared 2 stays 5. Keys that are not already in
    /// _challenges are ignored, and null shared data leaves everything unchanged.
    /// </summary>
    public void UpdateChallengesWithSharedKey()
    {
        Dictionary<string, int> savedKeyChallenges = PlatformSharedDataManager.Instance.GetUserChallengesData();
        PlatformDebugConsole.Print("SceneManager savedKeyChallenges " + savedKeyChallenges);
        if (savedKeyChallenges != null)
        {
            foreach (KeyValuePair<string, int> kvp in savedKeyChallenges)
            {
                PlatformDebugConsole.Print("SceneManager challenge " + kvp.Key + " with value " + kvp.Value);
                if (_challenges.ContainsKey(kvp.Key))
                {
                    PlatformDebugConsole.Print("SceneManager savedKeyChallenges contains " + kvp.Key + " with value " + savedKeyChallenges[kvp.Key]);
                    //If the shared key has a higher challenge amount it means that this player played this game from the another device before so let's update challenges!
                    if (_challenges[kvp.Key] < savedKeyChallenges[kvp.Key])
                    {
                        PlatformDebugConsole.Print("SceneManager switching _challenges[" + kvp.Key + "] from " + _challenges[kvp.Key] + " to  value " + savedKeyChallenges[kvp.Key]);
                        _challenges[kvp.Key] = savedKeyChallenges[kvp.Key];
                    }
                }
            }
        }
    }

    /// <summary>
    /// Resets the tutorial step and the game-over flag before the scene restarts, so auto-pause and
    /// tutorials behave as for a fresh round.
    /// </summary>
    public void Restart()
    {
        _tutorialStep = 0;
        _gameIsAlreadyOver = false;
        _scene.CallRestartGame();
    }

    /// <summary>
    /// With isOpenPanel the pause panel opens. Otherwise, in the game scene, the in-game UI is
    /// hidden instead.
    /// </summary>
    public void Pause(bool isOpenPanel = true)
    {
        _scene.PauseGame();

        if (isOpenPanel)
        {
            PanelManager.Instance.OpenPanel(PANEL.PAUSE);
        }
        else
        {
            if (_currentscene == SCENE.GAME)
            {
                ForegroundManager.Instance.ingameUI.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// In-game UI visibility follows _isShowChallenge, so a challenge or tutorial overlay stays
    /// unobstructed after resuming.
    /// </summary>
    public void Resume()
    {
        if (_isShowChallenge)
        {
            ForegroundManager.Instance.ingameUI.gameObject.SetActive(false);
        }
        else
        {
            ForegroundManager.Instance.ingameUI.gameObject.SetActive(true);
        }
        _scene.ResumeGame();
    }

    /// <summary>
    /// Ends a round in this order: store the score, open the game-over panel, pause, update the
    /// offline high score, encrypt the score, and then either complete a challenge or go to the
    /// leaderboard. The scoreEvent argument is not read in this method.
    /// </summary>
    public void GameOver(EncryptedGameVariable encryptedScore, string scoreEvent)
    {
        ScoreManager.Instance.LastScore = encryptedScore.GetDecryptedInt;

        long newScore = 0;

        PanelManager.Instance.OpenPanel(PANEL.GAMEOVER);

        _scene.PauseGame();

        newScore = ScoreManager.Instance.LastScore;

        // The high score changes only when an entry for this game already exists and the new score
        // beats it. For example, a stored 120 and a new 150 saves 150 and serializes the cache.
        if(OfflineCache.Instance.Data.HiScores != null && OfflineCache.Instance.Data.HiScores.Count > 0)
        {
            if(OfflineCache.Instance.Data.HiScores.ContainsKey(gameInfo.IdAsString))
            {
                long hiScore = OfflineCache.Instance.Data.HiScores[gameInfo.IdAsString];

                if(newScore > hiScore)
                {
                    OfflineCache.Instance.Data.HiScores[gameInfo.IdAsString] = newScore;
                    OfflineCache.Instance.SaveSerializeOnly("bigtime-offline");
                }
            }
        }

        _endScore = Encryption.Encrypt("YOUR_ENCRYPTION_KEY", "YOUR_ENCRYPTION_SALT", newScore);

        // Challenges are checked only for registered players outside the first-time tutorial;
        // every other case goes straight to the leaderboard flow.
        if (NetworkCommunication.Instance.registered)
        {
            if (!Constants.IS_FIRST_TIME_TUTORIAL)
            {
                // GetChallengeNum returns int.MaxValue once the count has reached
                // Constants.MAX_CHALLENGE, which marks the final tier.
                long challengeNum = GetChallengeNum();
                if (challengeNum >= int.MaxValue)
                {
                    //THE LAST CHALLENGE - IMMEDIATELY OPEN LEADERBOARD
                    CallLeaderboard();
                }
                else
                {
                    // Example: RoverRanger with 2 completed challenges needs 25 + 2 × 25 = 75, so
                    // a score of 80 completes the challenge and 70 goes to the leaderboard.
                    if (newScore >= challengeNum)
                    {
                        string scoreEventID = string.Empty;

                        // Maps the game to its challenge key; these keys must match the ones used
                        // by GetChallengeNum and CompleteChallenge. Any game not listed goes
                        // straight to the leaderboard.
                        switch (gameInfo.Id)
                        {
                            case GameId.BeamingBoxes:
                                scoreEventID = "CrazyCrane-Challenge";
                                break;
                            case GameId.BubblingAbyss:
                                scoreEventID = "eid_1969-Challenge";
                                break;
                            case GameId.DynamicDash:
                                scoreEventID = "DynamicDash-Challenge";
                                break;
                            case GameId.GustyGrove:
                                scoreEventID = "GustyGrove-Challenge";
                                break;
                            case GameId.KineticConsole:
                                scoreEventID = "PipeStripes-Challenge";
                                break;
                            case GameId.ChronoCombine:
                                scoreEventID = "ChronoCombine-Challenge";
                                break;
                            case GameId.CreationStation:
                                scoreEventID = "CreationStation-Challenge";
                                break;
                            case GameId.GalacticGateways:
                                scoreEventID = "GalacticGateways-Challenge";
                                break;
                            case GameId.RoverRanger:
                                scoreEventID = "RoverRanger-Challenge";
                                break;
                            case GameId.SimpleStrider:
                                scoreEventID = "SimpleStrider-Challenge";
                                break;
                            case GameId.OuterOrbit:
                                scoreEventID = "OuterOrbit-Challenge";
                                break;
                            case GameId.TerraRova:
                                scoreEventID = "TerraRova-Challenge";
                                break;
                            case GameId.ThrustVector:
                                scoreEventID = "ThrustVector-Challenge";
                                break;
                            case GameId.TotalRecall:
                                scoreEventID = "TotalRecall-Challenge";
                                break;
                            case GameId.DepthDodge:
                                scoreEventID = "DepthDodge-Challenge";
                                break;
                            default:
                                CallLeaderboard();
                                return;
                        }

                        // Queues the ticket credit, then increments and saves the challenge count,
                        // before the next target is read below.
                        ScoreManager.Instance.QueueCredit(gameInfo.IdAsString, scoreEventID);
                        CompleteChallenge();

                        // The leaderboard is deferred until the end-game popup closes.
                        // CallLeaderboard removes itself from the event, so it runs once per
                        // subscription.
                        ShowEndGamePopup.onPopupClosed += CallLeaderboard;

                        Gameover gameover = ((GameScene)_scene).gameoverPanel;

                        if (gameover != null)
                        {
                            // Read after CompleteChallenge, so this is the next target; in the
                            // example above the count becomes 3 and the shown target is 100. If
                            // the final tier has been reached, a fixed three-word message is shown
                            // instead.
                            int chCount = GetChallengeNum();

                            if (chCount >= int.MaxValue)
                            {
                                gameover.ShowChallenge(new string[] { "YOU", "ARE", "AWESOME!" });
                            }
                            else
                            { 
                                gameover.ShowChallenge(new string[] { "Next Bonus", "@", Conversion.AddCommas(chCount) });
                            }
                        }
                    }
                    else
                    {
                        CallLeaderboard();
                    }
                }
            }
            else
            {
               CallLeaderboard();
            }
        }
        else
        {
            CallLeaderboard();
        }
    }

    /// <summary>
    /// Facebook users who are offline and not logged in get a connection check followed by a
    /// Facebook login instead of the leaderboard. Everyone else goes to CallGameOver.
    /// </summary>
    private void CallLeaderboard()
    {
        ShowEndGamePopup.onPopupClosed -= CallLeaderboard;
        if(!NetworkCommunication.Instance.isOnline && PlayerPrefs.GetInt("BigTimeFacebookUser") == 1 && !FB.IsLoggedIn)
        {
            NetworkCommunication.Instance.CheckConnectionWithCallback(()=>
            {
                LoginManager.Instance.LoginUser(LOGIN_TYPE.FACEBOOK);
            });
        }
        else
        {
            CallGameOver();
        }
    }

    /// <summary>
    /// Needs the attached GameScene. A non-empty profile name loads the leaderboard and best score;
    /// otherwise the panel's failure path runs.
    /// </summary>
    private void CallGameOver()
    {
        if (PlayerProfile.Name != null && PlayerProfile.Name != string.Empty)
        {
            ((GameScene)_scene).gameoverPanel.CallLeaderBoard();
            ((GameScene)_scene).gameoverPanel.UpdateBestScore();
        }
        else
        {
            ((GameScene)_scene).gameoverPanel.OnLeaderFailed();
        }
    }

    /// <summary>
    /// Returns the ticket amount from CheatCatchManager capped by the event value for this game's
    /// challenge key. For example, 3000 against an event value of 1000 gives 1000. When the key is
    /// absent, including games not listed, whose key stays empty, the cap is 2500.
    /// </summary>
    public long GetChallengeTickets()
    {
        string scoreEventID = string.Empty;

        switch (_currentGameInfo.Id)
        {
            case GameId.RoverRanger:
                scoreEventID = "RoverRanger-Challenge";
                break;
            case GameId.GustyGrove:
                scoreEventID = "GustyGrove-Challenge";
                break;
            case GameId.GalacticGateways:
                scoreEventID = "GalacticGateways-Challenge";
                break;
            case GameId.BeamingBoxes:
                scoreEventID = "CrazyCrane-Challenge";
                break;
            case GameId.KineticConsole:
                scoreEventID = "PipeStripes-Challenge";
                break;
            case GameId.SimpleStrider:
                scoreEventID = "SimpleStrider-Challenge";
                break;
            case GameId.ChronoCombine:
                scoreEventID = "ChronoCombine-Challenge";
                break;
            case GameId.DynamicDash:
                scoreEventID = "DynamicDash-Challenge";
                break;
            case GameId.BubblingAbyss:
                scoreEventID = "eid_1969-Challenge";
                break;
            case GameId.CreationStation:
                scoreEventID = "CreationStation-Challenge";
                break;
            case GameId.TerraRova:
                scoreEventID = "TerraRova-Challenge";
                break;
            case GameId.OuterOrbit:
                scoreEventID = "OuterOrbit-Challenge";
                break;
            case GameId.DepthDodge:
                scoreEventID = "DepthDodge-Challenge";
                break;
            case GameId.TotalRecall:
                scoreEventID = "TotalRecall-Challenge";
                break;
            case GameId.ThrustVector:
                scoreEventID = "ThrustVector-Challenge";
                break;
        }

        if (TicketEvent.Events.ContainsKey(scoreEventID))
        {
            
            if(CheatCatchManager.Instance.ChallengeTicketAmount < TicketEvent.Events[scoreEventID])
            {
                return CheatCatchManager.Instance.ChallengeTicketAmount;
            }
            else
            {
                return TicketEvent.Events[scoreEventID];
            }
        }
        else
        {
            if (CheatCatchManager.Instance.ChallengeTicketAmount < 2500)
            {
                return CheatCatchManager.Instance.ChallengeTicketAmount;
            }
            else
            {
                return 2500;
            }
        }

    }

    /// <summary>
    /// Looks up the count for the given game and caps it at Constants.MAX_CHALLENGE. It returns 0
    /// when no challenges are set or the game is not listed. Each listed game's key must be
    /// present, because the dictionary indexer throws for a missing key.
    /// </summary>
    public int GetChallengeTimes(GameId gameId)
    {
        int challengeMul = 0;

        if (_challenges == null)
        {
            return challengeMul;
        }

        switch (gameId)
        {
            case GameId.RoverRanger:
                challengeMul = _challenges["RoverRanger-Challenge"];
                break;
            case GameId.GustyGrove:
                challengeMul = _challenges["GustyGrove-Challenge"];
                break;
            case GameId.GalacticGateways:
                challengeMul = _challenges["GalacticGateways-Challenge"];
                break;
            case GameId.BeamingBoxes:
                challengeMul = _challenges["CrazyCrane-Challenge"];
                break;
            case GameId.KineticConsole:
                challengeMul = _challenges["PipeStripes-Challenge"];
                break;
            case GameId.SimpleStrider:
                challengeMul = _challenges["SimpleStrider-Challenge"];
                break;
            case GameId.ChronoCombine:
                challengeMul = _challenges["ChronoCombine-Challenge"];
                break;
            case GameId.DynamicDash:
                challengeMul = _challenges["DynamicDash-Challenge"];
                break;
            case GameId.BubblingAbyss:
                challengeMul = _challenges["eid_1969-Challenge"];
                break;
            case GameId.CreationStation:
                challengeMul = _challenges["CreationStation-Challenge"];
                break;
            case GameId.TerraRova:
                challengeMul = _challenges["TerraRova-Challenge"];
                break;
            case GameId.OuterOrbit:
                challengeMul = _challenges["OuterOrbit-Challenge"];
                break;
            case GameId.DepthDodge:
                challengeMul = _challenges["DepthDodge-Challenge"];
                break;
            case GameId.TotalRecall:
                challengeMul = _challenges["TotalRecall-Challenge"];
                break;
            case GameId.ThrustVector:
                challengeMul = _challenges["ThrustVector-Challenge"];
                break;
        }

        challengeMul = Mathf.Min(challengeMul, Constants.MAX_CHALLENGE);

        return challengeMul;
    }

    /// <summary>
    /// Converts the current game's count into a score target of base + count × base, with a base of
    /// 10, 20 or 25 per game. For example, SimpleStrider with 3 completed gives 20 + 60 = 80. A
    /// count at or above Constants.MAX_CHALLENGE gives int.MaxValue, and unlisted games or a null
    /// dictionary give 0.
    /// </summary>
    public int GetChallengeNum()
    {
        int challengeNum = 0;

        if (_challenges == null)
        {
            return challengeNum;
        }
        
        switch (_currentGameInfo.Id)
        {
            case GameId.RoverRanger:
                if(_challenges["RoverRanger-Challenge"] >= Constants.MAX_CHALLENGE)
                {
                    challengeNum = int.MaxValue;
                }
                else
                {
                    challengeNum = 25 + (_challenges["RoverRanger-Challenge"] * 25);
                }
                break;
            case GameId.GustyGrove:
                if(_challenges["GustyGrove-Challenge"] >= Constants.MAX_CHALLENGE)
                {
                    challengeNum = int.MaxValue;
                }
                else
                {
                    challengeNum = 25 + (_challenges["GustyGrove-Challenge"] * 25);
                }
                break;
            case GameId.GalacticGateways:
                if(_challenges["GalacticGateways-Challenge"] >= Constants.MAX_CHALLENGE)
                {
                    challengeNum = int.MaxValue;
                }
                else
                {
                    challengeNum = 25 + (_challenges["GalacticGateways-Challenge"] * 25);
                }
                break;
            case GameId.BeamingBoxes:
                if (_challenges["CrazyCrane-Challenge"] >= Constants.MAX_CHALLENGE)
                {
                    challengeNum = int.MaxValue;
                }
                else
                {
                    challengeNum = 10 + (_challenges["CrazyCrane-Challenge"] * 10);
                }
                break;
            case GameId.KineticConsole:
                if(_challenges["PipeStripes-Challenge"] >= Constants.MAX_CHALLENGE)
                {
                    challengeNum = int.MaxValue;
                }
                else
                {
                    challengeNum = 10 + (_challenges["PipeStripes-Challenge"] * 10);
                }
                break;
            case GameId.SimpleStrider:
                if(_challenges["SimpleStrider-Challenge"] >= Constants.MAX_CHALLENGE)
                {
                    challengeNum = int.MaxValue;
                }
                else
                {
                    challengeNum = 20 + (_challenges["SimpleStrider-Challenge"] * 20);
                }
                break;
            case GameId.ChronoCombine:
                if(_challenges["ChronoCombine-Challenge"] >= Constants.MAX_CHALLENGE)
                {
                    challengeNum = int.MaxValue;
                }
                else
                {
                    challengeNum = 10 + (_challenges["ChronoCombine-Challenge"] * 10);
                }
                break;
            case GameId.DynamicDash:
                if(_challenges["DynamicDash-Challenge"] >= Constants.MAX_CHALLENGE)
                {
                    challengeNum = int.MaxValue;
                }
                else
                {
                    challengeNum = 20 + (_challenges["DynamicDash-Challenge"] * 20);
                }
                break;
            case GameId.BubblingAbyss:
                if(_challenges["eid_1969-Challenge"] >= Constants.MAX_CHALLENGE)
                {
                    challengeNum = int.MaxValue;
                }
                else
                {
                    challengeNum = 25 + (_challenges["eid_1969-Challenge"] * 25);
                }
                break;
            case GameId.CreationStation:
                if (_challenges["CreationStation-Challenge"] >= Constants.MAX_CHALLENGE)
                {
                    challengeNum = int.MaxValue;
                }
                else
                {
                    challengeNum = 25 + (_challenges["CreationStation-Challenge"] * 25);
                }
                break;
            case GameId.TerraRova:
                if (_challenges["TerraRova-Challenge"] >= Constants.MAX_CHALLENGE)
                {
                    challengeNum = int.MaxValue;
                }
                else
                {
                    challengeNum = 20 + (_challenges["TerraRova-Challenge"] * 20);
                }
                break;
            case GameId.OuterOrbit:
                if (_challenges["OuterOrbit-Challenge"] >= Constants.MAX_CHALLENGE)
                {
                    challengeNum = int.MaxValue;
                }
                else
                {
                    challengeNum = 20 + (_challenges["OuterOrbit-Challenge"] * 20);
                }
                break;
            case GameId.DepthDodge:
                if (_challenges["DepthDodge-Challenge"] >= Constants.MAX_CHALLENGE)
                {
                    challengeNum = int.MaxValue;
                }
                else
                {
                    challengeNum = 20 + (_challenges["DepthDodge-Challenge"] * 20);
                }
                break;
            case GameId.TotalRecall:
                if (_challenges["TotalRecall-Challenge"] >= Constants.MAX_CHALLENGE)
                {
                    challengeNum = int.MaxValue;
                }
                else
                {
                    challengeNum = 10 + (_challenges["TotalRecall-Challenge"] * 10);
                }
                break;
            case GameId.ThrustVector:
                if (_challenges["ThrustVector-Challenge"] >= Constants.MAX_CHALLENGE)
                {
                    challengeNum = int.MaxValue;
                }
                else
                {
                    challengeNum = 20 + (_challenges["ThrustVector-Challenge"] * 20);
                }
                break;
        }

        return challengeNum;
    }

    /// <summary>
    /// Skips everything when no challenges are set. Otherwise it plays the completion sound,
    /// increments the current game's count, stores the dictionary in the offline cache and
    /// serializes it.
    /// </summary>
    public void CompleteChallenge()
    {
        if (_challenges == null || _challenges.Count == 0)
        {
            return;
        }
        AudioManager.Play("Audio/SFX/Shell/Challenge complete", SoundType.SFX, 1f, null, false, false, false, 2f);
        switch (_currentGameInfo.Id)
        {
            case GameId.BubblingAbyss:
                _challenges["eid_1969-Challenge"]++;
                break;
            case GameId.BeamingBoxes:
                _challenges["CrazyCrane-Challenge"]++;
                break;
            case GameId.GustyGrove:
                _challenges["GustyGrove-Challenge"]++;
                break;
            case GameId.KineticConsole:
                _challenges["PipeStripes-Challenge"]++;
                break;
            case GameId.DynamicDash:
                _challenges["DynamicDash-Challenge"]++;
                break;
            case GameId.ChronoCombine:
                _challenges["ChronoCombine-Challenge"]++;
                break;
            case GameId.CreationStation:
                _challenges["CreationStation-Challenge"]++;
                break;
            case GameId.GalacticGateways:
                _challenges["GalacticGateways-Challenge"]++;
                break;
            case GameId.RoverRanger:
                _challenges["RoverRanger-Challenge"]++;
                break;
            case GameId.SimpleStrider:
                _challenges["SimpleStrider-Challenge"]++;
                break;
            case GameId.DepthDodge:
                _challenges["DepthDodge-Challenge"]++;
                break;
            case GameId.OuterOrbit:
                _challenges["OuterOrbit-Challenge"]++;
                break;
            case GameId.TerraRova:
                _challenges["TerraRova-Challenge"]++;
                break;
            case GameId.ThrustVector:
                _challenges["ThrustVector-Challenge"]++;
                break;
            case GameId.TotalRecall:
                _challenges["TotalRecall-Challenge"]++;
                break;
        }

        OfflineCache.Instance.Data.Challenges = _challenges;
        OfflineCache.Instance.SaveSerializeOnly("bigtime-offline");
    }

    // We can use this function from anywhere to switch to a new scene
    public void SwitchScene(SCENE toScene, GameId gameId)
    {
        UnloadAssetBundle(true);
        for (int i = 0; i < gamesToLoad.Length; i++)
        {
            if (gamesToLoad[i].Id == gameId)
            {
                _currentGameInfo = gamesToLoad[i];
                break;
            }
        }
        _tutorialStep = 0;
        SwitchScene(toScene, PANEL.NONE);
    }

    /// <summary>
    /// Records the target and defers the actual load until the current panel has closed.
    /// </summary>
    public void SwitchScene(SCENE toScene, PANEL toPanel = PANEL.NONE)
    {
        if (_currentscene == SCENE.GAME)
        {
            _gameIsAlreadyOver = false;
        }
        // Cancels every coroutine on this component, including pending scene loads, tutorial waits
        // and bundle downloads, so none of them can act on the scene being left.
        StopAllCoroutines();
        _toPanel = toPanel;
        _toScene = toScene;
        PanelManager.Instance.CloseCurrentPanel(() =>
        {
            // The daily scene is taken from the extra bundles only when extraAssets has entries;
            // otherwise it loads as a built-in scene in LoadNewLevel.
            if (_toScene == SCENE.DAILY && extraAssets.Length > 0)
            {
                LoadNewLevelFromBundle();
            }
            else
            {
                LoadNewLevel();
            }
        });
    }

    /// <summary>
    /// Handles only DAILY. If the daily bundle is already loaded, the scene loads from it;
    /// otherwise the intro bundles are loaded first, and Update calls LoadDailyFromAsset once they
    /// are ready.
    /// </summary>
    private void LoadNewLevelFromBundle()
    {
        switch (_toScene)
        {
            case SCENE.DAILY:
                _waitForFbPopup = false;
                FacebookManager.IsInviteDone = true;
                Destroy(_scene);
                if (_introAssetBundle != null && _introAssetBundle[1] != null)
                {
                    LoadDailyFromAsset();
                }
                else
                {
                    LoadIntroAsset();
                }
                break;
        }
    }

    /// <summary>
    /// Loads the first scene path found in the daily bundle, then records DAILY as the current
    /// scene.
    /// </summary>
    private void LoadDailyFromAsset()
    {
        Resources.UnloadUnusedAssets();
        string[] path = _introAssetBundle[1].GetAllScenePaths();
        LoadLevelAsync(path[0]);
        _currentscene = _toScene;
    }

    /// <summary>
    /// Resets the invite wait, destroys the old scene component, and starts loading the named Unity
    /// scene for the target.
    /// </summary>
    private void LoadNewLevel()
    {
        _waitForFbPopup = false;
        FacebookManager.IsInviteDone = true;
        Destroy(_scene);

        switch (_toScene)
        {

            case SCENE.MAIN:
                // Coming from the intro, the main scene loads without the sync counter or the
                // unloading step.
                if (_currentscene == SCENE.INTRO)
                {
                    LoadLevelAsync("Main");
                }
                else
                {
                    // Counts returns to the main scene and refreshes user info on every fourth
                    // one, and only when ads are loaded; see SYNC_COUNT.
                    if (_countToSync >= SYNC_COUNT)
                    {
                        _countToSync = 0;
                        if (AdMediator.Instance.IsAdsLoaded)
                        {
                            NetworkCommunication.Instance.GetUserInfo();
                        }
                    }
                    else
                    {
                        _countToSync++;
                    }
                    Constants.CHARITY_STATUS = null;
                    Resources.UnloadUnusedAssets();
                    LoadLevelAsync("Main");
                }
                _currentscene = _toScene;
                break;
            case SCENE.GAME:
                Resources.UnloadUnusedAssets();
                // Destroy above takes effect only after the current frame's update, so the old
                // component still exists and can be paused here.
                _scene.PauseGame();
                LoadLevelAsync("Game");
                _currentscene = _toScene;
                break;
            case SCENE.DAILY:
                Resources.UnloadUnusedAssets();
			    LoadLevelAsync ("DailyBonus");
			    _currentscene = _toScene;
			    break;
        }
    }

    /// <summary>
    /// When a Facebook user's invite counter reaches the limit, the counter resets and the invite
    /// popup is set to 50 friends. If online, or once a connection check finds the app online,
    /// _waitForFbPopup is set so WaitForLoadLevelAsync holds until the invite is done.
    /// </summary>
    private void CheckFbInvite()
    {
        if (PlayerPrefs.GetInt("BigTimeFacebookUser", 0) == 1 && Constants.SHOW_INVITE >= Constants.INVITE_LIMIT)
        {
            Constants.SHOW_INVITE = 0;
            PopupInvite.LimitFriends = true;
            PopupInvite.Invite50 = true;
            PopupInvite.LimitNumber = 50;
            if (NetworkCommunication.Instance.isOnline)
            {
                _waitForFbPopup = true;
                FacebookManager.IsInviteDone = false;
                FacebookManager.Instance.InviteYourFriends();
            }
            else
            {
                NetworkCommunication.Instance.CheckConnectionWithCallback(() =>
                {
                    if (NetworkCommunication.Instance.isOnline)
                    {
                        _waitForFbPopup = true;
                        FacebookManager.IsInviteDone = false;
                        FacebookManager.Instance.InviteYourFriends();
                    }
                });
            }
        }
    }
               
    /// <summary>
    /// Uses cached intro bundles when available and otherwise starts their download. In both cases
    /// _isBundleLoading is set, so Update polls progress and continues when loading completes. With
    /// no extra assets, it goes straight to the main scene.
    /// </summary>
    public void LoadIntroAsset()
    {
        if (extraAssets.Length > 0)
        {
            int version = Constants.ASSET_VERSION;
            _introAssetBundle = AssetBundleManager.GetAssetBundles(extraAssets, version);
            if (_introAssetBundle == null)
            {
                StartCoroutine(DownloadIntroProgress());
            }

            _isBundleLoading = true;
        }
        else
        {
            Instance.SwitchScene(SCENE.MAIN);
        }
    }

    /// <summary>
    /// Downloads all extra bundles, then reads them back from AssetBundleManager into
    /// _introAssetBundle.
    /// </summary>
    IEnumerator DownloadIntroProgress()
    {
        int version = Constants.ASSET_VERSION;
        yield return StartCoroutine(AssetBundleManager.DownloadAssetBundles(extraAssets, version));
        _introAssetBundle = AssetBundleManager.GetAssetBundles(extraAssets, version);
    }

    /// <summary>
    /// Starts the same load coroutine as LoadLevelAsync but without showing the loader first.
    /// </summary>
    public void LoadLevelAsyncNoLoader(string name)
    {
        StartCoroutine(WaitForLoadLevelAsync(name));
    }

    public void LoadLevelAsync(string name, bool showBackDrop = true)
    {
        ForegroundManager.Instance.ShowLoader(showBackDrop);
        StartCoroutine(WaitForLoadLevelAsync(name));
    }

    /// <summary>
    /// When the intro bundles are not held, makes sure the first extra bundle is in the cache,
    /// downloading it if needed, before loading the named object from it.
    /// </summary>
    public IEnumerator LoadDialogBundleWithCache<T>(string name) where T : UnityEngine.Object
    {
        int version = Constants.ASSET_VERSION;

        if (_introAssetBundle == null)
        {
            AssetBundle bundle = AssetBundleManager.GetAssetBundle(extraAssets[0], version);
            if (bundle == null)
            {
                yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(extraAssets[0], version));
                bundle = AssetBundleManager.GetAssetBundle(extraAssets[0], version);
            }
        }


        yield return StartCoroutine(AssetBundleManager.LoadObject<T>(extraAssets[0], version, name));
    }

    /// <summary>
    /// Uses the stored bundle version, falling back to the constant, which is the same rule as
    /// UnloadAssetBundle and DownloadProgress, so all three address the same bundle.
    /// </summary>
    public IEnumerator LoadBundleWithCache<T>(string name) where T : UnityEngine.Object
    {
        int version = PlayerPrefs.GetInt("BigTimeBundleVersion", Constants.BUNDLE_VERSION);

        yield return StartCoroutine(AssetBundleManager.LoadObject<T>(_currentGameInfo, version, name));
    }

    /// <summary>
    /// Releases the current game bundle and its failure handler. It does nothing when no bundle is
    /// held, so calling it twice is harmless.
    /// </summary>
    public void UnloadAssetBundle(bool allObjects = true)
    {
        int version = PlayerPrefs.GetInt("BigTimeBundleVersion", Constants.BUNDLE_VERSION);

        if (_assetBundle != null)
        {
            AssetBundleManager.Unload(_currentGameInfo, version, true);
            AssetBundleManager.OnFailed -= FailedLoadBundle;
            _assetBundle = null;
        }
    }

    /// <summary>
    /// Unloads every extra bundle and forgets them; it does nothing when none are held.
    /// </summary>
    public void UnloadIntroAssetBundle(bool allObjects = true)
    {
        if (extraAssets.Length > 0)
        {
            int version = Constants.ASSET_VERSION;

            if (_introAssetBundle != null)
            {
                for (int i = 0; i < extraAssets.Length; i++)
                {
                    AssetBundleManager.Unload(extraAssets[i], version, true);
                }

                _introAssetBundle = null;
            }
        }
    }
    #region Load Level Async Function
    bool _isAssetsLoaded = false;
    /// <summary>
    /// Gate for Update polling; set when a bundle load or download starts and cleared when the
    /// loader finishes or fails.
    /// </summary>
    bool _isBundleLoading = false;
    /// <summary>
    /// Marks the second loading phase, entered after GameScene is attached, during which the bar
    /// moves from 0.91 toward 1.
    /// </summary>
    bool _isWaitTime = false;
    /// <summary>
    /// Set by CheckFbInvite so the scene load waits for FacebookManager.IsInviteDone.
    /// </summary>
    bool _waitForFbPopup = false;
    /// <summary>
    /// Loader fraction for the second phase, starting at 0.91.
    /// </summary>
    float _percent = 0f;
    /// <summary>
    /// Number of completed loads seen in the second phase; each one adds 0.03 to the bar.
    /// </summary>
    int _count = 0;
    /// <summary>
    /// True after a completed load has been counted, until LoaderProgress falls back to 0, so a
    /// single completion is not counted twice.
    /// </summary>
    bool _isUpdateCount = false;

    /// <summary>
    /// Resets the progress state, loads the Unity scene, optionally waits for the invite, and then
    /// attaches the component for _currentscene, which LoadNewLevel has already updated.
    /// </summary>
    IEnumerator WaitForLoadLevelAsync(string name)
    {
        _isBundleLoading = false;
        _isUpdateCount = false;
        _isWaitTime = false;
        _percent = 0f;
        _count = 0;

        // The daily-from-bundle path uses Application.LoadLevelAsync with the bundle's scene path.
        // Other scenes use Unity's SceneManager, named in full because this class shadows that
        // name.
        if (_toScene == SCENE.DAILY && extraAssets.Length > 0)
        {
            yield return Application.LoadLevelAsync(name);
        }
        else
        {
            yield return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(name);
        }

        if (_waitForFbPopup)
        {
            while (!FacebookManager.IsInviteDone)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        Resources.UnloadUnusedAssets();

        _scene = null;

        // Entering the main scene releases the intro bundles and attaches MainScene with the
        // requested panel.
        if (_currentscene == SCENE.MAIN)
        {
            UnloadIntroAssetBundle(true);

            _scene = gameObject.AddComponent<MainScene>();
            _scene.toPanel = _toPanel;
        }
        else if (_currentscene == SCENE.GAME)
        {
            // Entering the game scene releases the intro bundles and uses the cached game bundle
            // or starts a download. GameScene is attached later by LoadMiniGameAssetBundle, which
            // Update calls.
            UnloadIntroAssetBundle(true);

            int version = PlayerPrefs.GetInt("BigTimeBundleVersion", Constants.BUNDLE_VERSION);
            _assetBundle = AssetBundleManager.GetAssetBundle(_currentGameInfo, version);
            AssetBundleManager.OnFailed += FailedLoadBundle;

            if (_assetBundle == null)
            {
                StartCoroutine("DownloadProgress");
            }

            _isBundleLoading = true;
        }
        else if (_currentscene == SCENE.DAILY)
        {
            _scene = gameObject.AddComponent<DailyScene>();
        }
    }

    /// <summary>
    /// Polls each frame while a bundle load is active. The daily bundle path loads the daily scene,
    /// the intro path moves to the main scene, and every other non-daily target runs the mini-game
    /// loader.
    /// </summary>
    void Update()
    {
        if (_isBundleLoading)
        {
            if (_toScene == SCENE.DAILY && extraAssets.Length > 0 && _introAssetBundle != null && _introAssetBundle[1] != null)
            {
                LoadAssetBundles(() =>
                    {
                        LoadDailyFromAsset();
                    });
            }
            else
            {
                if (_currentscene == SCENE.INTRO)
                {
                    LoadAssetBundles(() =>
                        {
                            Instance.SwitchScene(SCENE.MAIN);
                        });
                }
                else if (_toScene != SCENE.DAILY)
                {
                    LoadMiniGameAssetBundle();
                }
            }
        }
    }

    /// <summary>
    /// At full progress, it stops polling, hides or fills the loader, marks assets loaded and runs
    /// callback. Partial progress updates the bar, and zero progress leaves everything unchanged.
    /// </summary>
    void LoadAssetBundles(Action callback = null)
    {
        if (AssetBundleManager.LoaderProgress >= 1f)
        {
            _isBundleLoading = false;
            if (progressBar != null)
            {
                progressBar.gameObject.SetActive(false);
            }
            else
            {
                ForegroundManager.Instance.UpdateLoaderProgress(1f);
            }
            _isAssetsLoaded = true;
            if (callback != null)
            {
                callback();
            }
        }
        else if (AssetBundleManager.LoaderProgress > 0)
        {
            if (progressBar != null)
            {
                if (!progressBar.gameObject.activeSelf)
                {
                    progressBar.gameObject.SetActive(true);
                }

                progressBar.UpdateProgress(AssetBundleManager.LoaderProgress);
            }
            else
            {
                ForegroundManager.Instance.UpdateLoaderProgress(AssetBundleManager.LoaderProgress);
            }
        }
    }

    /// <summary>
    /// Runs in two phases. First, download progress is scaled into 0–0.91, so 0.5 shows 0.455; at
    /// completion GameScene is attached and the second phase starts at 0.91. Then each further
    /// completed load adds 0.03 with partial progress in between: completions give 0.91, 0.94, 0.97
    /// and then 0.91 + 3 × 0.03, after which polling stops. Polling also stops if the loader is
    /// hidden.
    /// </summary>
    void LoadMiniGameAssetBundle()
    {
        if (!_isWaitTime)
        {
            if (AssetBundleManager.LoaderProgress >= 1)
            {
                StopCoroutine(DownloadProgress());

                _isWaitTime = true;
                _percent = 0.91f;

                _scene = gameObject.AddComponent<GameScene>();
            }
            else if (AssetBundleManager.LoaderProgress > 0)
            {
                ForegroundManager.Instance.UpdateLoaderProgress(AssetBundleManager.LoaderProgress * 0.91f);
            }
        }
        else
        {
            if (ForegroundManager.Instance.IsProgressShow())
            {
                if (_percent >= 1)
                {
                    ForegroundManager.Instance.UpdateLoaderProgress(1f);

                    _percent = 0f;
                    _isBundleLoading = false;
                }
                else
                {
                    if (!_isUpdateCount)
                    {
                        if (AssetBundleManager.LoaderProgress >= 1f)
                        {
                            _isUpdateCount = true;
                            // Counted once per completed load; _isUpdateCount then waits for
                            // LoaderProgress to drop back to 0 before the next load is tracked.
                            _percent = 0.91f + (_count * 0.03f);
                            _count++;
                        }
                        else
                        {
                            if (_count == 0)
                            {
                                _percent = 0.91f;
                            }
                            else
                            {
                                _percent = 0.91f + ((_count - 1) * 0.03f) + AssetBundleManager.LoaderProgress * 0.03f;
                            }
                        }

                        ForegroundManager.Instance.UpdateLoaderProgress(_percent);
                    }
                    else
                    {
                        if (AssetBundleManager.LoaderProgress == 0f)
                        {
                            _isUpdateCount = false;
                        }
                    }
                }
            }
            else
            {
                _percent = 0f;
                _isBundleLoading = false;
            }
        }


    }

    /// <summary>
    /// Unsubscribes first, because the retry button subscribes again. It stops the download, resets
    /// all progress state and releases the bundle before showing the retry dialog.
    /// </summary>
    void FailedLoadBundle()
    {
        AssetBundleManager.OnFailed -= FailedLoadBundle;
        StopCoroutine("DownloadProgress");

        _isBundleLoading = false;
        _isWaitTime = false;
        _isUpdateCount = false;
        _percent = 0f;
        _count = 0;

        UnloadAssetBundle(true);

        Resources.UnloadUnusedAssets();

        _scene = null;

        string content = LanguageManager.Instance.GetTextValue("TALNETRO.Text.LoadingFailed");
        string title = LanguageManager.Instance.GetTextValue("TALNETRO.Header.LoadingFailed");
        string textPositive = LanguageManager.Instance.GetTextValue("TALNETRO.Popup.Btn.TryAgain");
        string textNegative = LanguageManager.Instance.GetTextValue("TALNETRO.Popup.Btn.Cancel");

        // Try Again reloads the cached bundle or restarts the download and resumes Update polling.
        // Cancel returns to the main scene with the game selection panel.
        ForegroundManager.Instance.OpenPopup2Btn(POPUP.SIMPLE_DIALOG, content, title, textPositive, textNegative, (param) =>
                {
                    ForegroundManager.Instance.ShowLoader();

                    int version = PlayerPrefs.GetInt("BigTimeBundleVersion", Constants.BUNDLE_VERSION);
                    _assetBundle = AssetBundleManager.GetAssetBundle(_currentGameInfo, version);
                    AssetBundleManager.OnFailed += FailedLoadBundle;

                    if (_assetBundle == null)
                    {
                        StartCoroutine("DownloadProgress");
                    }

                    _isBundleLoading = true;
                },
            (param) =>
                {
                    SwitchScene(SCENE.MAIN, PANEL.GAME_SELECTION);
                }, TextAnchor.UpperCenter);
    }

    /// <summary>
    /// Started by name in WaitForLoadLevelAsync and FailedLoadBundle, so the StopCoroutine call by
    /// name in FailedLoadBundle can stop it. After downloading, it stores the bundle and marks the
    /// game as unlocked.
    /// </summary>
    IEnumerator DownloadProgress()
    {
        int version = PlayerPrefs.GetInt("BigTimeBundleVersion", Constants.BUNDLE_VERSION);
        yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(_currentGameInfo, version));
        _assetBundle = AssetBundleManager.GetAssetBundle(_currentGameInfo, version);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + _currentGameInfo.Id.ToString(), 1);
    }

#endregion
}
