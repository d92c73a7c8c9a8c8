/*
 * Coordinates the app's scene flow and in-game state from one persistent singleton component. A
 * switch records the target scene and panel, waits for the current panel to close, destroys the
 * old scene component, then runs WaitForLoadUIAsync. That coroutine toggles the UI roots and, a
 * frame later, attaches MainScene or DailyScene or starts the game. In-game actions, tutorial
 * steps and pauses are forwarded to a lazily added PlatformGameScene. Per-game challenge counts
 * are kept in a dictionary that sets score thresholds and ticket credits at game over. Flags
 * persist through PlayerPrefs and the offline cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using TALNETRO;

using LanlaTix;
using SmartLocalization;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

using Facebook.Unity;

public class PlatformPanelManager : MonoBehaviour {

	/// <summary>
	/// Sync period for returns to the main scene. _countToSync counts 0 to 3 on returns 1 to 3, and
	/// the fourth return resets it and asks for user info when ads are loaded.
	/// </summary>
	private const int SYNC_COUNT = 3;

	/// <summary>
	/// Backing field for Instance, resolved lazily on first access.
	/// </summary>
	private static PlatformPanelManager _instance;

	/// <summary>
	/// Optional; when it is null, LoadAssetBundles reports progress through ForegroundManager
	/// instead.
	/// </summary>
	public ProgressLoader progressBar;

	/// <summary>
	/// Copied into _currentGameInfo at Start and again by each SwitchScene(SCENE, GameId) call.
	/// </summary>
	public GameInfo gameToLoad;

    public Panel[] Panels;
    /// <summary>
    /// UI roots shown and hidden by WaitForLoadUIAsync and SwitchingToPanel. A fresh daily-bonus
    /// instance is made from the prefab on each daily load and destroyed on the way back to main.
    /// </summary>
    public GameObject MainUIScene;
    public GameObject IntroUIScene;
    public GameObject GameUIScene;
    public GameObject DailyBonusScenePrefab;
    private GameObject DailyBonusScene;

	// State information.
	private SCENE _currentscene;
	/// <summary>
	/// Target of the pending switch, read by LoadNewLevel once the current panel has closed.
	/// </summary>
	private SCENE _toScene;
	/// <summary>
	/// Scene component on this object (IntroScene, MainScene or DailyScene); LoadNewLevel destroys
	/// it before the next one is added.
	/// </summary>
	private Scene _scene;
	/// <summary>
	/// Added by SwitchingToPanel when a game-related panel opens in the main scene and removed when
	/// the daily scene loads. Tutorial and challenge methods check it for null, but QuitGame,
	/// Restart, Pause, Resume and GameOver expect it to be set.
	/// </summary>
	private PlatformGameScene _gameScene;

	/// <summary>
	/// Game whose tutorial flag, challenge key and asset bundle the methods below use.
	/// </summary>
	private GameInfo _currentGameInfo;

	// For panel data.
	private PANEL _toPanel;
	/// <summary>
	/// Set by the retry path and by DownloadProgress; UnloadAssetBundle acts only while it is
	/// non-null.
	/// </summary>
	private AssetBundle _assetBundle;
    /// <summary>
    /// LoadNewLevelFromBundle treats index 1 as the daily bundle and loads its first scene path.
    /// </summary>
    private AssetBundle[] _introAssetBundle;
	/// <summary>
	/// Maps keys of the form "&lt;name&gt;-Challenge" to the number of challenges completed for
	/// that game. It is null until SetChallenge runs and after ClearChallenge.
	/// </summary>
	private Dictionary<string, int> _challenges;
	private bool _isSetChallenge;
	/// <summary>
	/// While true, Resume keeps the in-game HUD hidden.
	/// </summary>
	private bool _isShowChallenge;
	/// <summary>
	/// WaitForFirstTutorial polls this flag every frame and shows the tutorial once it is cleared.
	/// </summary>
	private bool _isShowTutBar;
	/// <summary>
	/// Last game's score, encrypted in GameOver.
	/// </summary>
	private string _endScore;
	private bool _isAssetsLoaded;

	// For Asset Bundle
	private bool _isBundleLoading;
	private AudioClip[] _gameAudioClips;

	// TUTORIAL
	private int _tutorialStep;
	/// <summary>
	/// Cache only; maxTutorialStep overwrites it on every read.
	/// </summary>
	private int _maxTutorialStep;

	// Sync timer
	private int _countToSync;

	// In Game Check Surrender
	private bool _gameIsAlreadyOver;
	/// <summary>
	/// Passed to Pause as isOpenPanel when the app is paused mid-game.
	/// </summary>
	private bool _gameIsTheFocus;
	/// <summary>
	/// When true, WaitForLoadUIAsync blocks until FacebookManager.IsInviteDone; LoadNewLevel clears
	/// it on every switch.
	/// </summary>
	private bool _waitForFbPopup;

    //FingerPrint
    private string _webGLFingerPrint = string.Empty;

	/// <summary>
	/// FinishedStepTutorial raises the step event while the step is at or below the maximum and the
	/// finished event once it passes it. Both pass showChallenge through.
	/// </summary>
	public static event Action<bool> onFinishedStepTutorial;
	public static event Action<bool> onFinishedTutorial;

	/// <summary>
	/// Returns a component found in the loaded scene or creates one on a new GameObject; Awake then
	/// keeps it alive across scene loads.
	/// </summary>
	public static PlatformPanelManager Instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType(typeof(PlatformPanelManager)) as PlatformPanelManager;
				if (_instance == null)
					_instance = new GameObject("PlatformPanelManager").AddComponent<PlatformPanelManager>();
			}
			return _instance;
		}
	}

	public SCENE currentScene {
		get { return _currentscene; }
	}

	public SCENE toScene {
		get { return _toScene; }
	}

	public GameInfo gameInfo {
		get { return _currentGameInfo; }
	}

	public bool isSetChallenge {
		get { return _isSetChallenge; }
	}

	public bool isAssetsLoaded {
		get { return _isAssetsLoaded; }
	}

    public string WebGLFingerPrint
    {
        get { return _webGLFingerPrint; }
    }

	//
	// Tutorial data
	//
	public string gameHelpData {
		// Empty string when no game scene is attached.
		get {
			if (_gameScene != null) {
				return _gameScene.helpData;
			}
			return string.Empty;
		}
	}

	public int tutorialStep {
		get { return _tutorialStep; }
		set { _tutorialStep = value; }
	}

	public int maxTutorialStep {
		// Re-read from the game scene on every access, so it is 0 outside a game.
		get {
			if (_gameScene != null) {
				_maxTutorialStep = _gameScene.maxHelpStep;
			} else {
				_maxTutorialStep = 0;
			}
			return _maxTutorialStep;
		}
	}

	public string EndScore {
		get { return _endScore; }
	}

	public AssetBundle currentAssetBundle {
		get { return _assetBundle; }
	}

	public Dictionary<string, int> Challenges {
		get { return _challenges; }
	}

	public bool isShowChallenge {
		get { return _isShowChallenge; }
	}

	public bool isShowTutBar {
		get { return _isShowTutBar; }
		set { _isShowTutBar = value; }
	}

	public bool IsSlot {
		// Case-insensitive substring test; for example an id string "Slot001" lowercases to
		// "slot001", which contains "slot".
		get {
			if (_currentGameInfo != null) {
				return _currentGameInfo.IdAsString.ToLower().IndexOf("slot") > -1;
			}
			return false;
		}
	}

	/// <summary>
	/// Blocks the automatic pause in OnApplicationPause. Every game-control call and every switch
	/// away from the game scene clears it.
	/// </summary>
	public bool GameIsAlreadyOver {
		get { return _gameIsAlreadyOver; }
		set { _gameIsAlreadyOver = value; }
	}

	public bool GameIsTheFocus {
		get { return _gameIsTheFocus; }
		set { _gameIsTheFocus = value; }
	}

	#region Native callback
	/// <summary>
	/// Subscribes to native alert results and fades the game UI in over 0.3 seconds when a
	/// GameUIController is present.
	/// </summary>
	void OnEnable() {
		NativeManager.alertEvent += OnAlert;

		if (GameUIScene != null) {
			GameUIController gUIController = GameUIScene.gameObject.GetComponent<GameUIController>();
			if (gUIController != null) {
				gUIController.FadeIn(0.3f);
			}
		}
	}

	void OnDisable() {
		// Unsubscribes so that a disabled instance stops receiving alerts.
		NativeManager.alertEvent -= OnAlert;
	}

    void HandleSetFingerPrint(string key)
    {
        // Stores the MD5Core hash of the key, which WebGLFingerPrint then exposes.
        _webGLFingerPrint = MD5Core.GetHashString(key);
    }

	/// <summary>
	/// Id 0 is the review prompt and id 1 the invite prompt; any other id is ignored. Each outcome
	/// is stored as 1 when accepted or 0 when declined.
	/// </summary>
	void OnAlert (bool isSucceed, int id) {
		if (id == 0) {
			if (isSucceed) {
				OpenAppStore.RateApp("BigTimeUserReview", "YOUR_APPLE_APP_ID", "YOUR_ANDROID_PACKAGE_NAME");
				PlayerPrefs.SetInt("BigTimeUserReview", 1);
			} else {
				PlayerPrefs.SetInt("BigTimeUserReview", 0);
			}
		} else if (id == 1) {
			if (isSucceed) {
				if (PlayerPrefs.GetInt("BigTimeFacebookUser", 0) == 1) {
					// When offline, the invite is retried through CheckConnectionWithCallback
					// instead of being dropped.
					if (NetworkCommunication.Instance.isOnline) {
						FacebookManager.Instance.Invite50Friends();
					} else {
						NetworkCommunication.Instance.CheckConnectionWithCallback(FacebookManager.Instance.Invite50Friends, 1f);
					}
				} else { // Traditional Invite
					// The invite panel lives in the main scene. From another scene it is queued as
					// the target panel of a switch; in main it opens directly.
					if (_currentscene != SCENE.MAIN) {
						SwitchScene(SCENE.MAIN, PANEL.INVITE_FRIENDS);
					} else {
						PanelManager.Instance.OpenPanel(PANEL.INVITE_FRIENDS);
					}
				}
				PlayerPrefs.SetInt("BigTimeUserInvitePopup", 1);
			} else {
				PlayerPrefs.SetInt("BigTimeUserInvitePopup", 0);
			}
		}
	}
	#endregion

	/// <summary>
	/// DontDestroyOnLoad keeps the singleton across Unity scene loads. The first-login check runs
	/// until a first login has been detected. A login counts as first when the first-login date key
	/// is missing or empty, and then the guard key is set to 1 so later launches skip the check.
	/// </summary>
	void Awake () {
        DontDestroyOnLoad(gameObject);

        if (PlayerPrefs.GetInt("SPECIAL VARIABLE FOR FIRST LOGIN", 0) == 0) {
            string firstLoginDate = string.Empty;
            if (PlayerPrefs.HasKey("BigTimePlayerFirstLogInDate")) {
                firstLoginDate = PlayerPrefs.GetString("BigTimePlayerFirstLogInDate", string.Empty);
                if (firstLoginDate == string.Empty) {
                    Constants.IsFirstLogin = true;
                    PlayerPrefs.SetInt("SPECIAL VARIABLE FOR FIRST LOGIN", 1);
                }
            } else {
                Constants.IsFirstLogin = true;
                PlayerPrefs.SetInt("SPECIAL VARIABLE FOR FIRST LOGIN", 1);
            }
        }

        // Done in Awake so that LanguageCode is ready for the analytics events sent in Start.
        LocalizationManager.Instance.Initialize();
	}

	// Use this for initialization
	IEnumerator Start () {
		// Sent on every launch; OnApplicationPause sends the same event again on each resume.
		Analytics.CustomEvent("Start Application", new Dictionary<string, object>
            {
                { "Version", Constants.BIGTIME_PLATFORM_VERSION },
				{ "Language", LocalizationManager.Instance.LanguageCode },
				{ "Bundle Version", Constants.BUNDLE_VERSION },
				{ "Platform", Constants.PLATFORM }
            });

		if (Constants.IsFirstLogin) {
			Analytics.CustomEvent("First Launch", new Dictionary<string, object>
				{
					{ "Version", Constants.BIGTIME_PLATFORM_VERSION },
					{ "Language", LocalizationManager.Instance.LanguageCode },
					{ "Bundle Version", Constants.BUNDLE_VERSION },
					{ "Platform", Constants.PLATFORM }
				});
		}

		yield return new WaitForEndOfFrame();

		System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");

		// Clears the download cache when the stored bundle version differs from the built one. On
		// a first run the default of -1 makes them differ, unless BUNDLE_VERSION is itself -1.
		if (PlayerPrefs.GetInt("BigTimeBundleVersion", -1) != Constants.BUNDLE_VERSION) {
			Caching.CleanCache();
		}

		// Load init values
		Constants.INVITE_LIMIT = PlayerPrefs.GetInt("BigTimeFacebookInviteLimit", Constants.INVITE_LIMIT);
		PlayerPrefs.SetString("BigTimeCurrentVersion", Constants.BIGTIME_PLATFORM_VERSION);

		// Unlock keys are the prefix plus the GameId name. These games are re-unlocked on every
		// launch, and ClearAllCache repeats the list except Slot001.
		PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.KineticConsole + "", 1);
		PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.GustyGrove + "", 1);
		PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.BeamingBoxes + "", 1);
		PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.RoverRanger + "", 1);
		PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.GalacticGateways + "", 1);
		PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.Slot001 + "", 1);

		PlayerProfile.ResetParams();

		// The app always begins in the intro scene with an IntroScene component attached.
		_currentscene = SCENE.INTRO;
		_scene = gameObject.AddComponent<IntroScene>();

		_currentGameInfo = gameToLoad;
	}

	/// <summary>
	/// On pause (skipped during first play) the offline cache is saved. A running game is
	/// auto-paused only when no loader, popup or panel is showing, the game is not a slot and it is
	/// not already over. On resume the stored like string, invite limit, social text and start
	/// analytics are refreshed.
	/// </summary>
	void OnApplicationPause(bool pause) {
		if (pause) {
			if (!Constants.IS_FIRST_PLAY) {
                OfflineCache.Instance.Save("bigtime-offline");
				// Pause when player outside
				if (!ForegroundManager.Instance.isLoading && !ForegroundManager.Instance.isPopupShow && _currentscene == SCENE.GAME && _gameScene != null && 
                    PanelManager.Instance.type == PANEL.NONE && !IsSlot && !_gameIsAlreadyOver) {
					Pause(GameIsTheFocus);
				}
			}
		} else {
			
			// Only registered players who are offline and past the intro scene get a timestamp
			// appended.
			if (!Constants.IS_FIRST_PLAY && NetworkCommunication.Instance.registered && !NetworkCommunication.Instance.isOnline && _currentscene != SCENE.INTRO) {
				string likeTALNETRO = PlayerPrefs.GetString("BigTimeLikeTALNETRO", string.Empty);
				if (likeTALNETRO != string.Empty) {
					long currentTime = Utilities.GetUTCTimeStampOnlyHour();
					// For example a stored value "x" becomes "x|" plus the current timestamp; an
					// empty value is written back unchanged.
					likeTALNETRO = likeTALNETRO + "|" + currentTime; 
				}
				PlayerPrefs.SetString("BigTimeLikeTALNETRO", likeTALNETRO);
			}
			// Check facebook invite limit
			Constants.INVITE_LIMIT = PlayerPrefs.GetInt("BigTimeFacebookInviteLimit", Constants.INVITE_LIMIT);

			// Social text is fetched only for users with a stored id.
			if (PlayerPrefs.GetString("BigTimeUserID", string.Empty) != string.Empty) {
				Constants.COUNT_SOCIALTEXT = 1;
				NetworkCommunication.Instance.GetSocialText();
			}

			Analytics.CustomEvent("Start Application", new Dictionary<string, object>
				{
					{ "Version", Constants.BIGTIME_PLATFORM_VERSION },
					{ "Language", LocalizationManager.Instance.LanguageCode },
					{ "Bundle Version", Constants.BUNDLE_VERSION },
					{ "Platform", Constants.PLATFORM }
				});
		}
	}

	#region Tutorial
	/// <summary>
	/// Increments the step and stores the completion flag when the step equals the maximum. With a
	/// maximum of 3, steps 1 to 3 raise the step event (3 also saves the flag) and step 4 raises
	/// the finished event. With no game scene the maximum is 0, so the first call raises the
	/// finished event without saving the flag.
	/// </summary>
	public void FinishedStepTutorial (bool showChallenge = true) {
		_tutorialStep++;

		if (_tutorialStep == maxTutorialStep) {
			PlayerPrefs.SetInt("BigTimeInGameTutorial" + _currentGameInfo.IdAsString, 1);
		}

		if (_tutorialStep > maxTutorialStep) {
			if (onFinishedTutorial != null) {
				onFinishedTutorial(showChallenge);
			}
		} else {
			if (onFinishedStepTutorial != null) {
				onFinishedStepTutorial(showChallenge);
			}
		}
	}

	/// <summary>
	/// Shifts the anchor right by 0.075 and down by 0.05 in viewport units; for example (0.5, 0.5)
	/// becomes (0.575, 0.45). Setting _isShowChallenge keeps the HUD hidden on a later Resume.
	/// </summary>
	public void ShowInGameTutorialAtLocation (Vector3 viewPort) {
		if (_currentscene == SCENE.GAME && _gameScene != null) {
			_isShowChallenge = true;
			Vector3 newViewPort = viewPort;
			newViewPort.x = newViewPort.x + 0.075f;
			newViewPort.y = newViewPort.y - 0.05f;
			_gameScene.ShowTutorialAtLocation(newViewPort, _tutorialStep);
		}
	}

	/// <summary>
	/// With needWait, a waiter coroutine starts only when the bar flag was clear, and this call
	/// sets the flag itself. The tutorial then appears once ResetInGameTutBar or the setter clears
	/// it.
	/// </summary>
	public void ShowInGameTutorial (bool needWait = false) {
		if (_currentscene == SCENE.GAME && _gameScene != null) {
			_isShowChallenge = true;
			if (needWait) {
				if (!_isShowTutBar) {
					_isShowTutBar = true;
					StartCoroutine(WaitForFirstTutorial());
				}
			} else {
				_gameScene.ShowTutorial(_tutorialStep);
			}
		}
	}

	/// <summary>
	/// Re-checks the scene after the wait because the game may have been left in the meantime;
	/// SwitchScene also stops this coroutine.
	/// </summary>
	IEnumerator WaitForFirstTutorial () {
		while (_isShowTutBar) {
			yield return new WaitForEndOfFrame();
		}
		if (_currentscene == SCENE.GAME && _gameScene != null) {
			_gameScene.ShowTutorial(_tutorialStep);
		}
	}

	/// <summary>
	/// Restarts the tutorial count and pauses without the pause panel, which hides the HUD, before
	/// the challenge is shown.
	/// </summary>
	public void ShowInGameChallenge () {
		if (_currentscene == SCENE.GAME && _gameScene != null) {
			_isShowChallenge = true;
			_tutorialStep = 0;
			Pause(false);
			_gameScene.ShowChallenge();
		}
	}

	/// <summary>
	/// The challenge flag is cleared before Resume so that Resume shows the HUD again.
	/// </summary>
	public void ResetInGameChallenge () {
		if (_currentscene == SCENE.GAME && _gameScene != null) {
			_tutorialStep = 0;
			_isShowChallenge = false;
			Resume();
		}
	}

	/// <summary>
	/// Shown only while the current game's tutorial flag is not yet set.
	/// </summary>
	public void ShowInGameTutBar () {
		if (_currentscene == SCENE.GAME && _gameScene != null && CheckTutorial()) {
			_isShowTutBar = true;
			_isShowChallenge = true;
			Pause(false);
			_gameScene.ShowTutorialBar();
		}
	}

	public void ResetInGameTutBar () {
		if (_currentscene == SCENE.GAME && _gameScene != null) {
			_isShowTutBar = false;
			Resume();
		}
	}

	/// <summary>
	/// True when the tutorial flag is 0 or absent, while IsTutorialComplete needs exactly 1. Both
	/// read _currentGameInfo, so a game must be set.
	/// </summary>
	public bool CheckTutorial () {
		return PlayerPrefs.GetInt("BigTimeInGameTutorial" + _currentGameInfo.IdAsString, 0) == 0;
	}

	public bool IsTutorialComplete () {
		return PlayerPrefs.GetInt("BigTimeInGameTutorial" + _currentGameInfo.IdAsString, 0) == 1;
	}

	public bool IsTutorialReady () {
		if (_currentscene == SCENE.GAME && _gameScene != null) {
			return _gameScene.IsTutorialReady;
		}
		return false;
	}
	/// <summary>
	/// Outside the main scene this just switches to main and skips the check.
	/// </summary>
	public void CheckFirstTimeTutorial () {
		if (_currentscene == SCENE.MAIN && _scene != null) {
			_scene.CheckFirstTimeTutorial();
		} else {
			SwitchScene(SCENE.MAIN);
		}
	}
	#endregion

	public void CleanupEvents() {
		if (_scene != null) {
			_scene.CleanupEvents();
		}
		if (_gameScene != null) {
			_gameScene.CleanupEvents();
		}
	}

	/// <summary>
	/// Leaves _isSetChallenge unchanged when no dictionary exists.
	/// </summary>
	public void ClearChallenge () {
		if (_challenges != null) {
			_challenges.Clear();
			_challenges = null;
			_isSetChallenge = false;
		}
	}

	/// <summary>
	/// Resets the network data, then writes back the current version and the unlock flags for the
	/// default games.
	/// </summary>
	public void ClearAllCache () {
		NetworkCommunication.Instance.ResetAllData(true);

		PlayerPrefs.SetString("BigTimeCurrentVersion", Constants.BIGTIME_PLATFORM_VERSION);
		PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.KineticConsole + "", 1);
		PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.GustyGrove + "", 1);
		PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.BeamingBoxes + "", 1);
		PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.RoverRanger + "", 1);
		PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.GalacticGateways + "", 1);
	}

	/// <summary>
	/// Ignores the version, marks bundles as loaded and calls the callback synchronously.
	/// </summary>
	public void InitAssetBundle (int version = 0, Action callback = null) {
		PlayerPrefs.SetInt("BigTimeBundleLoaded", 1);
		if (callback != null) {
			callback();
		}
	}

	/// <summary>
	/// Copies the given counts into a new dictionary. With null or empty input, it adds a zero
	/// entry for every ticket event whose key contains "-Challenge". Either way the challenge set
	/// counts as ready. Single-game builds then raise the counts from shared data and refresh the
	/// stars.
	/// </summary>
	public void SetChallenge (Dictionary<string, int> challenges) {
		_challenges = new Dictionary<string, int>();
		if (challenges != null && challenges.Count > 0) {
			foreach (KeyValuePair<string, int> pair in challenges) {
				_challenges.Add(pair.Key, pair.Value);
			}
			_isSetChallenge = true;
		} else {
			foreach (KeyValuePair<string, long> pair in TicketEvent.Events) {
				if (pair.Key.IndexOf("-Challenge") != -1) {
					_challenges.Add(pair.Key, 0);
				}
			}
			_isSetChallenge = true;
		}

		if (_isSetChallenge) {
			if (ExclusiveConstants.SINGLE_GAME_PLATFORM) {
                UpdateChallengesWithSharedKey();
                PlatformPanelManager.Instance.UpdateChallengeStars();
			}
		}
	}

	/// <summary>
	/// Raises each existing key to the shared value when that is larger and never lowers one. For
	/// example local 2 and shared 5 gives 5, while local 4 and shared 1 stays 4. Keys missing
	/// locally are ignored, and a local dictionary must exist whenever shared data does.
	/// </summary>
	public void UpdateChallengesWithSharedKey() {
        Dictionary<string, int> challengeData = PlatformSharedDataManager.Instance.GetUserChallengesData();
		if (challengeData != null) {
			foreach (KeyValuePair<string, int> pair in challengeData) {
				if (_challenges.ContainsKey(pair.Key) && _challenges[pair.Key] < challengeData[pair.Key]) {
					_challenges[pair.Key] = challengeData[pair.Key];
				}
			}
		}
	}

	/// <summary>
	/// Like the other game-control calls below, it resets the tutorial step and the game-over flag
	/// before forwarding to the game scene.
	/// </summary>
	public void QuitGame () {
		_tutorialStep = 0;
		_gameIsAlreadyOver = false;
		_gameScene.CallQuitGame();
	}

	public void Restart () {
		_tutorialStep = 0;
		_gameIsAlreadyOver = false;
		_gameScene.CallRestartGame();
	}

	public void RetryLevel () {
		_tutorialStep = 0;
		_gameIsAlreadyOver = false;
		_gameScene.CallRetryLevel();
	}

	public void ShowLevelScreen () {
		_tutorialStep = 0;
		_gameIsAlreadyOver = false;
		_gameScene.CallLevelScreen();
	}

	public void NextLevel () {
		_tutorialStep = 0;
		_gameIsAlreadyOver = false;
		_gameScene.CallNextLevel();
	}

	public void StartGame () {
		_tutorialStep = 0;
		_gameIsAlreadyOver = false;
		_gameScene.CallStartGame();
	}

	/// <summary>
	/// With isOpenPanel the pause panel opens. Otherwise only the HUD is hidden, so tutorial or
	/// challenge overlays draw without it.
	/// </summary>
	public void Pause (bool isOpenPanel = true) {
		_gameScene.PauseGame();
		if (isOpenPanel) {
			PanelManager.Instance.OpenPanel(PANEL.PAUSE);
		} else {
			if (_currentscene == SCENE.GAME && _gameScene != null) {
				ForegroundManager.Instance.ingameUI.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// The HUD stays hidden while a challenge or tutorial overlay is active.
	/// </summary>
	public void Resume () {
		if (_isShowChallenge) {
			ForegroundManager.Instance.ingameUI.gameObject.SetActive(false);
		} else {
			ForegroundManager.Instance.ingameUI.gameObject.SetActive(true);
		}
		_gameScene.ResumeGame();
	}

	/// <summary>
	/// Records the score, opens the game-over panel and pauses the game. It updates the cached high
	/// score and stores the encrypted end score. It then either credits a met challenge or goes
	/// straight to the leaderboard flow.
	/// </summary>
	public void GameOver (EncryptedGameVariable encryptedScore, int highestPuzzleSolved = 0) {
		ScoreManager.Instance.LastScore = encryptedScore.GetDecryptedInt;
		long scoreNum = 0;

		PanelManager.Instance.OpenPanel(PANEL.GAMEOVER);
		_gameScene.PauseGame();
		scoreNum = ScoreManager.Instance.LastScore;

		// The cached high score is raised only when an entry for this game already exists and the
		// new score beats it.
		if (OfflineCache.Instance.Data.HiScores != null && OfflineCache.Instance.Data.HiScores.Count > 0 && OfflineCache.Instance.Data.HiScores.ContainsKey(gameInfo.IdAsString)) {
			long bestScore = OfflineCache.Instance.Data.HiScores[gameInfo.IdAsString];
			if (scoreNum > bestScore) {
				OfflineCache.Instance.Data.HiScores[gameInfo.IdAsString] = scoreNum;
                OfflineCache.Instance.SaveSerializeOnly("bigtime-offline");
			}
		}
		_endScore = Encryption.Encrypt("ENCRYPTION_PASSWORD", "ENCRYPTION_SALT", scoreNum);

		// Start challenge send priority
		if (NetworkCommunication.Instance.registered && !Constants.IS_FIRST_TIME_TUTORIAL) {
			long challengeNum = GetChallengeNum();
			// int.MaxValue marks that all challenges are done, so no credit is queued.
			if (challengeNum >= int.MaxValue) {
				CallLeaderboard();
				return;
			} 
			
			string ticketName = string.Empty;
			// Example: RoverRanger with 2 completed has a threshold of 25 + 2*25 = 75. A score of
			// 80 queues the credit, the count becomes 3, and the panel shows "Next Bonus @ 100".
			if (scoreNum >= challengeNum) {
				switch (gameInfo.Id) {
					case GameId.BeamingBoxes:
						ticketName = "CrazyCrane-Challenge";
						break;
					case GameId.BubblingAbyss:
						ticketName = "eid_1969-Challenge";
						break;
					case GameId.DynamicDash:
						ticketName = "DynamicDash-Challenge";
						break;
					case GameId.GustyGrove:
						ticketName = "GustyGrove-Challenge";
						break;
					case GameId.KineticConsole:
						ticketName = "PipeStripes-Challenge";
						break;
					case GameId.ChronoCombine:
						ticketName = "ChronoCombine-Challenge";
						break;
					case GameId.CreationStation:
						ticketName = "CreationStation-Challenge";
						break;
					case GameId.GalacticGateways:
						ticketName = "GalacticGateways-Challenge";
						break;
					case GameId.RoverRanger:
						ticketName = "RoverRanger-Challenge";
						break;
					case GameId.SimpleStrider:
						ticketName = "SimpleStrider-Challenge";
						break;
					case GameId.OuterOrbit:
						ticketName = "OuterOrbit-Challenge";
						break;
					case GameId.TerraRova:
						ticketName = "TerraRova-Challenge";
						break;
					case GameId.ThrustVector:
						ticketName = "ThrustVector-Challenge";
						break;
					case GameId.TotalRecall:
						ticketName = "TotalRecall-Challenge";
						break;
					case GameId.DepthDodge:
						ticketName = "DepthDodge-Challenge";
						break;
					case GameId.MiniGame:
						ticketName = "GameLetsLeap-Challenge";
						break;
					// Games without a challenge key skip the credit and go straight to the
					// leaderboard.
					default :
						CallLeaderboard();
						return;
				}
				ScoreManager.Instance.QueueCredit(gameInfo.IdAsString, ticketName);
				CompleteChallenge();
				// The leaderboard waits until the end-game popup closes; CallLeaderboard removes
				// this handler, so it runs once per game over.
				ShowEndGamePopup.onPopupClosed += CallLeaderboard;
				Gameover gProgressDisplay = _gameScene.gameoverPanel;
				if (gProgressDisplay != null) {
					int nextChallengeNum = GetChallengeNum();
					// GetChallengeNum is read again after the increment, so reaching the cap here
					// shows the closing words instead of a next threshold.
					if (nextChallengeNum >= int.MaxValue) {
						gProgressDisplay.ShowChallenge(new string[] { "YOU", "ARE", "AWESOME!" });
					} else {
						gProgressDisplay.ShowChallenge(new string[] { "Next Bonus", "@", Conversion.AddCommas(nextChallengeNum) });
					}
				}
			} else {
				CallLeaderboard();
			}
		} else {
			CallLeaderboard();
		}
	}

	/// <summary>
	/// Unsubscribes first, so a direct call also cancels a pending popup hook. Offline Facebook
	/// users who are not logged in get a connection check and a login instead of the game-over
	/// leaderboard.
	/// </summary>
	void CallLeaderboard () {
		ShowEndGamePopup.onPopupClosed -= CallLeaderboard;

		if (!NetworkCommunication.Instance.isOnline && PlayerPrefs.GetInt("BigTimeFacebookUser") == 1 && !FB.IsLoggedIn) {
			NetworkCommunication.Instance.CheckConnectionWithCallback(() => {
				LoginManager.Instance.LoginUser(LOGIN_TYPE.FACEBOOK, null, false);
			}, 1f);
		} else {
			CallGameOver();
		}
	}

    void CallGameOver() {
		// A null or empty player name means the leaderboard can't be shown, so the panel's failure
		// path runs.
		if (PlayerProfile.Name != null && PlayerProfile.Name != string.Empty) {
			_gameScene.gameoverPanel.CallLeaderBoard();
			_gameScene.gameoverPanel.UpdateBestScore();
		} else {
			_gameScene.gameoverPanel.OnLeaderFailed();
		}
	}

	// No Callback
	public long GetChallengeTickets () {
		string ticketName = string.Empty;

		switch (_currentGameInfo.Id) {
			case GameId.RoverRanger:
				ticketName = "RoverRanger-Challenge";
				break;
			case GameId.GustyGrove:
				ticketName = "GustyGrove-Challenge";
				break;
			case GameId.GalacticGateways:
				ticketName = "GalacticGateways-Challenge";
				break;
			case GameId.BeamingBoxes:
				ticketName = "CrazyCrane-Challenge";
				break;
			case GameId.KineticConsole:
				ticketName = "PipeStripes-Challenge";
				break;
			case GameId.SimpleStrider:
				ticketName = "SimpleStrider-Challenge";
				break;
			case GameId.ChronoCombine:
				ticketName = "ChronoCombine-Challenge";
				break;
			case GameId.DynamicDash:
				ticketName = "DynamicDash-Challenge";
				break;
			case GameId.BubblingAbyss:
				ticketName = "eid_1969-Challenge";
				break;
			case GameId.CreationStation:
				ticketName = "CreationStation-Challenge";
				break;
			case GameId.TerraRova:
				ticketName = "TerraRova-Challenge";
				break;
			case GameId.OuterOrbit:
				ticketName = "OuterOrbit-Challenge";
				break;
			case GameId.DepthDodge:
				ticketName = "DepthDodge-Challenge";
				break;
			case GameId.TotalRecall:
				ticketName = "TotalRecall-Challenge";
				break;
			case GameId.ThrustVector:
				ticketName = "ThrustVector-Challenge";
				break;
			case GameId.MiniGame:
				ticketName = "GameLetsLeap-Challenge";
				break;
		}

		if (TicketEvent.Events.ContainsKey(ticketName)) {
			if (CheatCatchManager.Instance.ChallengeTicketAmount < TicketEvent.Events[ticketName]) {
				return CheatCatchManager.Instance.ChallengeTicketAmount;
			} else {
				return TicketEvent.Events[ticketName];
			}
		} else {
			if (CheatCatchManager.Instance.ChallengeTicketAmount < 2500) {
				return CheatCatchManager.Instance.ChallengeTicketAmount;
			} else {
				return 2500;
			}
		}
	}

	/// <summary>
	/// Count of completed challenges for the given game, capped at MAX_CHALLENGE. It is 0 when no
	/// dictionary exists or the id is unmapped; a mapped key missing from the dictionary throws.
	/// </summary>
	public int GetChallengeTimes (GameId gameId) {
		int challnegeTimes = 0;
		if (_challenges == null) {
			return challnegeTimes;
		}

		switch (gameId) {
			case GameId.RoverRanger:
				challnegeTimes = _challenges["RoverRanger-Challenge"];
				break;
			case GameId.GustyGrove:
				challnegeTimes = _challenges["GustyGrove-Challenge"];
				break;
			case GameId.GalacticGateways:
				challnegeTimes = _challenges["GalacticGateways-Challenge"];
				break;
			case GameId.BeamingBoxes:
				challnegeTimes = _challenges["CrazyCrane-Challenge"];
				break;
			case GameId.KineticConsole:
				challnegeTimes = _challenges["PipeStripes-Challenge"];
				break;
			case GameId.SimpleStrider:
				challnegeTimes = _challenges["SimpleStrider-Challenge"];
				break;
			case GameId.ChronoCombine:
				challnegeTimes = _challenges["ChronoCombine-Challenge"];
				break;
			case GameId.DynamicDash:
				challnegeTimes = _challenges["DynamicDash-Challenge"];
				break;
			case GameId.BubblingAbyss:
				challnegeTimes = _challenges["eid_1969-Challenge"];
				break;
			case GameId.CreationStation:
				challnegeTimes = _challenges["CreationStation-Challenge"];
				break;
			case GameId.TerraRova:
				challnegeTimes = _challenges["TerraRova-Challenge"];
				break;
			case GameId.OuterOrbit:
				challnegeTimes = _challenges["OuterOrbit-Challenge"];
				break;
			case GameId.DepthDodge:
				challnegeTimes = _challenges["DepthDodge-Challenge"];
				break;
			case GameId.TotalRecall:
				challnegeTimes = _challenges["TotalRecall-Challenge"];
				break;
			case GameId.ThrustVector:
				challnegeTimes = _challenges["ThrustVector-Challenge"];
				break;
			case GameId.MiniGame:
				challnegeTimes = _challenges["GameLetsLeap-Challenge"];
				break;
		}

		challnegeTimes = Mathf.Min(challnegeTimes, Constants.MAX_CHALLENGE);
		return challnegeTimes;
	}

	/// <summary>
	/// Threshold = base + count * step, with a step of 10, 20 or 25 by game and MiniGame using 15 +
	/// count*25. For example BeamingBoxes at count 3 needs 40. When the count reaches MAX_CHALLENGE
	/// the result is the int.MaxValue sentinel. It is 0 with no dictionary or an unmapped game.
	/// </summary>
	public int GetChallengeNum () {
		int challenge = 0;
		if (_challenges == null) {
			return challenge;
		}

		switch (_currentGameInfo.Id) {
			case GameId.RoverRanger:
				if (_challenges["RoverRanger-Challenge"] >= Constants.MAX_CHALLENGE) {
					challenge = int.MaxValue;
				} else {
					challenge = 25 + _challenges["RoverRanger-Challenge"] * 25;
				}
				break;
			case GameId.GustyGrove:
				if (_challenges["GustyGrove-Challenge"] >= Constants.MAX_CHALLENGE) {
					challenge = int.MaxValue;
				} else {
					challenge = 25 + _challenges["GustyGrove-Challenge"] * 25;
				}
				break;
			case GameId.MiniGame:
				if (_challenges["GameLetsLeap-Challenge"] >= Constants.MAX_CHALLENGE) {
					challenge = int.MaxValue;
				} else {
					challenge = 15 + _challenges["GameLetsLeap-Challenge"] * 25;
				}
				break;
			case GameId.GalacticGateways:
				if (_challenges["GalacticGateways-Challenge"] >= Constants.MAX_CHALLENGE) {
					challenge = int.MaxValue;
				} else {
					challenge = 25 + _challenges["GalacticGateways-Challenge"] * 25;
				}
				break;
			case GameId.BeamingBoxes:
				if (_challenges["CrazyCrane-Challenge"] >= Constants.MAX_CHALLENGE) {
					challenge = int.MaxValue;
				} else {
					challenge = 10 + _challenges["CrazyCrane-Challenge"] * 10;
				}
				break;
			case GameId.KineticConsole:
				if (_challenges["PipeStripes-Challenge"] >= Constants.MAX_CHALLENGE) {
					challenge = int.MaxValue;
				} else {
					challenge = 10 + _challenges["PipeStripes-Challenge"] * 10;
				}
				break;
			case GameId.SimpleStrider:
				if (_challenges["SimpleStrider-Challenge"] >= Constants.MAX_CHALLENGE) {
					challenge = int.MaxValue;
				} else {
					challenge = 20 + _challenges["SimpleStrider-Challenge"] * 20;
				}
				break;
			case GameId.ChronoCombine:
				if (_challenges["ChronoCombine-Challenge"] >= Constants.MAX_CHALLENGE) {
					challenge = int.MaxValue;
				} else {
					challenge = 10 + _challenges["ChronoCombine-Challenge"] * 10;
				}
				break;
			case GameId.DynamicDash:
				if (_challenges["DynamicDash-Challenge"] >= Constants.MAX_CHALLENGE) {
					challenge = int.MaxValue;
				} else {
					challenge = 20 + _challenges["DynamicDash-Challenge"] * 20;
				}
				break;
			case GameId.BubblingAbyss:
				if (_challenges["eid_1969-Challenge"] >= Constants.MAX_CHALLENGE) {
					challenge = int.MaxValue;
				} else {
					challenge = 25 + _challenges["eid_1969-Challenge"] * 25;
				}
				break;
			case GameId.CreationStation:
				if (_challenges["CreationStation-Challenge"] >= Constants.MAX_CHALLENGE) {
					challenge = int.MaxValue;
				} else {
					challenge = 25 + _challenges["CreationStation-Challenge"] * 25;
				}
				break;
			case GameId.TerraRova:
				if (_challenges["TerraRova-Challenge"] >= Constants.MAX_CHALLENGE) {
					challenge = int.MaxValue;
				} else {
					challenge = 20 + _challenges["TerraRova-Challenge"] * 20;
				}
				break;
			case GameId.OuterOrbit:
				if (_challenges["OuterOrbit-Challenge"] >= Constants.MAX_CHALLENGE) {
					challenge = int.MaxValue;
				} else {
					challenge = 20 + _challenges["OuterOrbit-Challenge"] * 20;
				}
				break;
			case GameId.DepthDodge:
				if (_challenges["DepthDodge-Challenge"] >= Constants.MAX_CHALLENGE) {
					challenge = int.MaxValue;
				} else {
					challenge = 20 + _challenges["DepthDodge-Challenge"] * 20;
				}
				break;
			case GameId.TotalRecall:
				if (_challenges["TotalRecall-Challenge"] >= Constants.MAX_CHALLENGE) {
					challenge = int.MaxValue;
				} else {
					challenge = 10 + _challenges["TotalRecall-Challenge"] * 10;
				}
				break;
			case GameId.ThrustVector:
				if (_challenges["ThrustVector-Challenge"] >= Constants.MAX_CHALLENGE) {
					challenge = int.MaxValue;
				} else {
					challenge = 20 + _challenges["ThrustVector-Challenge"] * 20;
				}
				break;
		}
		return challenge;
	}

	public void CompleteChallenge () {
		// Does nothing, not even the sound, when there are no challenges.
		if (_challenges == null || _challenges.Count == 0) {
			return;
		}
		AudioManager.Play("Audio/SFX/Shell/Challenge complete", SoundType.SFX);

		switch (_currentGameInfo.Id) {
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
			case GameId.MiniGame:
				_challenges["GameLetsLeap-Challenge"]++;
				break;
		}

		// The cache now refers to the same dictionary, so later increments are also seen through
		// it before the next save.
		OfflineCache.Instance.Data.Challenges = _challenges;
		OfflineCache.Instance.SaveSerializeOnly("bigtime-offline");
	}

	/// <summary>
	/// Unloads the current game bundle, reloads the game info from gameToLoad and resets the
	/// tutorial step before switching with no panel.
	/// </summary>
	public void SwitchScene (SCENE toScene, GameId gameId) {
		
		UnloadAssetBundle(true);
		_currentGameInfo = gameToLoad;
		_tutorialStep = 0;

		SwitchScene(toScene, PANEL.NONE);
	}

	public void SwitchScene (SCENE toScene, PANEL toPanel = PANEL.NONE) {
		
		// Stops every coroutine on this component, including pending tutorial waits and UI loads,
		// so none of them runs into the new scene.
		StopAllCoroutines();

		_toPanel = toPanel;
		_toScene = toScene;

        // Leaving the game clears the game-over flag and fades the game UI back in.
        if(_currentscene == SCENE.GAME){
            _gameIsAlreadyOver = false;

            GameUIController gUIController = GameUIScene.gameObject.GetComponent<GameUIController>();
            if (gUIController != null){
                gUIController.FadeIn(0.3f);
            }
        }

		// Loading starts only after the current panel has finished closing.
		PanelManager.Instance.CloseCurrentPanel(() => {
			LoadNewLevel();		
		});
	}

	// Switching scene within main scene
	void LoadNewLevelFromBundle () {
        // Only the daily target is handled. The bundled daily scene is used when it is loaded;
        // otherwise the switch goes to main.
        switch (_toScene)
        {
        case SCENE.DAILY:
            _waitForFbPopup = false;
            FacebookManager.IsInviteDone = true;
            Destroy(_scene);
            if(_introAssetBundle != null && _introAssetBundle[1] != null)
            {
                LoadDailyFromAsset();

            }else{
                LoadIntroAsset();
            }
            break;
        }
	}

    /// <summary>
    /// The scene path matches none of the named cases in WaitForLoadUIAsync, so only its shared
    /// tail runs. Since _currentscene becomes DAILY before that tail runs a frame later, it
    /// attaches DailyScene.
    /// </summary>
    private void LoadDailyFromAsset(){
        Resources.UnloadUnusedAssets();
        string name = _introAssetBundle[1].GetAllScenePaths()[0];
        LoadUIAsync(name, _currentscene, true);
        _currentscene = _toScene;
    }

	/// <summary>
	/// LoadUIAsync runs its pre-yield part at once using fromScene. The rest runs a frame later,
	/// after _currentscene has been set to the target below.
	/// </summary>
	void LoadNewLevel() {
		_waitForFbPopup = false;
		FacebookManager.IsInviteDone = true;
		Destroy(_scene);
		switch (_toScene) {
			case SCENE.MAIN:
                // The first entry from the intro doesn't count toward the sync period.
                if (_currentscene == SCENE.INTRO) {
                    LoadUIAsync("Main", SCENE.INTRO);
                }else{
                    // With SYNC_COUNT 3, returns 1 to 3 raise the counter to 3 and the fourth
                    // return resets it. User info is fetched then only if ads are loaded.
                    if (_countToSync >= SYNC_COUNT) {
                        _countToSync = 0;
                        PlatformDebugConsole.Print("SYNC");
                        if (AdMediator.Instance.IsAdsLoaded) {
                            // Auto Sync
                            NetworkCommunication.Instance.GetUserInfo();
                        }
                    } else {
                        _countToSync++;
                    }

                    Constants.CHARITY_STATUS = null;
                    Resources.UnloadUnusedAssets();
                    LoadUIAsync("Main", _currentscene);
                }

                _currentscene = _toScene;
				break;
			case SCENE.GAME:
                Resources.UnloadUnusedAssets();
				LoadUIAsync("Game", _currentscene);
				_currentscene = _toScene;
				break;
			case SCENE.DAILY:
                Resources.UnloadUnusedAssets();
				LoadUIAsync("DailyBonus", _currentscene);
				_currentscene = _toScene;
				break;
		}
	}

	/// <summary>
	/// For Facebook users whose invite counter has reached the limit, it resets the counter and
	/// sets the popup to a 50-friend invite. It sets the wait flag so the next UI load waits for
	/// the invite to finish. When offline, the invite is tried only if a later connection check
	/// finds the device online.
	/// </summary>
	void CheckFbInvite () {
		if (PlayerPrefs.GetInt("BigTimeFacebookUser", 0) == 1 && Constants.SHOW_INVITE >= Constants.INVITE_LIMIT) {
			Constants.SHOW_INVITE = 0;
			PopupInvite.LimitFriends = true;
			PopupInvite.Invite50 = true;
			PopupInvite.LimitNumber = 50;
			if (NetworkCommunication.Instance.isOnline) {
				_waitForFbPopup = true;
				FacebookManager.IsInviteDone = false;
				FacebookManager.Instance.InviteYourFriends(false);
			} else {
				NetworkCommunication.Instance.CheckConnectionWithCallback(() => {
					if (NetworkCommunication.Instance.isOnline) {
						_waitForFbPopup = true;
						FacebookManager.IsInviteDone = false;
						FacebookManager.Instance.InviteYourFriends(false);
					}
				}, 1f);
			}
		}
	}

    /// <summary>
    /// Goes straight to the main scene with no panel.
    /// </summary>
    public void LoadIntroAsset(){

        Instance.SwitchScene(SCENE.MAIN, PANEL.NONE);
        
    }

	IEnumerator DownloadIntroProgress() {
        yield return null;
	}

    /// <summary>
    /// StartCoroutine runs WaitForLoadUIAsync up to its first yield inside this call, so the UI
    /// roots are switched before it returns.
    /// </summary>
    public void LoadUIAsync (string name, SCENE fromScene, bool showBackDrop = true) {
		StartCoroutine(WaitForLoadUIAsync(name, fromScene));
	}

	public IEnumerator LoadDialogBundleWithCache <T>(string name) where T : UnityEngine.Object {
        yield return null;
    }

	/// <summary>
	/// Uses the stored bundle version, falling back to the built constant, and waits for
	/// AssetBundleManager to load the named object for the current game.
	/// </summary>
	public IEnumerator LoadBundleWithCache <T>(string name) where T : UnityEngine.Object {
		int version = PlayerPrefs.GetInt("BigTimeBundleVersion", Constants.BUNDLE_VERSION);
		yield return StartCoroutine(AssetBundleManager.LoadObject<T>(_currentGameInfo, version, name));
	}

	/// <summary>
	/// Acts only while a bundle is held: it unloads it through the manager, drops the failure
	/// handler and clears the reference.
	/// </summary>
	public void UnloadAssetBundle (bool allObjects = true) {
		int version = PlayerPrefs.GetInt("BigTimeBundleVersion", Constants.BUNDLE_VERSION);
		if (_assetBundle != null) {
			AssetBundleManager.Unload(_currentGameInfo, version, true);
			AssetBundleManager.OnFailed -= FailedLoadBundle;
			_assetBundle = null;
		}
	}

	public void UnloadIntroAssetBundle (bool allObjects = true) {
        

	}

	IEnumerator WaitForLoadUIAsync (string name, SCENE fromScene) {
		// Clearing the loading flag stops Update from polling bundle progress.
		_isBundleLoading = false;

        switch (name) {
            case "Main":

                // The daily instance is destroyed when leaving the daily scene and made again on
                // the next visit.
                if (fromScene == SCENE.DAILY) {
                    DailyBonusScene.SetActive(false);
                    Destroy(DailyBonusScene);
                }

                if (!MainUIScene.activeSelf) {
                    MainUIScene.SetActive(true);
                }

                if (fromScene == SCENE.INTRO) {
                    IntroUIScene.SetActive(false);
                }
                
                break;
            case "Game":
                GameUIController gUIController = GameUIScene.gameObject.GetComponent<GameUIController>();
                if (gUIController != null) {
                    gUIController.FadeOut(0.5f);
                }
                break;
            // All other roots are hidden while the daily scene shows.
            case "DailyBonus":
                GameUIScene.SetActive(false);
                MainUIScene.SetActive(false);
                IntroUIScene.SetActive(false);
                DailyBonusScene = Instantiate(DailyBonusScenePrefab);
                DailyBonusScene.SetActive(true);
                break;
		}
		
		// One frame passes here, by which time the caller has set _currentscene to the new scene.
		yield return null;

		// Waits for a pending Facebook invite before the next scene component is attached.
		if (_waitForFbPopup) {
			while (!FacebookManager.IsInviteDone) {
				yield return new WaitForEndOfFrame();
			}
		}

		Resources.UnloadUnusedAssets();

		_scene = null;

        if (_currentscene == SCENE.MAIN){
            UnloadIntroAssetBundle(true);
            _scene = gameObject.AddComponent<MainScene>();
            _scene.toPanel = _toPanel;
        } else if (name == "Game") {
			// Expects the game scene that SwitchingToPanel added in the main scene.
			_gameScene.StartPlaying();
		} else if (_currentscene == SCENE.DAILY) {
			// Entering the daily scene removes the game scene component and drops its reference.
			Destroy(gameObject.GetComponent<PlatformGameScene>());
			_gameScene = null;
			
			_scene = gameObject.AddComponent<DailyScene>();
		}
	}

	/// <summary>
	/// While bundles load in the intro scene, progress is polled every frame and the app switches
	/// to main once it completes.
	/// </summary>
	void Update () {
		if (_isBundleLoading) {
            if(_currentscene == SCENE.INTRO){
                LoadAssetBundles(() => 
                {
                    Instance.SwitchScene(SCENE.MAIN, PANEL.NONE);
                });
            }
		}
	}

	/// <summary>
	/// At progress 1 or above, loading stops, the bar is hidden or 1 is reported, assets are marked
	/// loaded and the callback runs. Above 0 the bar is shown and updated; for example 0.4 is
	/// passed through as is. At 0 nothing changes.
	/// </summary>
	void LoadAssetBundles (Action callback = null) {
		if (AssetBundleManager.LoaderProgress >= 1) {
			_isBundleLoading = false;
			if (progressBar != null) {
				progressBar.gameObject.SetActive(false);
			} else {
				ForegroundManager.Instance.UpdateLoaderProgress(1f);
			}
			_isAssetsLoaded = true;
			if (callback != null) {
				callback();
			}
		} else if (AssetBundleManager.LoaderProgress > 0.0f) {
			if (progressBar != null) {
				if (!progressBar.gameObject.activeSelf) {
					progressBar.gameObject.SetActive(true);
				}
				progressBar.UpdateProgress(AssetBundleManager.LoaderProgress);
			} else {
				ForegroundManager.Instance.UpdateLoaderProgress(AssetBundleManager.LoaderProgress);
			}
		}
	}

	/// <summary>
	/// Unsubscribes and clears the loading state and the bundle, then offers a retry. The
	/// name-based StopCoroutine matches only coroutines started by name, as the retry below does.
	/// </summary>
	void FailedLoadBundle () {
		AssetBundleManager.OnFailed -= FailedLoadBundle;
		StopCoroutine("DownloadProgress");
		_isBundleLoading = false;
		UnloadAssetBundle(true);
		Resources.UnloadUnusedAssets();
		_scene = null;

		string tryAgainText = LanguageManager.Instance.GetTextValue("TALNETRO.Text.LoadingFailed") ;
		string tryAgainHeader = LanguageManager.Instance.GetTextValue("TALNETRO.Header.LoadingFailed") ;
		string tryAgainBtn1 = LanguageManager.Instance.GetTextValue("TALNETRO.Popup.Btn.TryAgain") ;
		string tryAgainBtn2 = LanguageManager.Instance.GetTextValue("TALNETRO.Popup.Btn.Cancel") ;

		// Show popup try again to start loading.
		ForegroundManager.Instance.OpenPopup2Btn(POPUP.SIMPLE_DIALOG, tryAgainText, tryAgainHeader,
		                                         tryAgainBtn1, tryAgainBtn2,
		                                         (string obj) => {
			                                         // The retry reuses a bundle the manager already
			                                         // holds, starts a download only when it has none,
			                                         // and resumes polling through _isBundleLoading.
			                                         ForegroundManager.Instance.ShowLoader(true);

			                                         int version = PlayerPrefs.GetInt("BigTimeBundleVersion", Constants.BUNDLE_VERSION);
			                                         _assetBundle = AssetBundleManager.GetAssetBundle(_currentGameInfo, version);
			                                         AssetBundleManager.OnFailed += FailedLoadBundle;
			                                         if (_assetBundle == null) {
				                                         StartCoroutine("DownloadProgress");
			                                         }
			                                         _isBundleLoading = true;
		                                         },
		                                         (string obj) => {
			                                         // Cancel returns to the main scene with the game
			                                         // selection panel queued.
			                                         SwitchScene(SCENE.MAIN, PANEL.GAME_SELECTION);
		                                         }, TextAnchor.UpperCenter);
	}

	/// <summary>
	/// After the download completes, the bundle is fetched from the manager and the game is marked
	/// unlocked.
	/// </summary>
	IEnumerator DownloadProgress () {
		int version = PlayerPrefs.GetInt("BigTimeBundleVersion", Constants.BUNDLE_VERSION);
		
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(_currentGameInfo, version));

		_assetBundle = AssetBundleManager.GetAssetBundle(_currentGameInfo, version);
		PlayerPrefs.SetInt("BigTimeGameUnlock" + _currentGameInfo.IdAsString + "", 1);
	}

	/// <summary>
	/// Acts only in the main scene. Game panels show the game UI, add the game scene if needed,
	/// pause it and refresh the stars. Game selection and tutorials get no foreground fade, the
	/// other game panels 0.8. Login and registration panels hide the game UI, and any other panel
	/// shows it with a 0.8 fade.
	/// </summary>
	public void SwitchingToPanel (PANEL newPanel) {
		if (_currentscene == SCENE.MAIN) {
			if (newPanel == PANEL.GAME_SELECTION || newPanel == PANEL.GAME_TITLE || newPanel == PANEL.PAUSE || newPanel == PANEL.LEADERBOARD || 
                newPanel == PANEL.GAMEOVER ||
				newPanel == PANEL.FIRST_TUTORIAL || newPanel == PANEL.TUTORIAL) {
                
                if (!GameUIScene.activeSelf){
                    GameUIScene.SetActive(true);
                }

				if(_gameScene == null){
					_gameScene = gameObject.AddComponent<PlatformGameScene>();
				}

                _gameScene.PauseGame();
				UpdateChallengeStars();

				if (newPanel == PANEL.GAME_SELECTION || newPanel == PANEL.FIRST_TUTORIAL || newPanel == PANEL.TUTORIAL) {
					_gameScene.ShowForegroundFade(0f);
				} else {
					_gameScene.ShowForegroundFade(0.8f);
				}
			} else if (newPanel == PANEL.LOGIN_CHOICE || newPanel == PANEL.REGISTER_EMAIL || newPanel == PANEL.LOGIN_EMAIL || 
				newPanel == PANEL.FORGOT || newPanel == PANEL.TALNETRO_VORTEX || newPanel == PANEL.LOGIN_GUEST || newPanel == PANEL.REGISTER_CHOICE || 
				newPanel == PANEL.GUEST_REGISTER_EMAIL || newPanel == PANEL.AGREEMENT) {
                
                GameUIScene.SetActive(false);
			} else {
                if (!GameUIScene.activeSelf){
                    GameUIScene.SetActive(true);
                }
				if (_gameScene == null) {
					_gameScene = gameObject.AddComponent<PlatformGameScene>();
				}
				UpdateChallengeStars();
				if (_gameScene != null) {
					_gameScene.ShowForegroundFade(0.8f);
				}
                
			}
		}
	}

	/// <summary>
	/// Does nothing until a game scene has been attached.
	/// </summary>
	public void UpdateChallengeStars () {
		if (_gameScene != null) {
			_gameScene.ShowStars(true);
		}
	}
}
