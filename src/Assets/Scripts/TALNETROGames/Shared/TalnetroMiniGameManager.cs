using UnityEngine;
using System.Collections;
using TALNETRO.MiniGame;
using DG.Tweening;
using UnityEngine.Audio;
using LanlaTix;
using UnityEngine.Analytics;
using System.Collections.Generic;
using UnityEngine.UI;


public class TalnetroMiniGameManager : MonoBehaviour {

    bool _inTutorialMode = false;
    public bool InTutorialMode {
        get {
            return _inTutorialMode;
        }
        set {
            _inTutorialMode = value;
        }
    }

    protected TalnetroGameConnector _talnetroGameConnector = null;

    protected string _KEY_1 = "winrgames-bigtime";
    protected string _KEY_2 = "minigame";

    protected string _pureScoreTicketEvent = string.Empty;

    protected EncryptedGameVariable _score = new EncryptedGameVariable(ENCRYPTTYPE.INT);
    protected EncryptedGameVariable _scoreEventFactor = new EncryptedGameVariable(ENCRYPTTYPE.FLOAT);
    protected bool failed = false;
    protected float _delta = 0.0f;

    protected int _currentCharacterIndex = -1;

    protected bool _gameOver;
    protected bool _showingGameBannerAd;
    protected bool _allowBannerAds;
    protected int _bannerAttempts;

    protected bool _instantGameOver = true;
    public bool InstantGameOver {
        get {
            return _instantGameOver;
        }
        set {
            _instantGameOver = value;
        }
    }
    protected bool _isPaused;

    public Camera _camera = null;
    public int GameScore {
        get {
            return _score.GetDecryptedInt;
        }
    }
    public Text ScoreText = null;
    public float GameOverDelay;

    protected string _backgroundMusicPath = string.Empty;

    private bool _TutorialComplete = false;
    public bool TutorialComplete {
        get {
            return _TutorialComplete;
        }
    }

    protected InGameTutorialBar _inGameTutorialBar = null;

    public bool IsPaused {
        get {
            return _isPaused;
        }
    }

    protected bool _firstSessionSinceHome;

    protected bool _showingGameCanvasLayer;
    public bool ShowingGameCanvasLayer {
        set {
            _showingGameCanvasLayer = value;
            PlatformPanelManager.Instance.GameIsTheFocus = _showingGameCanvasLayer;
        }
    }

    protected void Awake() {
        TalnetroGameConnector._onStartGame += StartGame;
        TalnetroGameConnector._onQuitGame += QuitGame;
        TalnetroGameConnector._onPause += PauseGame;
        TalnetroGameConnector._onRestart += RestartGame;
        TalnetroGameConnector._onLevelList += ShowLevelMenu;
        TalnetroGameConnector._onNextLevel += NextLevel;
        TalnetroGameConnector._onRetryLevel += RetryLevel;
    }

    protected void OnEnable() {
        GameObject con = GameObject.Find("TalnetroGameConnector");
        if (con != null) {
            _talnetroGameConnector = con.GetComponent<TalnetroGameConnector>();
            if (_talnetroGameConnector != null) {
                _talnetroGameConnector.SetDelegates();
            }
        }

        _score.EncryptedVariable = "0";

        if (ScoreManager.Instance.ScoreEventFactor != -1f) {
            _scoreEventFactor.EncryptedVariable = string.Empty + ScoreManager.Instance.ScoreEventFactor;
        }
        if (ScoreText != null) {
            ScoreText.text = "0";
        }

        _currentCharacterIndex = -1;

        if (!_TutorialComplete) {
            _TutorialComplete = PlayerPrefs.GetInt("BigTimeInGameTutorial" + PlatformPanelManager.Instance.gameInfo.IdAsString, 0) == 1 ? true : false;
        }

        if (_backgroundMusicPath.Equals(string.Empty)) {
            _backgroundMusicPath = "GameSounds/Background";
        }

        AdMediator.onSpecialGameCurrencyVideoFinished += OnVideoWatched;
    }

    protected void OnDisable() {
        if (_talnetroGameConnector != null) {
            _talnetroGameConnector.RemoveDelegates();
        }
        _score.EncryptedVariable = "0";

        if (ScoreManager.Instance.ScoreEventFactor != -1f) {
            _scoreEventFactor.EncryptedVariable = string.Empty + ScoreManager.Instance.ScoreEventFactor;
        }
        if (ScoreText != null) {
            ScoreText.text = "0";
        }

        if (_backgroundMusicPath.Equals(string.Empty)) {
            _backgroundMusicPath = "GameSounds/Background";
        }

        AdMediator.onSpecialGameCurrencyVideoFinished -= OnVideoWatched;
    }


    private void Update() {
        if (MainMenuHasPriority() && GetComponent<GameManager>() != null) {
            GetComponent<GameManager>().MainMenuUpdateEffect();
        }
        if (_talnetroGameConnector != null && _showingGameCanvasLayer) {
            if (_currentCharacterIndex != (int)PlayerProfile.currentCharacter) {
                if (GetComponent<GameManager>() != null) {
                    GetComponent<GameManager>().CharacterChanged();
                }
            }

            if (!GameHasPriority()) {
                return;
            }
            if (InTutorialMode) {
                if (GetComponent<GameManager>() != null) {
                    GetComponent<GameManager>().ForceGameFeaturesForTutorial();
                }
            }

            if (_talnetroGameConnector.Paused) {
                if (_talnetroGameConnector != null && _talnetroGameConnector.IsTutorialReady()) {
                    if (IsTutorialStepComplete()) {
                        _talnetroGameConnector.Paused = false;

                        _talnetroGameConnector.FinishedStepTutorial();
                        bool runAnotherTutorial = PlayerPrefs.GetInt("BigTimeInGameTutorial" + PlatformPanelManager.Instance.gameInfo.IdAsString, 0) == 0;
                        if (!runAnotherTutorial) {
                            InTutorialMode = false;
                            CompletedTutorial();
                            if (GetComponent<GameManager>() != null) {
                                GetComponent<GameManager>().TutorialCompletedSuccessfully();
                            }
                        }
                        else {
                            _talnetroGameConnector.Paused = true;
                            _talnetroGameConnector.ShowInGameTutorial();
                            if (GetComponent<GameManager>() != null) {
                                GetComponent<GameManager>().SetUpNextTutorialStep();
                            }
                        }
                    

                    }

                }
                else {
                    return;
                }
            }
            else if (_talnetroGameConnector != null && _talnetroGameConnector.CheckForFirstTutorial()) {
                if (_delta >= 1.0f) {
                    _delta = 0.0f;
                    _talnetroGameConnector.Paused = true;
                    _talnetroGameConnector.ShowInGameTutorial();
                }
                else {
                    _delta += Time.deltaTime;
                }
                return;
            }

            int currentTutorialStep = _talnetroGameConnector.GetCurrentTutorialStep();
            if (currentTutorialStep == 0) {
                if (!InTutorialMode) {
                    InTutorialMode = true;
                    if (GetComponent<GameManager>() != null) {
                        GetComponent<GameManager>().StartTutorial();
                    }
                }
                return;
            }
        }

        if (failed) {
            return;
        }

        if (_TutorialComplete && _allowBannerAds && !_showingGameBannerAd && _bannerAttempts < 2) {
            _showingGameBannerAd = AdMediator.Instance.ShowInGameBanner();
            _bannerAttempts++;
        }

        if (GetComponent<GameManager>() != null) {
            GetComponent<GameManager>().GameUpdate();
        }

        if (_TutorialComplete) {
            if (_inGameTutorialBar != null) {
                Destroy(_inGameTutorialBar.gameObject);
                _inGameTutorialBar = null;
            }
        }
    }

    public virtual void PauseGame(bool isPause) {
        _talnetroGameConnector.Paused = isPause;
        _isPaused = isPause;
        if (isPause) {
            if (ScoreText != null) {
                ScoreText.gameObject.SetActive(false);
            }
        }
        else {
            if (ScoreText != null) {
                ScoreText.gameObject.SetActive(true);
            }
            _currentCharacterIndex = -1;
        }

    }

    public virtual void StartGame() {
        _talnetroGameConnector.Paused = false;
        failed = false;
        _gameOver = false;
        _inTutorialMode = false;

        if (!_TutorialComplete) {
            _TutorialComplete = PlayerPrefs.GetInt("BigTimeInGameTutorial" + PlatformPanelManager.Instance.gameInfo.IdAsString, 0) == 1 ? true : false;
        }

        _score.EncryptedVariable = "0";
        if (ScoreManager.Instance.ScoreEventFactor != -1f) {
            _scoreEventFactor.EncryptedVariable = string.Empty + ScoreManager.Instance.ScoreEventFactor;
        }
        if (ScoreText != null) {
            ScoreText.text = "0";
            ScoreText.gameObject.SetActive(true);
        }

        AudioManager.StopSoundOfType(SoundType.MUSIC);
        if (!_backgroundMusicPath.Equals(string.Empty)) {
            AudioManager.PlayLoop(_backgroundMusicPath, SoundType.MUSIC, 0.5f, false, 2f);
        }

        _currentCharacterIndex = -1;

        if (_inGameTutorialBar == null) {
            _inGameTutorialBar = FindObjectOfType<InGameTutorialBar>();
        }

        _showingGameBannerAd = false;
        _bannerAttempts = 0;
        _instantGameOver = false;

        _firstSessionSinceHome = true;

        if (ExclusiveConstants.MINI_GAME_HAS_LEVELS) {
            ShowingGameCanvasLayer = false;
        }
        else {
            ShowTutorialOrChallenge();
            ShowingGameCanvasLayer = true;
        }
    }

    public virtual void RestartGame() {
        _firstSessionSinceHome = false;
        failed = false;
        _gameOver = false;
        _inTutorialMode = false;

        if (!_TutorialComplete) {
            _TutorialComplete = PlayerPrefs.GetInt("BigTimeInGameTutorial" + PlatformPanelManager.Instance.gameInfo.IdAsString, 0) == 1 ? true : false;
        }

        _score.EncryptedVariable = "0";
        if (ScoreManager.Instance.ScoreEventFactor != -1f) {
            _scoreEventFactor.EncryptedVariable = string.Empty + ScoreManager.Instance.ScoreEventFactor;
        }
        if (ScoreText != null) {
            ScoreText.text = "0";
        }
        _talnetroGameConnector.Paused = false;

        AudioManager.StopSoundOfType(SoundType.MUSIC);
        if (!_backgroundMusicPath.Equals(string.Empty)) {
            AudioManager.PlayLoop(_backgroundMusicPath, SoundType.MUSIC, 0.5f, false, 2f);
        }

        _currentCharacterIndex = -1;

        _showingGameBannerAd = false;
        _bannerAttempts = 0;

        _instantGameOver = false;
        ShowingGameCanvasLayer = true;
    }

    public virtual void QuitGame() {
        _firstSessionSinceHome = false;
        ShowingGameCanvasLayer = false;

        failed = true;
        _gameOver = true;
        AudioManager.StopSoundOfType(SoundType.MUSIC);
        AdMediator.Instance.DestroyBanner();
    }

    public virtual void ShowLevelMenu() {
        if (ExclusiveConstants.MINI_GAME_HAS_LEVELS) {
            ShowingGameCanvasLayer = false;
        }

        _firstSessionSinceHome = false;
        failed = false;
        _gameOver = false;
        _inTutorialMode = false;

        if (!_TutorialComplete) {
            _TutorialComplete = PlayerPrefs.GetInt("BigTimeInGameTutorial" + PlatformPanelManager.Instance.gameInfo.IdAsString, 0) == 1 ? true : false;
        }

        _score.EncryptedVariable = "0";
        if (ScoreText != null) {
            ScoreText.text = "0";
        }
        _talnetroGameConnector.Paused = false;

        AudioManager.StopSoundOfType(SoundType.MUSIC);
        if (!_backgroundMusicPath.Equals(string.Empty)) {
            AudioManager.PlayLoop(_backgroundMusicPath, SoundType.MUSIC, 0.5f, false, 2f);
        }

        _currentCharacterIndex = -1;

        _showingGameBannerAd = false;
        _bannerAttempts = 0;

        _instantGameOver = false;
    }
    public virtual void RetryLevel() {
        _firstSessionSinceHome = false;
        failed = false;
        _gameOver = false;
        _inTutorialMode = false;

        if (!_TutorialComplete) {
            _TutorialComplete = PlayerPrefs.GetInt("BigTimeInGameTutorial" + PlatformPanelManager.Instance.gameInfo.IdAsString, 0) == 1 ? true : false;
        }

        _score.EncryptedVariable = "0";
        if (ScoreText != null) {
            ScoreText.text = "0";
        }
        _talnetroGameConnector.Paused = false;

        AudioManager.StopSoundOfType(SoundType.MUSIC);
        if (!_backgroundMusicPath.Equals(string.Empty)) {
            AudioManager.PlayLoop(_backgroundMusicPath, SoundType.MUSIC, 0.5f, false, 2f);
        }

        _currentCharacterIndex = -1;

        _showingGameBannerAd = false;
        _bannerAttempts = 0;

        _instantGameOver = false;
    }

    public virtual void NextLevel() {
        _firstSessionSinceHome = false;
        failed = false;
        _gameOver = false;
        _inTutorialMode = false;

        if (!_TutorialComplete) {
            _TutorialComplete = PlayerPrefs.GetInt("BigTimeInGameTutorial" + PlatformPanelManager.Instance.gameInfo.IdAsString, 0) == 1 ? true : false;
        }

        _score.EncryptedVariable = "0";
        if (ScoreText != null) {
            ScoreText.text = "0";
        }
        _talnetroGameConnector.Paused = false;

        AudioManager.StopSoundOfType(SoundType.MUSIC);
        if (!_backgroundMusicPath.Equals(string.Empty)) {
            AudioManager.PlayLoop(_backgroundMusicPath, SoundType.MUSIC, 0.5f, false, 2f);
        }

        _currentCharacterIndex = -1;

        _showingGameBannerAd = false;
        _bannerAttempts = 0;

        _instantGameOver = false;
    }

    public virtual void ForceGameSelectionScene() {
        ForegroundManager.Instance.PlayTouchEffectForwardSound();
        ScoreManager.Instance.ResetQueueCredit();
        ForegroundManager.Instance.ingameUI.ToggleBoosterParticle(false);
        ForegroundManager.Instance.ingameUI.RemoveBooseterParticle();
        if (ExclusiveConstants.SINGLE_GAME_PLATFORM) {
            PlatformPanelManager.Instance.QuitGame();
            PlatformPanelManager.Instance.SwitchScene(SCENE.MAIN, PANEL.GAME_SELECTION);
        }
        else {
            SceneManager.Instance.SwitchScene(SCENE.MAIN, PANEL.GAME_SELECTION);
        }
    }

    public virtual void GameOver() {
        if (ExclusiveConstants.MINI_GAME_HAS_LEVELS) {
            ShowingGameCanvasLayer = false;
        }

        _firstSessionSinceHome = false;

        AdMediator.Instance.DestroyBanner();

        _gameOver = true;
        PlatformPanelManager.Instance.GameIsAlreadyOver = true;
    }

    protected IEnumerator End(int highestNumber = 0) {
        yield return new WaitForSeconds(_instantGameOver ? 0f : GameOverDelay);
        failed = true;

        if (ScoreText != null) {
            ScoreText.gameObject.SetActive(false);
        }

        if (GetComponent<GameManager>() != null) {
            GetComponent<GameManager>().GameOverCleanUp();
        }
        if (_talnetroGameConnector != null) {
            _talnetroGameConnector.TransitionToGameOver(_score, highestNumber);
        }
    }

    public virtual bool GameHasPriority() {
        if (_talnetroGameConnector != null) {
            return _talnetroGameConnector.GameHasPriority();
        }
        else {
            return true;
        }
    }

    public virtual bool MainMenuHasPriority() {
        if (_talnetroGameConnector != null) {
            return _talnetroGameConnector.MainMenuHasPriority();
        }
        else {
            return true;
        }
    }

    public virtual bool InteractionAllowed() {
        if (_gameOver) {
            return false;
        }

        if (_talnetroGameConnector != null) {
            int currentTutorialStep = _talnetroGameConnector.GetCurrentTutorialStep();
            if (currentTutorialStep >= 0) {
                if (_inTutorialMode) {
                    return true;
                }
            }
            return _talnetroGameConnector.InteractionAllowed();
        }
        else {
            return true;
        }


    }

    protected void IncreaseScore(int value = 1) {
        if (_talnetroGameConnector != null) {
            if (_talnetroGameConnector.CheckForTutorial()) {
                _talnetroGameConnector.Paused = true;
                _talnetroGameConnector.ShowInGameTutorial();
            }
            _score.EncryptedVariable = (_score.GetDecryptedInt + value).ToString();
            if (ScoreText != null) {
                ScoreText.text = _score.GetDecryptedInt.ToString();
            }
        }
    }

    protected void AwardScoreTicketEvent() {
        if (_talnetroGameConnector != null) {
            _talnetroGameConnector.AddEventToScore(_pureScoreTicketEvent);
        }
    }

    protected void AwardTicketEvent(string eventName, bool showTickets = false) {
        if (_talnetroGameConnector != null) {
            _talnetroGameConnector.AddEventToScore(eventName, showTickets);
        }
    }

    protected void AwardTicketEvent(string eventName, Vector3 tilePosition = new Vector3(), bool showTickets = false) {
        if (_talnetroGameConnector != null) {
            _talnetroGameConnector.AddEventToScoreWithPosition(eventName, tilePosition, showTickets);
        }
    }

    public void CompletedTutorial() {
        _TutorialComplete = PlayerPrefs.GetInt("BigTimeInGameTutorial" + PlatformPanelManager.Instance.gameInfo.IdAsString, 0) == 1 ? true : false;
    }

    public bool IsTutorialStepComplete() {
        if (GetComponent<GameManager>() != null) {
            return GetComponent<GameManager>().TutorialStepComplete();
        }
        return true;
    }


    public void ShowTutorialOrChallenge() {
        if (!_firstSessionSinceHome) {
            ForegroundManager.Instance.ingameUI.gameObject.SetActive(true);
            return;
        }
        if (!PlatformPanelManager.Instance.CheckTutorial()) {
            PlatformPanelManager.Instance.ShowInGameChallenge();
        }
        else {
            PlatformPanelManager.Instance.ShowInGameTutBar();
        }
    }

    public void LaunchGameTutorialBar() {
        if (PlatformPanelManager.Instance.CheckTutorial()) {
            PlatformPanelManager.Instance.ShowInGameTutBar();
        }
    }

    public void LaunchGameChallenge() {
        PlatformPanelManager.Instance.ShowInGameChallenge();
    }

    public void ShowVideoForGameCurrency() {
#if ! UNITY_WEBGL
        Analytics.CustomEvent("WatchVideoForSpecialCurrency", new Dictionary<string, object>
        {
          { "Game Name", PlatformPanelManager.Instance.gameInfo.GameName }
        });
#endif
        AdMediator.Instance.ShowSpecialGameCurrencyVideo();
    }

    private void OnVideoWatched() {
        if (GetComponent<GameManager>() != null) {
            AwardSpecialCurrencyToUser();
            ForegroundManager.Instance.OpenPopup2Btn(POPUP.SIMPLE_DIALOG, string.Empty + _specialCurrencyAmount.GetDecryptedInt + " hints have been added to your account!", "More Hints!", "Ok", "Want More?", (string type) => {

            }, (string type) => {
                if (CanEarnSpecialCurrency()) {
                    ShowVideoForGameCurrency();
                }
                else {
                    string timeTillUnlock = TimeTillUnlockString();
                    ForegroundManager.Instance.OpenPopup1Btn(POPUP.SIMPLE_DIALOG, "Hints will be available in " + timeTillUnlock, "No More Hints", "Ok", null);
                }
            }, TextAnchor.UpperCenter);
        }
    }

    protected EncryptedGameVariable _specialCurrencyAmount = new EncryptedGameVariable(ENCRYPTTYPE.INT);
    protected EncryptedGameVariable _specialCurrencyLimit = new EncryptedGameVariable(ENCRYPTTYPE.INT);
    protected EncryptedGameVariable _specialCurrencyTimeLock = new EncryptedGameVariable(ENCRYPTTYPE.FLOAT);
    protected EncryptedGameVariable _currentSpecialCurrencyBought = new EncryptedGameVariable(ENCRYPTTYPE.INT);
    protected string _specialCurrencyBoughtKey = "mg-hbk";
    protected EncryptedGameVariable _specialCurrencyUnLockDate = new EncryptedGameVariable(ENCRYPTTYPE.STRING);
    protected string _specialCurrencyUnLockDateKey = "mg-udk";

    public int SpecialCurrencyRewardAmount {
        get {
            return _specialCurrencyAmount.GetDecryptedInt;
        }
    }

    private void AwardSpecialCurrencyToUser() {
        _currentSpecialCurrencyBought.EncryptedVariable = string.Empty + (_currentSpecialCurrencyBought.GetDecryptedInt + _specialCurrencyAmount.GetDecryptedInt);
        PlayerPrefs.SetString(_specialCurrencyBoughtKey, string.Empty + _currentSpecialCurrencyBought.GetDecryptedInt);
        GetComponent<GameManager>().AwardSpecialCurrency();

        if (_currentSpecialCurrencyBought.GetDecryptedInt >= _specialCurrencyLimit.GetDecryptedInt) {
            System.DateTime unlockDate = System.DateTime.UtcNow.AddSeconds(_specialCurrencyTimeLock.GetDecryptedDouble);
            _specialCurrencyUnLockDate.EncryptedVariable = string.Empty + unlockDate.ToString();
            PlayerPrefs.SetString(_specialCurrencyUnLockDateKey, string.Empty + _specialCurrencyUnLockDate.GetDecrypted);
        }
    }

    public bool CanEarnSpecialCurrency() {
        if (_specialCurrencyUnLockDate.GetDecrypted == string.Empty) {
            return true;
        }

        System.DateTime currentSpecialCurrencyUnLockDate = System.DateTime.Parse(_specialCurrencyUnLockDate.GetDecrypted);



        if (currentSpecialCurrencyUnLockDate.ToString() != string.Empty) {
            System.TimeSpan diff = currentSpecialCurrencyUnLockDate - System.DateTime.UtcNow;
            if (diff.TotalSeconds > 0) {
                return false;
            }
        }

        if (_specialCurrencyUnLockDate.GetDecrypted != string.Empty) {
            _specialCurrencyUnLockDate.EncryptedVariable = string.Empty;
            PlayerPrefs.SetString(_specialCurrencyUnLockDateKey, string.Empty + _specialCurrencyUnLockDate.GetDecrypted);
        }

        return true;
    }

    public string TimeTillUnlockString() {
        System.DateTime currentSpecialCurrencyUnLockDate = System.DateTime.Parse(_specialCurrencyUnLockDate.GetDecrypted);
        System.TimeSpan diff = currentSpecialCurrencyUnLockDate - System.DateTime.UtcNow;
        string unlockString = string.Empty;
        if (diff.Hours > 9) {
            unlockString += diff.Hours + "h ";
        }
        else if (diff.Hours > 0) {
            unlockString += "0" + diff.Hours + "h ";
        }
        else {
            unlockString += "00h ";
        }

        if (diff.Minutes > 9) {
            unlockString += diff.Minutes + "m ";
        }
        else if (diff.Minutes > 0) {
            unlockString += "0" + diff.Minutes + "m ";
        }
        else {
            unlockString += "00m ";
        }

        if (diff.Seconds > 9) {
            unlockString += diff.Seconds + "s";
        }
        else if (diff.Seconds > 0) {
            unlockString += "0" + diff.Seconds + "s";
        }
        else {
            unlockString += "00s";
        }

        return unlockString;
    }
}
