/*
 * Acts as the single gateway between the game client and its REST backend, and also drives login,
 * logout and reconnection. Public methods store their arguments in private fields and call
 * ConnectToServer, which fills any empty credentials from PlayerPrefs, picks a URL and request
 * object for the REST type, and queues the request's wait on TimeManager. Each finished request
 * comes back through OnCallSucceed or OnCallFailed, which parse the reply, write PlayerPrefs,
 * Constants and manager singletons, and raise the matching static event. Some fields, such as
 * _refCode and _gameNameAddCredit, are read again when the reply arrives, so requests that overlap
 * share and overwrite them.
 */
using LanlaTix;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.NetworkInformation;
using UnityEngine;
using TALNETRO;

public class NetworkCommunication
{
    /// <summary>
    /// Appended right after the action segment of most endpoint paths, so "/user/get" + SUFFIX +
    /// "/" + id gives "/user/get_/id". The lstearned, bdeposit, bwithdraw, tran, chkver, prodinfo,
    /// getsm and getads paths are built without it, so changing this value leaves those URLs as
    /// they are.
    /// </summary>
    private const string SUFFIX = "_";
    /// <summary>
    /// Passed, together with the user id, to the request constructors for leaderboard scores,
    /// credits, bank deposit and withdraw, cash claim and ticket transfer. What each request class
    /// does with it is decided in that class, not here.
    /// </summary>
    public const string MD5_SALT = "SALT_PLACEHOLDER";

    /// <summary>
    /// Prefix for the winner image paths in SetWinnerLists; a path from the server is joined
    /// straight after it with no separator added.
    /// </summary>
    public const string WINNERS_DOMAIN = "https://www.games.example";
    public const string LIVE_SERVER = "https://rest.games.example";
    public const string TEST_LOCAL_HOST = "http://localhost:8080";
    /// <summary>
    /// Read once, when the type is first initialised: the TALNETRO_SERVER environment variable if
    /// it is set, otherwise LIVE_SERVER. restDomain appends "/wgr/rest" to it for every endpoint,
    /// so a change to the environment variable after startup has no effect.
    /// </summary>
    public static readonly string _currenServer = Environment.GetEnvironmentVariable("TALNETRO_SERVER") ?? LIVE_SERVER;

    /// <summary>
    /// Raised with REST.NONE by the plain connection check and by a reconnect when the stored
    /// credentials are complete. The bool is the ping result, which has already been copied into
    /// isOnline.
    /// </summary>
    public static event Action<bool, REST> OnConnection;

    /// <summary>
    /// Raised only when the REGISTER_APP request succeeds.
    /// </summary>
    public static event Action OnLoginAppFinished;

    /// <summary>
    /// Raised after a successful server login unless the login came from the reconnect path. The
    /// three login methods also raise it straight away, with no request, when called with isCache
    /// set.
    /// </summary>
    public static event Action OnLoginGameFinished;

    /// <summary>
    /// Receives the list built by SetWinnerLists, not the raw JSON; each entry already has its
    /// image, flag and parsed draw time filled in.
    /// </summary>
    public static event Action<List<Winner>> OnWinnersReceived;

    public static event Action OnWinnersFailed;

    public static event Action<List<Mediation>> OnAdMediationInfoReturned;

    /// <summary>
    /// Raised from the "user" section handler after the three parts have passed through the shared
    /// data manager's sync; the UserInfo passed on is the one that sync returned.
    /// </summary>
    public static event Action<UserInfo, UserRefInfo, UserDailyInfo> OnUserInfoSucceed;

    public static event Action OnUserInfoFailed;

    public static event Action<bool> OnSwitchFb;

    public static event Action<string> OnEarnedListSucceed;

    public static event Action OnEarnedListFailed;

    public static event Action<string> OnPendingListSucceed;

    public static event Action OnPendingListFailed;

    public static event Action OnLeaderFailed;

    public static event Action<string> OnLeaderSucceed;

    public static event Action OnGetHighScoreFailed;

    public static event Action<string> OnGetHighScoreSucceed;

    public static event Action OnAddedCreditFailed;

    /// <summary>
    /// Despite the string argument, this carries the game name kept in _gameNameAddCredit, or
    /// "combo" for a multi-event credit, rather than the server's reply.
    /// </summary>
    public static event Action<string> OnAddedCreditSucceed;

    public static event Action OnAddedAppBonusCreditFailed;

    public static event Action<string> OnAddedAppBonusCreditSucceed;

    public static event Action OnCheckBonusCreditFailed;

    public static event Action<string> OnCheckBonusCreditSucceed;

    /// <summary>
    /// Receives the daily deal JSON on success and an empty string on failure, so listeners have to
    /// treat empty as failed.
    /// </summary>
    public static event Action<string> OnDaily;

    public static event Action OnCountDownSucceed;

    public static event Action OnCountDownFailed;

    public static event Action<string> OnGetBundleVersion;

    public static event Action OnCharityDone;

    public static event Action<string> OnCheckVersion;

    public static event Action OnGetProductInfo;

    public static event Action<string> OnGetTalnetroAds;

    public static event Action<bool> OnBankDeposit;

    public static event Action<bool> OnBankWithdraw;

    public static event Action<bool> OnUpdatePot;

    public static event Action<bool> OnCashClaim;

    public static event Action<bool> OnEnterRefCode;

    public static event Action<bool> OnTransferTicket;

    /// <summary>
    /// Lazily created singleton. The empty static constructor in Nested keeps that class from being
    /// marked beforefieldinit, so the instance is built on the first read of Instance and the CLR
    /// type-initialisation lock makes that creation thread-safe.
    /// </summary>
    public static NetworkCommunication Instance { get { return Nested.instance; } }

    private class Nested
    {
        static Nested()
        {
        }

        internal static readonly NetworkCommunication instance = new NetworkCommunication();
    }

    #region Variables Declaration
    /// <summary>
    /// Request arguments are kept in fields rather than passed along, because ConnectToServer takes
    /// only the REST type. Each public method sets the fields its request reads and then calls
    /// ConnectToServer at once.
    /// </summary>
    private BoosterType _boosterType;
    private string _email;
    private string _password;
    /// <summary>
    /// These four credentials are refilled from PlayerPrefs whenever registered is read, and by
    /// ConnectToServer whenever one of them is empty.
    /// </summary>
    private string _accessToken;
    private string _userId;
    private string _guestId;
    private string _appId;
    private string _appToken;
    private string _eventId;
    private string _gameId;
    private string _birthday;
    private string _issue;
    private string _winnerId;
    private string _name;
    private string _lastName;
    private string _resetEmail;
    private string _refCode;
    private string _nameAndLastNames;
    private string _charityName;
    private string _charityID;
    /// <summary>
    /// Holds '&amp;'-joined credit events for a batch credit. AddCredit with a single event sets it
    /// to empty, which tells the AddCredit request to use the single-event fields instead.
    /// </summary>
    private string _addCreditEvents;
    /// <summary>
    /// Slot count as a string, empty when not used. OnCallSucceed and OnCallFailed clear it after
    /// every reply, so it applies to one request only.
    /// </summary>
    private string _slots;
    private string _gameNameAddCredit;
    private string _winnerUserId;
    private string _refFbId;
    /// <summary>
    /// Set to EVENT_TYPE.START only by GetUserStart and sent only with GET_USER_START; -1 means it
    /// has not been set.
    /// </summary>
    private int _eventType;

    private int _winnerNum;
    /// <summary>
    /// -1 means no page. GetWinners passes it straight through, and LikeWinner sends its page only
    /// when it is above zero.
    /// </summary>
    private int _talnetroPage;
    private int _talnetroLikePage;
    /// <summary>
    /// -1 marks unset. AddUserScoreLB keeps the previous _score when it is called with -1, so a
    /// call with no arguments sends the last score again.
    /// </summary>
    private long _num;
    private long _score;
    private string _bankAmount;
    private string _transferAmount;

    /// <summary>
    /// When true, OnCallSucceed drops every reply and CheckUserInfo stops between sections. A
    /// successful login and any data reset set it back to false.
    /// </summary>
    private bool _isSessionExpired;
    private bool _isOnline;
    /// <summary>
    /// Set when a reconnect finds the user unregistered and has to log in again. LoginGameSucceed
    /// reads and clears it to fetch user data in place of raising OnLoginGameFinished.
    /// </summary>
    private bool _isReconnectionUnRegister;

    /// <summary>
    /// Each of these holds one pending callback. A second check started before the first ping
    /// answers replaces the stored callback, so only the newest caller is notified.
    /// </summary>
    private Action<bool> _customCallbackWithReturn;
    private Action _customCallback;
    #endregion

    /// <summary>
    /// Private so that Instance is the only way to get an object. Strings start empty and counters
    /// at -1. _slots, _gameNameAddCredit, _refFbId, _bankAmount and _transferAmount stay null until
    /// a method sets them, and the checks that read them use IsNullOrEmpty.
    /// </summary>
    private NetworkCommunication()
    {
        _boosterType = BoosterType.NONE;
        _email = string.Empty;
        _password = string.Empty;
        _accessToken = string.Empty;
        _userId = string.Empty;
        _guestId = string.Empty;
        _appId = string.Empty;
        _appToken = string.Empty;
        _eventId = string.Empty;
        _gameId = string.Empty;
        _birthday = string.Empty;
        _issue = string.Empty;
        _winnerId = string.Empty;
        _name = string.Empty;
        _lastName = string.Empty;
        _resetEmail = string.Empty;
        _refCode = string.Empty;
        _nameAndLastNames = string.Empty;
        _charityName = string.Empty;
        _charityID = string.Empty;
        _addCreditEvents = string.Empty;
        _eventType = -1;
        _winnerNum = -1;
        _talnetroPage = -1;
        _talnetroLikePage = -1;
        _winnerUserId = string.Empty;
        _num = -1L;
        _score = -1L;
        _isSessionExpired = false;
        _isOnline = false;
        _isReconnectionUnRegister = false;
    }

    ~NetworkCommunication()
    {
    }

    #region Properties
    public bool isSessionExpired { get { return _isSessionExpired; } set { _isSessionExpired = value; } }
    /// <summary>
    /// Reading this has a side effect: it reloads all four credentials from PlayerPrefs into the
    /// fields, overwriting anything set by SetUserVariables or a login. It returns true only if the
    /// app id, app token, access token and user id are all non-empty.
    /// </summary>
    public bool registered
    {
        get
        {
            _appId = PlayerPrefs.GetString("BigTimeAppID", string.Empty);
            _appToken = PlayerPrefs.GetString("BigTimeAppToken", string.Empty);
            _userId = PlayerPrefs.GetString("BigTimeUserID", string.Empty);
            _accessToken = PlayerPrefs.GetString("BigTimeUserAccessToken", string.Empty);

            return _appId != string.Empty && _appToken != string.Empty && _accessToken != string.Empty && _userId != string.Empty;
        }
    }

    /// <summary>
    /// Reads PlayerPrefs directly instead of _userId, so it shows only what was last persisted.
    /// </summary>
    public string userId { get { return PlayerPrefs.GetString("BigTimeUserID", string.Empty); } }
    public string restDomain { get { return _currenServer + "/wgr/rest"; } }
    public string setGuestId { set { _guestId = value; } }
    public bool isOnline { get { return _isOnline; } set { _isOnline = value; } }
    #endregion
    #region Public Method
    /// <summary>
    /// The values last only until the next read of registered, which replaces them with whatever
    /// PlayerPrefs holds.
    /// </summary>
    public void SetUserVariables(string userID, string accessToken)
    {
        _userId = userID;
        _accessToken = accessToken;
    }

    /// <summary>
    /// Classifies an event id by substring. The first test that matches wins, so order matters:
    /// "user_bonus_sp01" matches "user_bonus_sp" and gives 1 before the broader "user_bonus" test
    /// could give 7. Likewise, an id containing both "-Challenge" and "rewards" gives 1. An id that
    /// matches nothing gives 0.
    /// </summary>
    public int GetSpecialEvent(string eventId)
    {
        int specialCase = 0;

        if (eventId.IndexOf("-Challenge") > -1)
        {
            specialCase = 1;
        }
        else if (eventId.IndexOf("AdMediation") > -1)
        {
            specialCase = 2;
        }
        else if (eventId.IndexOf("user_referral") > -1)
        {
            specialCase = 3;
        }
        else if (eventId.IndexOf("user_daily_deal") > -1)
        {
            specialCase = 4;
        }
        else if (eventId.IndexOf("user_bonus_sp") > -1)
        {
            specialCase = 1;
        }
        else if (eventId.IndexOf("user_bonus") > -1)
        {
            specialCase = 7;
        }
        else if (eventId.IndexOf("-CharacterBonus") > -1)
        {
            specialCase = 7;
        }
        else if (eventId.IndexOf("slot_winning_losing") > -1)
        {
            specialCase = 10;
        }
        else if (eventId.IndexOf("rewards") > -1)
        {
            specialCase = 12;
        }

        return specialCase;
    }

    /// <summary>
    /// Used as the final segment of the REGISTER_APP URL, which ties app registration to this
    /// device's identifier.
    /// </summary>
    public string GetUniqueIdentifier()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }

    /// <summary>
    /// Returns the first interface whose physical address prints as non-empty text. If no interface
    /// has one, it returns the literal "NO_MAC_ID".
    /// </summary>
    private string GetMacAddress()
    {
        string mac = string.Empty;

        NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();

        foreach (NetworkInterface networkInterface in networkInterfaces)
        {
            PhysicalAddress address = networkInterface.GetPhysicalAddress();

            if (address.ToString() != string.Empty)
            {
                mac = address.ToString();
                return mac;
            }
        }

        return "NO_MAC_ID";
    }

    /// <summary>
    /// Logs out but keeps the app id and token, so the app registration survives and only the user
    /// session is cleared.
    /// </summary>
    public void ForceLogout(PANEL toPanel = PANEL.LOGIN_CHOICE)
    {
        Logout(false, toPanel);
    }

    /// <summary>
    /// Hides the loader in every case, but shows the no-internet popup only when the main scene is
    /// loaded. Dismissing the popup logs out to the login choice panel.
    /// </summary>
    public void FailedTimeoutLogin()
    {
        ForegroundManager.Instance.HideLoader();
        // && binds tighter than ||, so this reads as a test of the scene manager that matches the
        // platform flag for SCENE.MAIN. The same two-way test appears in several methods below.
        if (ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == SCENE.MAIN || !ExclusiveConstants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene == SCENE.MAIN)
        {
            ForegroundManager.Instance.OpenPopupSpecial(POPUP.NO_INTERNET, Constants.GetSpecialInfo("no_internet"), null, null, (str) =>
            {
                Logout(false, PANEL.LOGIN_CHOICE);
            });
        }
    }

    /// <summary>
    /// Unlike FailedTimeoutLogin, this leaves the loader as it is. What happens after the popup
    /// depends on whether the stored account is a guest.
    /// </summary>
    public void FailedTimeoutLoginUser()
    {
        if (ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == SCENE.MAIN || !ExclusiveConstants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene == SCENE.MAIN)
        {
            ForegroundManager.Instance.OpenPopupSpecial(POPUP.NO_INTERNET, Constants.GetSpecialInfo("no_internet"), null, null, (str) =>
            {
                // Guest accounts are sent to register choice with loginType forced to GUEST. Other
                // accounts are logged out only while the panel is NONE or LOGIN_CHOICE; on any
                // other panel, dismissing the popup does nothing.
                if (PlayerPrefs.GetInt("BigTimeGuestUser", 0) == 1)
                {
                    if (LoginManager.Instance.loginType != LOGIN_TYPE.GUEST)
                    {
                        LoginManager.Instance.loginType = LOGIN_TYPE.GUEST;
                    }
                    // The scene is checked again because this lambda runs when the popup is
                    // dismissed, and the scene may have changed since the popup opened.
                    if (ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == SCENE.MAIN || !ExclusiveConstants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene == SCENE.MAIN)
                    {
                        PanelManager.Instance.OpenPanel(PANEL.REGISTER_CHOICE);
                    }
                    else if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
                    {
                        PlatformPanelManager.Instance.SwitchScene(SCENE.MAIN, PANEL.REGISTER_CHOICE);
                    }
                    else
                    {
                        SceneManager.Instance.SwitchScene(SCENE.MAIN, PANEL.REGISTER_CHOICE);
                    }
                }
                else if (PanelManager.Instance.type == PANEL.NONE || PanelManager.Instance.type == PANEL.LOGIN_CHOICE)
                {
                    Logout(false, PANEL.LOGIN_CHOICE);
                }
            });
        }
    }

    /// <summary>
    /// An expired session restarts at once. Any other cause first shows the request-error dialog
    /// and restarts only when it is dismissed.
    /// </summary>
    public void DestroyAllObjectsAndReStart(bool isexpired = false)
    {
        if (isexpired)
        {
            RetryAtIntro();
        }
        else
        {
            PlatformDebugConsole.Print("Destroy");

            ForegroundManager.Instance.OpenPopupSpecial(POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo("err_request"), null, null, (str) =>
            {
                RetryAtIntro();
            });
        }
    }

    /// <summary>
    /// Wipes every stored credential, including the app id and token, clears the scene manager's
    /// events, and then pings the server. The result reaches OnConnection listeners through
    /// ConnectionCallback, and they decide how to restart.
    /// </summary>
    private void RetryAtIntro()
    {
        ResetAllData(true);
        _isSessionExpired = false;
        _isOnline = false;
        _isReconnectionUnRegister = false;
        if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
        {
            PlatformPanelManager.Instance.CleanupEvents();
        }
        else
        {
            SceneManager.Instance.CleanupEvents();
        }
        PlatformDebugConsole.Print("RetryAtIntro");
        CheckConnection();
    }

    /// <summary>
    /// The shared data manager logs out before ResetAllData runs. The target panel is then opened
    /// in place if the main scene is loaded; otherwise the scene is switched with that panel.
    /// </summary>
    private void Logout(bool resetAppToken = false, PANEL panel = PANEL.LOGIN_CHOICE)
    {
        PlatformSharedDataManager.Instance.LogOutCurrentUser();
        ResetAllData(resetAppToken);

        if (ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == SCENE.MAIN || !ExclusiveConstants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene == SCENE.MAIN)
        {
            PanelManager.Instance.OpenPanel(panel);
        }
        else if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
        {
            PlatformPanelManager.Instance.SwitchScene(SCENE.MAIN, panel);
        }
        else
        {
            SceneManager.Instance.SwitchScene(SCENE.MAIN, panel);
        }
    }

    /// <summary>
    /// Clears the session. The app id and token are cleared only when resetAppToken is true. User
    /// id, guest id and access token are set to empty rather than deleted, so registered reads
    /// false afterwards.
    /// </summary>
    public void ResetAllData(bool resetAppToken = false)
    {
        if (resetAppToken)
        {
            PlayerPrefs.SetString("BigTimeAppID", string.Empty);
            PlayerPrefs.SetString("BigTimeAppToken", string.Empty);
        }
        PlayerPrefs.SetString("BigTimeGuestID", string.Empty);
        PlayerPrefs.SetString("BigTimeUserID", string.Empty);
        PlayerPrefs.SetString("BigTimeUserAccessToken", string.Empty);
        PlayerPrefs.DeleteKey("BigTimeFacebookUser");
        PlayerPrefs.DeleteKey("BigTimeEmail");
        PlayerPrefs.DeleteKey("BigTimePassword");
        FacebookManager.Instance.CallFBLogout();
        // Clears the in-memory copies to match the emptied PlayerPrefs. Because the fields are
        // empty, ConnectToServer's fallback reloads only the empty strings.
        SetUserVariables(string.Empty, string.Empty);
        _guestId = string.Empty;

        ForegroundManager.Instance.stripPanel.ResetValue();
        PlayerProfile.ResetParams();

        // The preferred character goes back to Frendal both in PlayerPrefs and in the live
        // profile, so the two agree.
        PlayerPrefs.SetString("BigTimePlayerPreferredCharacter", CHARACTER.Frendal.ToString());
        PlayerProfile.currentCharacter = CHARACTER.Frendal;
        Constants.IS_SEND_CACHE_DATA = false;
        Constants.IS_FIRST_PLAY = true;
        Constants.LAST_WORLD = false;
        _isOnline = false;
        _isSessionExpired = false;
        _isReconnectionUnRegister = false;

        // Drops the "bigtime-offline" cache, the same key that UpdateRefTicket, SetBooster and
        // GetBoosterOffline save to.
        OfflineCache.Instance.ClearData("bigtime-offline");
        if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
        {
            PlatformPanelManager.Instance.ClearChallenge();
        }
        else
        {
            SceneManager.Instance.ClearChallenge();
        }
    }

    /// <summary>
    /// Shows a blocking loader and pings the server. ReConnectionCallback either logs in again or
    /// raises OnConnection. The loader is hidden here only on the re-login path, in
    /// LoginGameSucceed.
    /// </summary>
    public void Reconnect()
    {
        ForegroundManager.Instance.ShowLoader(true);
        TimeManager.Instance.StartPing(ReConnectionCallback);
    }

    /// <summary>
    /// The ping's answer is passed to the callback without changing isOnline. The default timeout
    /// is 1.
    /// </summary>
    public void CheckConnectionWithCallbackAndReturn(Action<bool> callback = null, float timeout = 1f)
    {
        _customCallbackWithReturn = callback;
        TimeManager.Instance.StartPing(ConnectionCallbackReturnConnection, timeout);
    }

    /// <summary>
    /// Updates isOnline from the ping before the parameterless callback runs, so the callback can
    /// read isOnline.
    /// </summary>
    public void CheckConnectionWithCallback(Action callback = null, float timeout = 1f)
    {
        _customCallback = callback;
        TimeManager.Instance.StartPing(ConnectionCallbackCustom, timeout);
    }

    /// <summary>
    /// Uses TimeManager's default ping timeout, unlike the two custom variants above, which default
    /// to 1.
    /// </summary>
    public void CheckConnection()
    {
        TimeManager.Instance.StartPing(ConnectionCallback);
    }

    /// <summary>
    /// The ping result is stored first. The registered check then reloads the credentials, and if
    /// any is missing the app and user are logged in again using the stored account kind: guest
    /// first, then Facebook, otherwise email. OnConnection is raised only when the credentials are
    /// complete.
    /// </summary>
    public void ReConnectionCallback(bool isConnect)
    {
        _isOnline = isConnect;
        if (!registered)
        {
            // Must be set before LoginApp, because the login success handler reads it to choose
            // the reconnect follow-up.
            _isReconnectionUnRegister = true;
            LoginManager.Instance.LoginApp(() =>
            {
                if (PlayerPrefs.GetInt("BigTimeGuestUser", 0) == 1)
                {
                    LoginManager.Instance.LoginUser(LOGIN_TYPE.GUEST, null, true);
                }
                else if (PlayerPrefs.GetInt("BigTimeFacebookUser", 0) == 1)
                {
                    LoginManager.Instance.LoginUser(LOGIN_TYPE.FACEBOOK, null, true);
                }
                else
                {
                    LoginManager.Instance.LoginUser(LOGIN_TYPE.EMAIL, new EmailInfo(), true);
                }
            }, true);
        }
        else if (OnConnection != null)
        {
            OnConnection.Invoke(_isOnline, REST.NONE);
        }
    }

    private void ConnectionCallback(bool isConnect)
    {
        _isOnline = isConnect;
        if (OnConnection != null)
        {
            OnConnection.Invoke(_isOnline, REST.NONE);
        }
    }

    private void ConnectionCallbackCustom(bool isConnect)
    {
        _isOnline = isConnect;
        if (_customCallback != null)
        {
            _customCallback.Invoke();
        }
    }

    /// <summary>
    /// The only ping handler that leaves isOnline unchanged.
    /// </summary>
    private void ConnectionCallbackReturnConnection(bool isConnect)
    {
        if (_customCallbackWithReturn != null)
        {
            _customCallbackWithReturn.Invoke(isConnect);
        }
    }

    /// <summary>
    /// Registers the app.
    /// </summary>
    public void RegisterApp()
    {
        // The URL carries the device identifier. On success listeners get OnLoginAppFinished; on
        // failure with no stored user id the caches are cleared and the login choice panel opens.
        ConnectToServer(REST.REGISTER_APP);
    }

    /// <summary>
    /// Gets the asset bundle latest version.
    /// </summary>
    public void GetAssetBundle()
    {
        ConnectToServer(REST.GET_BUNDLE);
    }

    public void AssetBundleLoaded()
    {
        ConnectToServer(REST.BUNDLE_LOADED);
    }

    /// <summary>
    /// Gets the charity data
    /// </summary>
    public void GetCharity()
    {
        ConnectToServer(REST.GET_CHARITY);
    }

    /// <summary>
    /// Check App Version
    /// </summary>
    public void CheckAppVersion()
    {
        ConnectToServer(REST.CHECK_APP_VERSION);
    }

    public void GetProductInfo()
    {
        ConnectToServer(REST.GET_PROD_INFO);
    }

    public void GetTalnetroAdsInfo()
    {
        ConnectToServer(REST.GET_TALNETRO_ADS);
    }

    /// <summary>
    /// Update Charity of current user
    /// </summary>
    /// <param name="name">Charity Name</param>
    /// <param name="id">Charity ID</param>
    public void UpdateCharity(string name, string id)
    {
        _charityName = name;
        _charityID = id;

        // The name and id are kept in fields and sent with the access token to the updchar
        // endpoint for the stored user.
        ConnectToServer(REST.UPDATE_CHARITY);
    }

    /// <summary>
    /// Authenticated to the server using user facebook app id.
    /// </summary>
    public void LoginWithFacebook(bool isCache = false)
    {
        // With isCache set, no request is sent and OnLoginGameFinished fires at once. The caller
        // relies on the credentials already stored.
        if (isCache)
        {
            if (OnLoginGameFinished != null)
            {
                OnLoginGameFinished.Invoke();
            }
        }
        else
        {
            ConnectToServer(REST.LOGIN_FB);
        }
    }

    public void SwitchUserToFacebook()
    {
        ConnectToServer(REST.SWITCH_TO_FB);
    }

    public void LogoutUser()
    {
        ConnectToServer(REST.LOGOUT);
    }

    public void TutorialSaw()
    {
        ConnectToServer(REST.TUTORIAL_SAW);
    }

    /// <summary>
    /// The birthday is sent with the AGREEMENT request; a successful reply changes no local state.
    /// </summary>
    public void AgreeToTermsAndSubmitAge(string birthday)
    {
        _birthday = birthday;
        ConnectToServer(REST.AGREEMENT);
    }

    /// <summary>
    /// Registers the with email.
    /// </summary>
    /// <param name="email">Username email address</param>
    /// <param name="password">The password's MD5 (lower-case hex)</param>
    public void RegisterWithEmail(string name, string lastName, string email, string password)
    {
        _name = name;
        _lastName = lastName;
        _email = email;
        // Kept so that LoginGameSucceed can save them to PlayerPrefs after the server accepts the
        // registration.
        _password = password;

        ConnectToServer(REST.REGISTER_EMAIL);
    }

    /// <summary>
    /// Authenticated to the server using user email and password.
    /// </summary>
    /// <param name="email">Username email address</param>
    /// <param name="password">The password's MD5 (lower-case hex)</param>
    public void LoginWithEmail(string email, string password, bool isCache = false)
    {
        // Stored even on the cached path, so a later request or save of email credentials sees the
        // latest values.
        _email = email;
        _password = password;

        if (isCache)
        {
            if (OnLoginGameFinished != null)
            {
                OnLoginGameFinished.Invoke();
            }
        }
        else
        {
            ConnectToServer(REST.LOGIN_EMAIL);
        }
    }

    /// <summary>
    /// Authenticated to the server using user device ID
    /// </summary>
    public void LoginWithGuest(bool isCache = false)
    {
        if (isCache)
        {
            if (OnLoginGameFinished != null)
            {
                OnLoginGameFinished.Invoke();
            }
        }
        else
        {
            ConnectToServer(REST.LOGIN_GUEST);
        }
    }

    /// <summary>
    /// Get the user info at the game start
    /// </summary>
    public void GetUserStart()
    {
        // Set even when the user is not registered. In that case ConnectToServer fails at once,
        // and the GET_USER_START failure branch loads pots from the offline cache and raises the
        // charity, countdown and user-info failure events.
        _eventType = (int)EVENT_TYPE.START;
        if (registered)
        {
            // Hands the stored credentials to the shared data manager before the request goes out.
            PlatformSharedDataManager.Instance.SetCurrentUser(PlayerPrefs.GetString("BigTimeAppID", string.Empty), PlayerPrefs.GetString("BigTimeAppToken", string.Empty), PlayerPrefs.GetString("BigTimeUserID", string.Empty), PlayerPrefs.GetString("BigTimeUserAccessToken", string.Empty));
        }
        ConnectToServer(REST.GET_USER_START);
    }

    /// <summary>
    /// Get the user info at last world
    /// </summary>
    public void GetUserEnd()
    {
        // Returns silently when not registered, so no failure event fires, unlike GetUserStart.
        if (!registered)
        {
            return;
        }
        ConnectToServer(REST.GET_USER_END);
    }

    /// <summary>
    /// Get the user info at pot
    /// </summary>
    public void GetUserPot()
    {
        if (!registered)
        {
            return;
        }
        ConnectToServer(REST.GET_USER_POT);
    }

    /// <summary>
    /// Get the user info and update the local data
    /// </summary>
    public void GetUserInfo()
    {
        if (!registered)
        {
            return;
        }
        // Syncs the shared data manager with the stored credentials first; the reply is then
        // handled by the "user" branch of SetAllData.
        PlatformSharedDataManager.Instance.SetCurrentUser(PlayerPrefs.GetString("BigTimeAppID", string.Empty), PlayerPrefs.GetString("BigTimeAppToken", string.Empty), PlayerPrefs.GetString("BigTimeUserID", string.Empty), PlayerPrefs.GetString("BigTimeUserAccessToken", string.Empty));

        ConnectToServer(REST.GET_USER_INFO);
    }

    /// <summary>
    /// Get all active pots
    /// </summary>
    public void GetActivePots()
    {
        ConnectToServer(REST.GET_ACTIVE_POT);
    }

    public void GetCurrentCountDown()
    {
        ConnectToServer(REST.GET_CURRENT_COUNTDOWN);
    }

    public void GetAverageTicketAmt()
    {
        ConnectToServer(REST.GET_AVERAGE_TICKET);
    }

    /// <summary>
    /// Add user score to leader board
    /// </summary>
    public void AddUserScoreLB(string gameId = "", long score = -1L)
    {
        // An empty gameId or a score of -1 keeps the previous value. For example,
        // AddUserScoreLB("", 500) updates only the score and resends it under the last game id.
        if (gameId != string.Empty)
        {
            _gameId = gameId;
        }

        if (score != -1L)
        {
            _score = score;
        }

        // The platform flag picks the endpoint; both endpoints use the same request class and
        // arguments.
        if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
        {
            ConnectToServer(REST.ADD_USER_SCORE_PA_LB);
        }
        else
        {
            ConnectToServer(REST.ADD_USER_SCORE_LB);
        }
    }

    public void GetUserScoreLB(string gameId = "")
    {
        if (gameId != string.Empty)
        {
            _gameId = gameId;
        }

        // Always uses the PA leaderboard endpoint, whatever the platform flag, and sends the
        // current _score along with the game id.
        ConnectToServer(REST.GET_USER_SCORE_PA_LB);
    }

    /// <summary>
    /// send error log to our server
    /// </summary>
    /// <param name="issue">error detail</param>
    public void SecondaryBackup(string issue)
    {
        // Reports an issue string to the trace endpoint. The "events" handler uses this to report
        // failed event inserts.
        _issue = issue;
        ConnectToServer(REST.BACKUP);
    }

    /// <summary>
    /// Single-event credit. The game id doubles as the name reported on success, a slot count of 0
    /// or less is sent as an empty string, and the batch field is cleared so the request uses these
    /// fields.
    /// </summary>
    public void AddCredit(string gameId, string eventId, long num = 1L, int slots = 0)
    {
        _gameId = gameId;
        _gameNameAddCredit = gameId;
        _eventId = eventId;
        _num = num;
        _slots = slots > 0 ? slots.ToString() : string.Empty;
        _addCreditEvents = string.Empty;
        ConnectToServer(REST.ADD_CREDIT);
    }

    /// <summary>
    /// Batch credit: events are joined by '&amp;' and each event's fields by '|'. More than one
    /// event reports "combo" on success. A single event reports its sixth field, so
    /// "a|b|c|d|e|Runner" reports "Runner". _gameId, _eventId and _num keep their previous values.
    /// </summary>
    public void AddCredit(string creditEvent)
    {
        _slots = string.Empty;
        _addCreditEvents = creditEvent;
        string[] arrayCredit = creditEvent.Split('&');
        if (arrayCredit.Length > 1)
        {
            _gameNameAddCredit = "combo";
        }
        else
        {
            string[] credits = arrayCredit[0].Split('|');
            _gameNameAddCredit = credits[5];
        }
        ConnectToServer(REST.ADD_CREDIT);
    }

    /// <summary>
    /// The code goes into _refCode. If it ends with '!', OnCallSucceed treats the credit as an
    /// employee referral and adds invite tickets through UpdateRefTicket.
    /// </summary>
    public void AddAppBonusCredit(string gameId, string eventId, long num = 1L, string code = "")
    {
        _gameId = gameId;
        _gameNameAddCredit = gameId;
        _eventId = eventId;
        _num = num;
        _slots = string.Empty;
        _addCreditEvents = string.Empty;
        _refCode = code;
        ConnectToServer(REST.ADD_APP_BONUS_CREDIT);
    }

    public void CheckReceivedBonusCredit(string gameId, string eventId, string code = "")
    {
        _gameId = gameId;
        _gameNameAddCredit = gameId;
        _eventId = eventId;
        ConnectToServer(REST.CHECK_BONUS_CREDIT);
    }

    /// <summary>
    /// When online, the server activates the booster. When offline, its type is saved under
    /// BigTimeOfflineBoosterCache and built locally. A later booster summary then keeps this
    /// offline booster instead of the server's one.
    /// </summary>
    public void AddAndActivateBooster(BoosterType boosterType)
    {
        if (_isOnline)
        {
            _boosterType = boosterType;
            ConnectToServer(REST.ADD_AND_ACTIVATE_BOOSTER);
        }
        else
        {
            PlayerPrefs.SetInt("BigTimeOfflineBoosterCache", (int)boosterType);
            GetBoosterOffline(boosterType);
        }
    }

    /// <summary>
    /// Get all winner lists
    /// </summary>
    public void GetWinners(int number, int page = -1)
    {
        // number and page are read when the request is built; a page of -1 is passed through as it
        // is.
        _winnerNum = number;
        _talnetroPage = page;
        ConnectToServer(REST.GET_WINNER);
    }

    /// <summary>
    /// Get all active Booster lists
    /// </summary>
    public void GetActiveBoosterSimple()
    {
        ConnectToServer(REST.GET_ACTIVE_BOOSTER_SIMPLE);
    }

    /// <summary>
    /// Submit Push Notification Information to Server
    /// </summary>
    public void SubmitPushInformation()
    {
        ConnectToServer(REST.SUBMIT_PUSH_INFO);
    }

    /// <summary>
    /// The winner id becomes the URL segment; the page is sent only when it is above zero.
    /// </summary>
    public void LikeWinner(string winnerId, string winnerUserId, int page = -1)
    {
        _winnerId = winnerId;
        _talnetroLikePage = page;
        _winnerUserId = winnerUserId;
        ConnectToServer(REST.LIKE_WINNER);
    }

    public void ResetPasswordWithEmail(string email)
    {
        _resetEmail = email;
        ConnectToServer(REST.RESET_PASSWORD);
    }

    /// <summary>
    /// send a referral code to check if it's valid
    /// </summary>
    /// <param name="code">referral code</param>
    public void EnterReferralCode(string code, string fbid = "")
    {
        // Both fields are read again when the reply arrives. A non-empty fbid changes the reply
        // handling from adding tickets to raising OnEnterRefCode.
        _refFbId = fbid;
        _refCode = code;

        // A code ending in '!' takes the employee path. For example, "ABC!" has its last '!' at
        // index 3, which equals Length - 1, so it matches; "A!BC" has it at 1, not 3, so it does
        // not. Null and empty codes skip the test and take the ENTER_REF_CODE request.
        bool isRefEmployee = false;
        if (_refCode != null && _refCode != string.Empty)
        {
            isRefEmployee = _refCode.LastIndexOf('!') == _refCode.Length - 1;
        }

        if (isRefEmployee)
        {
            // the invite tickets are added once the server takes the credit (UpdateRefTicket, ADD_CREDIT)
            AddCredit("Bonus", "user_bonus", 1, 0);
        }
        else
        {

            // An empty code still sends the request. The success handler then adds tickets only
            // when a code or an fbid was present.
            ConnectToServer(REST.ENTER_REF_CODE);
        }
    }

    public void AddPendingReferral(string nameAndLastNames)
    {
        _nameAndLastNames = nameAndLastNames;
        ConnectToServer(REST.ADD_PENDING_REF);
    }

    public void GetEarnedList()
    {
        ConnectToServer(REST.GET_EARNED_LISTS);
    }

    public void GetEarnedReferralList()
    {
        ConnectToServer(REST.GET_REF_EARNED_LISTS);
    }

    public void GetPendingReferralList()
    {
        ConnectToServer(REST.GET_REF_PENDING_LISTS);
    }

    /// <summary>
    /// to get the daily bonus
    /// </summary>
    public void GetDailyBonus()
    {
        ConnectToServer(REST.DAILY_BONUS);
    }

    public void GetSocialText()
    {
        ConnectToServer(REST.SOCIAL_TEXT);
    }

    public void DepositBank(string amount)
    {
        // The amount is passed as a string; the result comes back as OnBankDeposit with true or
        // false.
        _bankAmount = amount;
        ConnectToServer(REST.DEPOSIT_BANK);
    }

    public void WithDrawBank(string amount)
    {
        _bankAmount = amount;
        ConnectToServer(REST.WITHDRAW_BANK);
    }

    public void CashClaim()
    {
        ConnectToServer(REST.CASH_CLAIM);
    }

    public void TransferCash(string cashEncrypt = "")
    {
        // Holds the encrypted amount; ConnectToServer decrypts it into a ticket count. Both
        // success and failure clear it, and an empty value makes the request fail at once.
        _transferAmount = cashEncrypt;
        ConnectToServer(REST.TRANSFER_CASH);
    }
    #endregion
    #region Private Method

    /// <summary>
    /// Builds and starts one request. Endpoints are gated in two ways: app-level ones need only the
    /// app id and token, while user-level ones read registered, which reloads all four credentials.
    /// A failed gate, or a request that reports missing values, goes through OnCallFailed before
    /// this method returns. An unknown type returns with no callback.
    /// </summary>
    private void ConnectToServer(REST restType)
    {
        string url = string.Empty;
        bool registeredException = false;
        NetworkRequest request = null;
        // Fills only empty fields from PlayerPrefs, so a value already in memory takes precedence
        // over the stored one here.
        if (string.IsNullOrEmpty(_appId))
        {
            _appId = PlayerPrefs.GetString("BigTimeAppID", string.Empty);
        }
        if (string.IsNullOrEmpty(_appToken))
        {
            _appToken = PlayerPrefs.GetString("BigTimeAppToken", string.Empty);
        }
        if (string.IsNullOrEmpty(_userId))
        {
            _userId = PlayerPrefs.GetString("BigTimeUserID", string.Empty);
        }
        if (string.IsNullOrEmpty(_accessToken))
        {
            _accessToken = PlayerPrefs.GetString("BigTimeUserAccessToken", string.Empty);
        }

        switch (restType)
        {
            case REST.REGISTER_APP:
                // The only endpoint that needs no prior credentials; the device identifier is the
                // last path segment.
                url = restDomain + "/app/al" + SUFFIX + "/" + GetUniqueIdentifier();
                request = new RegisterApp(restType, url, false);
                break;
            case REST.GET_BUNDLE:
                if (string.IsNullOrEmpty(_appId) || string.IsNullOrEmpty(_appToken))
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/version/getbv" + SUFFIX + "/2.9.3";
                    request = new GetAssetBundle(restType, url);
                }
                break;
            case REST.BUNDLE_LOADED:
                if (string.IsNullOrEmpty(_appId) || string.IsNullOrEmpty(_appToken))
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/app/bundleused" + SUFFIX;
                    request = new AssetBundleLoaded(restType, url);
                }
                break;
            case REST.CHECK_APP_VERSION:
                if (string.IsNullOrEmpty(_appId) || string.IsNullOrEmpty(_appToken))
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/version/chkver/1.0.2";
                    request = new CheckVersion(restType, url);
                }
                break;
            case REST.GET_PROD_INFO:
                if (string.IsNullOrEmpty(_appId) || string.IsNullOrEmpty(_appToken))
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/app/prodinfo/1.0.2";
                    request = new GetProductInfo(restType, url);
                }
                break;
            case REST.LOGIN_FB:
                // Needs a live SDK access token with both a user id and a token string, plus the
                // app credentials. Any one missing fails the login without sending a request.
                if (Facebook.Unity.AccessToken.CurrentAccessToken == null || string.IsNullOrEmpty(Facebook.Unity.AccessToken.CurrentAccessToken.UserId) ||
                    string.IsNullOrEmpty(Facebook.Unity.AccessToken.CurrentAccessToken.TokenString) || string.IsNullOrEmpty(_appId) || string.IsNullOrEmpty(_appToken))
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/user/loginfb" + SUFFIX + "/" + Facebook.Unity.AccessToken.CurrentAccessToken.UserId;
                    // The Facebook user id is saved to shared data before the request is sent, so
                    // it stays saved even if the login then fails.
                    PlatformSharedDataManager.Instance.SavedFBUserID = Facebook.Unity.AccessToken.CurrentAccessToken.UserId;
                    // The current guest id travels with the Facebook login; it is empty unless set
                    // through setGuestId or an earlier login reply.
                    request = new LoginFB(restType, url, _guestId);
                }
                break;
            case REST.REGISTER_EMAIL:
                if (string.IsNullOrEmpty(_email) || string.IsNullOrEmpty(_appId) || string.IsNullOrEmpty(_appToken))
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/user/add" + SUFFIX + "/" + _email;
                    // The email is the URL segment. Name, last name, password and guest id are
                    // handed to the request class.
                    request = new RegisterEmail(restType, url, _name, _lastName, _password, _guestId);
                }
                break;
            case REST.LOGIN_EMAIL:
                if (string.IsNullOrEmpty(_email) || string.IsNullOrEmpty(_appId) || string.IsNullOrEmpty(_appToken))
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/user/login" + SUFFIX + "/" + _email;
                    request = new LoginEmail(restType, url, _password);
                }
                break;
            case REST.LOGIN_GUEST:
                if (string.IsNullOrEmpty(_appId) || string.IsNullOrEmpty(_appToken))
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/user/loginguest" + SUFFIX;
                    request = new LoginGuest(restType, url);
                }
                break;
            case REST.AGREEMENT:
                if (!registered)
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/user/xtrupd" + SUFFIX + "/" + _userId;
                    request = new AgreementRest(restType, url, _accessToken, _birthday);
                }
                break;
            case REST.GET_USER_START:
                if (!registered)
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/user/al" + SUFFIX + "/" + _userId;
                    // _eventType is sent as text; it is "-1" unless GetUserStart has set it.
                    request = new GetUserInfoStart(restType, url, _eventType.ToString(), _accessToken);
                }
                break;
            case REST.GET_USER_INFO:
                if (!registered)
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/user/get" + SUFFIX + "/" + _userId;
                    request = new GetUserInfo(restType, url, _accessToken);
                }
                break;
            case REST.GET_USER_POT:
                if (!registered)
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/user/up" + SUFFIX + "/" + _userId;
                    request = new GetUserInfoPot(restType, url, _accessToken);
                }
                break;
            case REST.GET_USER_END:
                if (!registered)
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/user/ub" + SUFFIX + "/" + _userId;
                    request = new GetUserInfoEnd(restType, url, _accessToken);
                }
                break;
            case REST.GET_ACTIVE_POT:
                if (string.IsNullOrEmpty(_appId) || string.IsNullOrEmpty(_appToken))
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/pot/get" + SUFFIX;
                    request = new GetActivePot(restType, url);
                }
                break;
            case REST.GET_AVERAGE_TICKET:
                if (string.IsNullOrEmpty(_appId) || string.IsNullOrEmpty(_appToken))
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/draw/avg" + SUFFIX + "/talnetro-games-19";
                    request = new GetAvgTickets(restType, url);
                }
                break;
            case REST.GET_CURRENT_COUNTDOWN:
                if (string.IsNullOrEmpty(_appId) || string.IsNullOrEmpty(_appToken))
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/pot/countdown" + SUFFIX;
                    request = new GetCountdown(restType, url);
                }
                break;
            case REST.GET_ACTIVE_BOOSTER_SIMPLE:
                if (!registered)
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/userbooster/getsumm" + SUFFIX + "/" + _userId;
                    request = new GetBoosterSumm(restType, url, _accessToken);
                }
                break;
            case REST.ADD_AND_ACTIVATE_BOOSTER:
                if (!registered)
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/userbooster/addact" + SUFFIX + "/" + _userId;
                    request = new AddAndActivateBooster(restType, url, _boosterType.ToString(), _userId, _accessToken);
                }
                break;
            case REST.TUTORIAL_SAW:
                if (!registered)
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/user/settutorial" + SUFFIX + "/" + _userId;
                    request = new TutorialSaw(restType, url, _accessToken);
                }
                break;
            case REST.GET_CHARITY:
                if (string.IsNullOrEmpty(_appId) || string.IsNullOrEmpty(_appToken))
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/charity/get" + SUFFIX;
                    request = new GetActiveCharity(restType, url);
                }
                break;
            case REST.UPDATE_CHARITY:
                if (!registered)
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/user/updchar" + SUFFIX + "/" + _userId;
                    request = new UpdateUserCharity(restType, url, _charityName, _accessToken, _charityID);
                }
                break;
            case REST.ENTER_REF_CODE:
                if (!registered)
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/user/setrefused" + SUFFIX + "/" + _userId;
                    request = new EnterReferralCode(restType, url, _refCode, _accessToken, _refFbId);
                }
                break;
            case REST.ADD_PENDING_REF:
                if (!registered)
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/user/addpendref" + SUFFIX + "/" + _userId;
                    request = new AddPendingRef(restType, url, _accessToken, _nameAndLastNames);
                }
                break;
            case REST.GET_REF_EARNED_LISTS:
                if (!registered)
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/user/lstearnedref" + SUFFIX + "/" + _userId;
                    request = new GetRefEarnedLists(restType, url, _accessToken);
                }
                break;
            case REST.GET_EARNED_LISTS:
                if (!registered)
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/user/lstearned/" + _userId;
                    request = new GetEarnedLists(restType, url, _accessToken);
                }
                break;
            case REST.GET_REF_PENDING_LISTS:
                if (!registered)
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/user/lstpendref" + SUFFIX + "/" + _userId;
                    request = new GetRefPendingLists(restType, url, _accessToken);
                }
                break;
            case REST.DAILY_BONUS:
                if (!registered)
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/deals/getDailyDealInfo" + SUFFIX + "/" + _userId;
                    request = new GetDailyBonus(restType, url, _accessToken);
                }
                break;
            case REST.GET_WINNER:
                if (string.IsNullOrEmpty(_appId) || string.IsNullOrEmpty(_appToken))
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/winner/get" + SUFFIX + "/";
                    // Gated only by the app credentials, so _userId may be empty here for a user
                    // who is not logged in.
                    request = new GetWinners(restType, url, _winnerNum, _talnetroPage, _userId);
                }
                break;
            case REST.LIKE_WINNER:
                // Needs an access token and a winner id but not a full registration, because
                // registered is not read here.
                if (string.IsNullOrEmpty(_appId) || string.IsNullOrEmpty(_appToken) || string.IsNullOrEmpty(_winnerId)
                    || string.IsNullOrEmpty(_accessToken))
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/winner/like" + SUFFIX + "/" + _winnerId;
                    // Only a positive page is sent. The default of -1 and zero both send an empty
                    // string.
                    if (_talnetroLikePage > 0)
                    {
                        request = new LikeWinner(restType, url, _accessToken, _winnerUserId, _talnetroLikePage.ToString());
                    }
                    else
                    {
                        request = new LikeWinner(restType, url, _accessToken, _winnerUserId, string.Empty);
                    }
                }
                break;
            case REST.ADD_USER_SCORE_LB:
                if (!registered)
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/user/addscorelb" + SUFFIX + "/" + _userId;
                    request = new AddUserScoreLB(restType, url, _accessToken, _score.ToString(), MD5_SALT, _userId, _gameId);
                }
                break;
            case REST.ADD_USER_SCORE_PA_LB:
                if (!registered)
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/user/addscorepalb" + SUFFIX + "/" + _userId;
                    request = new AddUserScoreLB(restType, url, _accessToken, _score.ToString(), MD5_SALT, _userId, _gameId);
                }
                break;
            case REST.GET_USER_SCORE_PA_LB:
                if (!registered)
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/user/getscorepalb" + SUFFIX + "/" + _userId;
                    request = new GetUserScoreLB(restType, url, _accessToken, _score.ToString(), MD5_SALT, _userId, _gameId);
                }
                break;
            case REST.ADD_CREDIT:
                if (!registered)
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/credit/add" + SUFFIX + "/" + _userId;
                    // Carries both the batch string and the single-event fields. _refCode is sent
                    // as it stands, which is how an employee referral code from EnterReferralCode
                    // reaches the credit call.
                    request = new AddCredit(restType, url, _accessToken, _addCreditEvents, _eventId,
                        MD5_SALT, _userId, _num.ToString(), _gameId, _refCode, _slots);
                }
                break;
            case REST.ADD_APP_BONUS_CREDIT:
                if (!registered)
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/credit/add" + SUFFIX + "/" + _userId;
                    request = new AddAppBonusCredit(restType, url, _accessToken, _eventId,
                        MD5_SALT, _userId, _num.ToString(), _gameId, _refCode);
                }
                break;
            case REST.CHECK_BONUS_CREDIT:
                if (!registered)
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/credit/check" + SUFFIX + "/" + _userId;
                    request = new CheckBonusCredit(restType, url, _accessToken, _eventId, _userId, _gameId);
                }
                break;
            case REST.SUBMIT_PUSH_INFO:
                if (!registered)
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/pushn/adduser" + SUFFIX + "/" + _userId;
                    request = new SubmitPushNotification(restType, url, _accessToken);
                }
                break;
            case REST.RESET_PASSWORD:
                if (string.IsNullOrEmpty(_appId) || string.IsNullOrEmpty(_appToken))
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/user/passchg" + SUFFIX;
                    request = new ResetPassword(restType, url, _resetEmail);
                }
                break;
            case REST.SWITCH_TO_FB:
                if (!registered)
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/user/switchfb" + SUFFIX + "/" + _userId;
                    // Falls back to the email saved at the last email login when none is held in
                    // memory.
                    if (_email == null || _email == string.Empty)
                    {
                        _email = PlayerPrefs.GetString("BigTimeEmail", string.Empty);
                    }
                    request = new SwitchToFacebook(restType, url, _email, _accessToken);
                }
                break;
            case REST.LOGOUT:
                if (!registered)
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/user/logout" + SUFFIX + "/" + _userId;
                    request = new Logout(restType, url, _accessToken);
                }
                break;
            case REST.SOCIAL_TEXT:
                if (string.IsNullOrEmpty(_appId) || string.IsNullOrEmpty(_appToken))
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/dt/getsm";
                    request = new SocialText(restType, url, _userId);
                }
                break;
            case REST.DEPOSIT_BANK:
                if (!registered)
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/user/bdeposit/" + _userId;
                    request = new BankDeposit(restType, url, _bankAmount, MD5_SALT, _userId, _accessToken);
                }
                break;
            case REST.WITHDRAW_BANK:
                if (!registered)
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/user/bwithdraw/" + _userId;
                    request = new BankWithDraw(restType, url, _bankAmount, MD5_SALT, _userId, _accessToken);
                }
                break;
            case REST.BACKUP:
                if (string.IsNullOrEmpty(_appId) || string.IsNullOrEmpty(_appToken))
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/trace/manual" + SUFFIX;
                    request = new RestBackup(restType, url, _issue);
                }
                break;
            case REST.CASH_CLAIM:
                if (!registered)
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/tran/pclaim/" + _userId;
                    // The whole balance is claimed, and it is recorded as withdrawn in CASH_DATA
                    // before the request is sent. The failure path does not reverse this record.
                    float cashBalance = Constants.CASH_DATA.CashBalance;
                    Constants.CASH_DATA.SetCashWithDraw(cashBalance);
                    request = new CashClaim(restType, url, _accessToken, Constants.CASH_DATA.CashEmail,
                        MD5_SALT, _userId, cashBalance.ToString());
                }
                break;
            case REST.TRANSFER_CASH:
                if (!registered || string.IsNullOrEmpty(_transferAmount))
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/tran/pconv/" + _userId;
                    // Decrypts the stored amount with the same key pair used for draw points and
                    // sends it as a plain ticket count.
                    long ticket = Encryption.DecryptLong(Constants.SECURITY_NAME_KEY, Constants.SECURITY_KEY, _transferAmount);
                    request = new TransferTicket(restType, url, _accessToken,
                        MD5_SALT, _userId, ticket.ToString());
                }
                break;
            // Sends to the same endpoint with the same arguments as ADD_USER_SCORE_LB.
            case REST.TEST:
                if (!registered)
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/user/addscorelb" + SUFFIX + "/" + _userId;
                    request = new AddUserScoreLB(restType, url, _accessToken, _score.ToString(), MD5_SALT, _userId, _gameId);
                }
                break;
            case REST.GET_TALNETRO_ADS:
                if (string.IsNullOrEmpty(_appId) || string.IsNullOrEmpty(_appToken))
                {
                    registeredException = true;
                }
                else
                {
                    url = restDomain + "/winrads/getads/talnetro-games-19";
                    request = new GetTalnetroAds(restType, url);
                }
                break;
            default:
                return;
        }

        if (request != null)
        {
            // Start runs before the null check, so the request object has filled its fields when
            // CheckNullAndEmpty is called. If that check reports a missing value, the request is
            // dropped and treated as a failure.
            request.Start();
            if (!request.CheckNullAndEmpty() && !registeredException)
            {
                request.OnCallSucceed = OnCallSucceed;
                request.OnCallFailed = OnCallFailed;
                // Handlers are attached before the wait is scheduled on TimeManager, so the reply
                // always goes to OnCallSucceed or OnCallFailed.
                TimeManager.Instance.AddTimer(request.WaitForRequest());
            }
            else
            {
                request = null;
                registeredException = true;
            }
        }

        // The single failure exit. It is synchronous, so failure events are raised before the
        // public method that started the call returns.
        if (registeredException)
        {
            OnCallFailed(restType, false);
        }
    }

    /// <summary>
    /// Credits invite tickets locally after a referral code is accepted. Draw points are decrypted
    /// and, if the ticket strip's sync check fails, the offline cache's count is used.
    /// INVITE_TICKET_AMOUNT is added and the total is re-encrypted. For example, 120 tickets and an
    /// invite amount of 25 give 145. Marks the referral as used.
    /// </summary>
    private void UpdateRefTicket()
    {
        Constants.IS_REF_DEVICE_USED = true;
        PlayerProfile.refUsed = true;
        long myTicket = Encryption.DecryptLong(Constants.SECURITY_NAME_KEY, Constants.SECURITY_KEY, PlayerProfile.DrawPoints);
        long ticketBalance = myTicket;
        if (!ForegroundManager.Instance.stripPanel.CheckTicketSync(myTicket, -1L))
        {
            ticketBalance = Encryption.DecryptLong(Constants.SECURITY_NAME_KEY, Constants.SECURITY_KEY, OfflineCache.Instance.Data.DrawPoints);
        }

        // The profile value is replaced first and the offline cache is saved after, so the saved
        // data includes the new balance.
        PlayerProfile.DrawPoints = Encryption.Encrypt(Constants.SECURITY_NAME_KEY, Constants.SECURITY_KEY, ticketBalance + Constants.INVITE_TICKET_AMOUNT);
        OfflineCache.Instance.Save("bigtime-offline");
        ForegroundManager.Instance.stripPanel.UpdateTicketOnly(true);

        // Refreshes the open Account panel's buttons; the cast assumes the current panel is an
        // Account whenever the type is ACCOUNT.
        if (PanelManager.Instance.type == PANEL.ACCOUNT)
        {
            (PanelManager.Instance.currentPanel as Account).UpdateButtons();
        }
    }

    private void OnCallSucceed(REST type, string data)
    {
        // The referral state is captured before _refCode is cleared, because the ADD_CREDIT,
        // ADD_APP_BONUS_CREDIT and ENTER_REF_CODE branches below need it after the clear.
        bool isRefChecking = false;
        bool isRefEmployee = false;

        if (!string.IsNullOrEmpty(_refCode))
        {
            isRefChecking = true;
            isRefEmployee = _refCode.LastIndexOf('!') == _refCode.Length - 1;
        }

        // Cleared for every reply, even one dropped by the session check below, so a code or slot
        // count never carries over to a later request.
        _refCode = string.Empty;
        _slots = string.Empty;

        // A reply that arrives after the session expired is ignored completely: no events are
        // raised and isOnline is not set.
        if (_isSessionExpired)
        {
            return;
        }

        _isOnline = true;
        PlatformDebugConsole.Print("type = " + type.ToString());
        switch (type)
        {
            case REST.REGISTER_APP:
                if (OnLoginAppFinished != null)
                {
                    OnLoginAppFinished.Invoke();
                }
                break;
            case REST.GET_BUNDLE:
                if (OnGetBundleVersion != null)
                {
                    OnGetBundleVersion.Invoke(data);
                }
                break;
            case REST.CHECK_APP_VERSION:
                if (OnCheckVersion != null)
                {
                    OnCheckVersion.Invoke(data);
                }
                break;
            case REST.GET_PROD_INFO:
                // The product data is applied before OnGetProductInfo fires, so listeners see the
                // new score factor and ad list.
                SetProductInformation(data);
                if (OnGetProductInfo != null)
                {
                    OnGetProductInfo.Invoke();
                }
                break;
            case REST.GET_TALNETRO_ADS:
                if (OnGetTalnetroAds != null)
                {
                    OnGetTalnetroAds.Invoke(data);
                }
                break;
            case REST.BUNDLE_LOADED:
                break;
            case REST.LOGIN_FB:
                // Only the Facebook login passes true, which saves the Facebook account kind
                // instead of reading LoginManager's login type.
                LoginGameSucceed(data, true);
                break;
            case REST.REGISTER_EMAIL:
            case REST.LOGIN_EMAIL:
            case REST.LOGIN_GUEST:
                LoginGameSucceed(data, false);
                break;
            case REST.AGREEMENT:
                break;
            case REST.GET_USER_START:
                // The start, pot and end replies are multi-section objects that CheckUserInfo
                // splits by key. GET_USER_INFO is a single section.
                CheckUserInfo(data);
                break;
            case REST.GET_USER_INFO:
                SetAllData("user", data);
                break;
            case REST.GET_USER_POT:
                CheckUserInfo(data);
                break;
            case REST.GET_USER_END:
                CheckUserInfo(data);
                break;
            case REST.GET_ACTIVE_POT:
                PotData[] pots = JsonConvert.DeserializeObject<PotData[]>(data);
                // true asks AddPot to also request the countdown, which the start bundle's "pot"
                // section does not.
                AddPot(pots, true);
                if (OnUpdatePot != null)
                {
                    OnUpdatePot.Invoke(true);
                }
                break;
            case REST.GET_AVERAGE_TICKET:
                break;
            case REST.GET_CURRENT_COUNTDOWN:
                SetAllData("countdown", data);
                break;
            case REST.GET_ACTIVE_BOOSTER_SIMPLE:
                SetBooster(false, data);
                break;
            case REST.ADD_AND_ACTIVATE_BOOSTER:
                SetBooster(true, data);
                break;
            case REST.TUTORIAL_SAW:
                break;
            case REST.GET_CHARITY:
                SetAllData("charities", data);
                break;
            case REST.UPDATE_CHARITY:
                break;
            case REST.ENTER_REF_CODE:
                // With an fbid, success is only reported. With a plain code, invite tickets are
                // added locally. With neither, nothing happens.
                if (isRefChecking || !string.IsNullOrEmpty(_refFbId))
                {
                    if (string.IsNullOrEmpty(_refFbId))
                    {
                        UpdateRefTicket();
                    }
                    else if (OnEnterRefCode != null)
                    {
                        OnEnterRefCode.Invoke(true);
                    }
                }
                break;
            case REST.ADD_PENDING_REF:
                Constants.NEED_PENDING_UPDATE = true;
                break;
            case REST.GET_REF_EARNED_LISTS:
                if (OnEarnedListSucceed != null)
                {
                    OnEarnedListSucceed.Invoke(data);
                }
                break;
            case REST.GET_EARNED_LISTS:
                if (OnEarnedListSucceed != null)
                {
                    OnEarnedListSucceed.Invoke(data);
                }
                break;
            case REST.GET_REF_PENDING_LISTS:
                if (OnPendingListSucceed != null)
                {
                    OnPendingListSucceed.Invoke(data);
                }
                break;
            case REST.DAILY_BONUS:
                if (OnDaily != null)
                {
                    OnDaily.Invoke(data);
                }
                break;
            case REST.GET_WINNER:
                SetWinnerLists(data);
                break;
            case REST.LIKE_WINNER:
                break;
            case REST.ADD_USER_SCORE_LB:
            case REST.ADD_USER_SCORE_PA_LB:
                if (OnLeaderSucceed != null)
                {
                    OnLeaderSucceed.Invoke(data);
                }
                break;
            case REST.GET_USER_SCORE_PA_LB:
                if (OnGetHighScoreSucceed != null)
                {
                    OnGetHighScoreSucceed.Invoke(data);
                }
                break;
            case REST.ADD_CREDIT:
                // Only an employee code, one ending in '!', adds invite tickets here. Ordinary
                // credits just raise the event.
                if (isRefChecking && isRefEmployee)
                {
                    UpdateRefTicket();
                }
                if (OnAddedCreditSucceed != null)
                {
                    // Reports the name chosen when the credit was sent; a newer credit sent before
                    // this reply arrived will have replaced it.
                    OnAddedCreditSucceed.Invoke(_gameNameAddCredit);
                }
                break;
            case REST.ADD_APP_BONUS_CREDIT:
                if (isRefChecking && isRefEmployee)
                {
                    UpdateRefTicket();
                }
                if (OnAddedAppBonusCreditSucceed != null)
                {
                    OnAddedAppBonusCreditSucceed.Invoke(_gameNameAddCredit);
                }
                break;
            case REST.CHECK_BONUS_CREDIT:
                if (OnCheckBonusCreditSucceed != null)
                {
                    OnCheckBonusCreditSucceed.Invoke(data);
                }
                break;
            case REST.SUBMIT_PUSH_INFO:
                break;
            case REST.RESET_PASSWORD:
                // A successful password reset returns to the email login panel.
                ReturnToEmail();
                break;
            case REST.SWITCH_TO_FB:
                SetSwitchToFacebook(data);
                break;
            case REST.LOGOUT:
                break;
            case REST.SOCIAL_TEXT:
                break;
            case REST.DEPOSIT_BANK:
                if (OnBankDeposit != null)
                {
                    OnBankDeposit.Invoke(true);
                }
                break;
            case REST.WITHDRAW_BANK:
                if (OnBankWithdraw != null)
                {
                    OnBankWithdraw.Invoke(true);
                }
                break;
            case REST.BACKUP:
                break;
            case REST.CASH_CLAIM:
                if (OnCashClaim != null)
                {
                    OnCashClaim.Invoke(true);
                }
                break;
            case REST.TRANSFER_CASH:
                // Cleared before listeners run, so a retry from a handler has to supply the amount
                // again.
                _transferAmount = string.Empty;
                if (OnTransferTicket != null)
                {
                    OnTransferTicket.Invoke(true);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Every failure marks the client offline, including failures that ConnectToServer raised
    /// without any network call. The updateConnection flag is not read.
    /// </summary>
    private void OnCallFailed(REST type, bool updateConnection)
    {
        _refCode = string.Empty;
        _slots = string.Empty;

        _isOnline = false;
        switch (type)
        {
            case REST.REGISTER_APP:
                // Goes back to the login choice only when no user id is stored. A registered user
                // whose app registration failed keeps the current screen.
                if (userId == string.Empty)
                {
                    if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
                    {
                        PlatformPanelManager.Instance.ClearAllCache();
                    }
                    else
                    {
                        SceneManager.Instance.ClearAllCache();
                    }

                    ReturnToLoginChoice();
                }
                break;
            case REST.GET_BUNDLE:
                if (OnGetBundleVersion != null)
                {
                    // Listeners get the fixed string "14" in place of a server value.
                    OnGetBundleVersion.Invoke("14");
                }
                break;
            case REST.CHECK_APP_VERSION:
                if (OnCheckVersion != null)
                {
                    OnCheckVersion.Invoke(string.Empty);
                }
                break;
            case REST.GET_PROD_INFO:
                if (OnGetProductInfo != null)
                {
                    OnGetProductInfo.Invoke();
                }
                break;
            case REST.GET_TALNETRO_ADS:
                if (OnGetTalnetroAds != null)
                {
                    OnGetTalnetroAds.Invoke(string.Empty);
                }
                break;
            case REST.BUNDLE_LOADED:
                break;
            case REST.REGISTER_EMAIL:
            // Acts only in the main scene. Guest accounts go to register choice and all others to
            // login choice, after the scene caches are cleared.
            case REST.LOGIN_FB:
                PlatformDebugConsole.Print("**** Login Failed **");
                if (ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == SCENE.MAIN || !ExclusiveConstants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene == SCENE.MAIN)
                {
                    if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
                    {
                        PlatformPanelManager.Instance.ClearAllCache();
                    }
                    else
                    {
                        SceneManager.Instance.ClearAllCache();
                    }
                    if (PlayerPrefs.GetInt("BigTimeGuestUser", 0) == 1)
                    {
                        ReturnToRegisterChoice();
                    }
                    else
                    {
                        ReturnToLoginChoice();
                    }
                }
                break;
            case REST.LOGIN_EMAIL:
                // Only in the main scene, where the caches are cleared and the email login panel
                // reopens; anywhere else a failed email login changes no screen.
                if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
                {
                    if (PlatformPanelManager.Instance.currentScene == SCENE.MAIN)
                    {
                        PlatformPanelManager.Instance.ClearAllCache();
                        ReturnToEmail();
                    }
                }
                else if (SceneManager.Instance.currentScene == SCENE.MAIN)
                {
                    SceneManager.Instance.ClearAllCache();
                    ReturnToEmail();
                }
                break;
            case REST.LOGIN_GUEST:
                // Unlike the email case, this always clears the caches and goes to the login
                // choice, switching scene if needed.
                if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
                {
                    PlatformPanelManager.Instance.ClearAllCache();
                }
                else
                {
                    SceneManager.Instance.ClearAllCache();
                }
                ReturnToLoginChoice();
                break;
            case REST.AGREEMENT:
                break;
            case REST.GET_USER_START:
                // Falls back to the offline cache's pots only when the data, its pot manager and
                // its pot array all exist. Draws are allowed and pots are marked loaded either
                // way.
                if (OfflineCache.Instance.Data != null)
                {
                    if (OfflineCache.Instance.Data.PotManager != null)
                    {
                        if (OfflineCache.Instance.Data.PotManager.AllPots != null)
                        {
                            Pots.Instance.AllPots = OfflineCache.Instance.Data.PotManager.AllPots;
                            Pots.Instance.AvgTicket = OfflineCache.Instance.Data.PotManager.AvgTicket;
                        }
                    }
                }
                Pots.Instance.AllowDraws = true;
                Constants.IS_POT_LOADED = true;
                // Raises all three events the start reply would have satisfied, so screens waiting
                // on charity, countdown and user info can go on without the data.
                if (OnCharityDone != null)
                {
                    OnCharityDone.Invoke();
                }
                if (OnCountDownFailed != null)
                {
                    OnCountDownFailed.Invoke();
                }
                if (OnUserInfoFailed != null)
                {
                    OnUserInfoFailed.Invoke();
                }
                break;
            case REST.GET_USER_INFO:
                if (OnUserInfoFailed != null)
                {
                    OnUserInfoFailed.Invoke();
                }
                break;
            case REST.GET_USER_POT:
                if (OnCountDownFailed != null)
                {
                    OnCountDownFailed.Invoke();
                }
                if (OnUserInfoFailed != null)
                {
                    OnUserInfoFailed.Invoke();
                }
                break;
            case REST.GET_USER_END:
                if (OnUserInfoFailed != null)
                {
                    OnUserInfoFailed.Invoke();
                }
                break;
            case REST.GET_ACTIVE_POT:
                if (OnUpdatePot != null)
                {
                    OnUpdatePot.Invoke(false);
                }
                break;
            case REST.GET_AVERAGE_TICKET:
                break;
            case REST.GET_CURRENT_COUNTDOWN:
                if (OnCountDownFailed != null)
                {
                    OnCountDownFailed.Invoke();
                }
                break;
            case REST.GET_ACTIVE_BOOSTER_SIMPLE:
                break;
            case REST.ADD_AND_ACTIVATE_BOOSTER:
                break;
            case REST.TUTORIAL_SAW:
                break;
            case REST.GET_CHARITY:
                if (OnCharityDone != null)
                {
                    OnCharityDone.Invoke();
                }
                break;
            case REST.UPDATE_CHARITY:
                break;
            case REST.ENTER_REF_CODE:
                // Only the fbid path reports failure; a rejected plain code raises nothing.
                if (!string.IsNullOrEmpty(_refFbId) && OnEnterRefCode != null)
                {
                    OnEnterRefCode.Invoke(false);
                }
                break;
            case REST.ADD_PENDING_REF:
                break;
            case REST.GET_REF_EARNED_LISTS:
                if (OnEarnedListFailed != null)
                {
                    OnEarnedListFailed.Invoke();
                }
                break;
            case REST.GET_EARNED_LISTS:
                if (OnEarnedListFailed != null)
                {
                    OnEarnedListFailed.Invoke();
                }
                break;
            case REST.GET_REF_PENDING_LISTS:
                if (OnPendingListFailed != null)
                {
                    OnPendingListFailed.Invoke();
                }
                break;
            case REST.DAILY_BONUS:
                if (OnDaily != null)
                {
                    OnDaily.Invoke(string.Empty);
                }
                break;
            case REST.GET_WINNER:
                if (OnWinnersFailed != null)
                {
                    OnWinnersFailed.Invoke();
                }
                break;
            case REST.LIKE_WINNER:
                break;
            case REST.ADD_USER_SCORE_LB:
            case REST.ADD_USER_SCORE_PA_LB:
                if (OnLeaderFailed != null)
                {
                    OnLeaderFailed.Invoke();
                }

                break;
            case REST.GET_USER_SCORE_PA_LB:
                if (OnGetHighScoreFailed != null)
                {
                    OnGetHighScoreFailed.Invoke();
                }
                break;
            case REST.ADD_CREDIT:
                if (OnAddedCreditFailed != null)
                {
                    OnAddedCreditFailed.Invoke();
                }
                break;
            case REST.ADD_APP_BONUS_CREDIT:
                if (OnAddedAppBonusCreditFailed != null)
                {
                    OnAddedAppBonusCreditFailed.Invoke();
                }
                break;
            case REST.CHECK_BONUS_CREDIT:
                if (OnCheckBonusCreditFailed != null)
                {
                    OnCheckBonusCreditFailed.Invoke();
                }
                break;
            case REST.SUBMIT_PUSH_INFO:
                break;
            case REST.RESET_PASSWORD:
                break;
            case REST.SWITCH_TO_FB:
                if (OnSwitchFb != null)
                {
                    OnSwitchFb.Invoke(false);
                }
                break;
            case REST.LOGOUT:
                break;
            case REST.SOCIAL_TEXT:
                break;
            case REST.DEPOSIT_BANK:
                if (OnBankDeposit != null)
                {
                    OnBankDeposit.Invoke(false);
                }
                break;
            case REST.WITHDRAW_BANK:
                if (OnBankWithdraw != null)
                {
                    OnBankWithdraw.Invoke(false);
                }
                break;
            case REST.BACKUP:
                break;
            case REST.CASH_CLAIM:
                if (OnCashClaim != null)
                {
                    OnCashClaim.Invoke(false);
                }
                break;
            case REST.TRANSFER_CASH:
                _transferAmount = string.Empty;
                if (OnTransferTicket != null)
                {
                    OnTransferTicket.Invoke(false);
                }
                break;
            default:
                break;
        }
    }
    #endregion

    #region Util
    /// <summary>
    /// Saves a successful login. The user id, token and guest id from the reply go to PlayerPrefs
    /// and the fields. The account kind comes from isFB or LoginManager's login type. Tutorial
    /// flags are merged, and the method then either follows up a reconnect or raises
    /// OnLoginGameFinished.
    /// </summary>
    private void LoginGameSucceed(string dataSection, bool isFB)
    {
        User user = JsonConvert.DeserializeObject<User>(dataSection);
        if (user.policyAccepted == 1)
        {
            PlayerPrefs.SetInt("BigTimePlayerHasAgreedToTerms", 1);
        }
        else
        {
            PlayerPrefs.SetInt("BigTimePlayerHasAgreedToTerms", 0);
        }

        PlayerPrefs.SetString("BigTimeUserID", user.userId);
        // Tracking starts only after the new user id has been written to PlayerPrefs.
        SoomlaManager.Instance.StartTracking();
        PlayerPrefs.SetString("BigTimeUserAccessToken", user.token);
        // A missing guest id in the reply clears any earlier one, both in memory and in
        // PlayerPrefs.
        if (user.guestId != null)
        {
            _guestId = user.guestId;
            PlayerPrefs.SetString("BigTimeGuestID", user.guestId);
        }
        else
        {
            _guestId = string.Empty;
            PlayerPrefs.SetString("BigTimeGuestID", string.Empty);
        }
        _userId = user.userId;
        _accessToken = user.token;

        if (isFB)
        {
            PlayerPrefs.DeleteKey("BigTimeEmail");
            PlayerPrefs.DeleteKey("BigTimePassword");
            PlayerPrefs.SetInt("BigTimeFacebookUser", 1);
            PlayerPrefs.SetInt("BigTimeGuestUser", 0);
        }
        else
        {
            // Email and password are saved only for email-based logins. Guest and Facebook logins
            // delete them, so a later reconnect picks the right login kind from these flags.
            if (LoginManager.Instance.loginType == LOGIN_TYPE.GUEST)
            {
                PlayerPrefs.DeleteKey("BigTimeEmail");
                PlayerPrefs.DeleteKey("BigTimePassword");
                PlayerPrefs.SetInt("BigTimeFacebookUser", 0);
                PlayerPrefs.SetInt("BigTimeGuestUser", 1);
            }
            else
            {
                // After a registration the login type becomes EMAIL, so later logins use the login
                // endpoint instead of registering again.
                if (LoginManager.Instance.loginType == LOGIN_TYPE.REGISTER_EMAIL)
                {
                    LoginManager.Instance.loginType = LOGIN_TYPE.EMAIL;
                }
                PlayerPrefs.SetString("BigTimeEmail", _email);
                PlayerPrefs.SetString("BigTimePassword", _password);
                PlayerPrefs.SetInt("BigTimeFacebookUser", 0);
                PlayerPrefs.SetInt("BigTimeGuestUser", 0);
            }
        }

        _isSessionExpired = false;

        // If the tutorial was shown on this device but the server has no record of it, the server
        // is told through TutorialSaw. If either side has it, the local flags are set. For
        // example, local 1 and server 0 takes the first branch; local 0 and server 1 takes the
        // second; 0 and 0 changes nothing.
        if (PlayerPrefs.GetInt("BigTimeShowedTutorials", 0) == 1 && user.tutorialviewed == 0)
        {
            TutorialSaw();
            PlayerPrefs.SetInt("BigTimeFirstTimeTutorial", 1);
            Constants.IS_FIRST_TIME_TUTORIAL = false;
        }
        else if (PlayerPrefs.GetInt("BigTimeShowedTutorials", 0) == 1 || user.tutorialviewed == 1)
        {
            PlayerPrefs.SetInt("BigTimeShowedTutorials", 1);
            PlayerPrefs.SetInt("BigTimeFirstTimeTutorial", 1);
            Constants.IS_FIRST_TIME_TUTORIAL = false;
        }

        // A reconnect re-login fetches the full start bundle on first play and plain user info
        // otherwise. It then hides the loader that Reconnect showed instead of raising
        // OnLoginGameFinished.
        if (_isReconnectionUnRegister)
        {
            _isReconnectionUnRegister = false;
            if (Constants.IS_FIRST_PLAY)
            {
                GetUserStart();
            }
            else
            {
                GetUserInfo();
            }
            ForegroundManager.Instance.HideLoader();
        }
        else if (OnLoginGameFinished != null)
        {
            OnLoginGameFinished.Invoke();
        }
    }

    /// <summary>
    /// Saves the same credentials and Facebook account flags as a Facebook login. It does not touch
    /// the guest id, the terms flag or the tutorial flags, and it reports through OnSwitchFb.
    /// </summary>
    private void SetSwitchToFacebook(string responseData)
    {
        User user = JsonConvert.DeserializeObject<User>(responseData);
        _userId = user.userId.ToString();
        _accessToken = user.token;

        PlayerPrefs.DeleteKey("BigTimeEmail");
        PlayerPrefs.DeleteKey("BigTimePassword");
        PlayerPrefs.SetString("BigTimeUserID", _userId);
        SoomlaManager.Instance.StartTracking();
        PlayerPrefs.SetString("BigTimeUserAccessToken", _accessToken);
        PlayerPrefs.SetInt("BigTimeFacebookUser", 1);
        PlayerPrefs.SetInt("BigTimeGuestUser", 0);

        if (OnSwitchFb != null)
        {
            OnSwitchFb.Invoke(true);
        }
    }

    /// <summary>
    /// Deserializes the winner lists
    /// </summary>
    private void SetWinnerLists(string responseData)
    {
        List<WinnerData> winLists = JsonConvert.DeserializeObject<List<WinnerData>>(responseData);
        List<Winner> winners = new List<Winner>();
        foreach (WinnerData w in winLists)
        {
            Winner wn = new Winner();
            wn.WinnerId = w.winnerId;
            wn.WinnerUserId = w.winnerUserId;
            wn.WinnerType = w.winnerType;
            wn.NumLikes = w.likes;
            wn.Level = w.levelName;
            wn.Tickets = w.winnerTotalCreditAtDraw;
            wn.Prize = w.drawActualAmount;
            wn.Blurb = w.blurb;
            // The draw time must match "yyyy-MM-dd HH:mm:ss" exactly under the invariant culture.
            // Anything else leaves DateTime's default value.
            if (!DateTime.TryParseExact(w.created, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out wn.DrawTime))
            {
                wn.DrawTime = new DateTime();
            }
            // An empty fbId uses the winner's own image under WINNERS_DOMAIN. Any other value
            // builds a profile-picture URL from that id. ImageLocation below always holds the
            // winner image.
            if (w.fbId == string.Empty)
            {
                wn.FBImageLocation = WINNERS_DOMAIN + w.winnerImage;
            }
            else
            {
                wn.FBImageLocation = "https://graph.facebook.com/" + w.fbId + "/picture?type=large";
            }
            wn.ImageLocation = WINNERS_DOMAIN + w.winnerImage;
            wn.FirstName = w.winnerName;
            wn.LastName = w.winnerLastName;
            // A flag URL is built from the country code only when one is present; otherwise the
            // field stays empty.
            wn.FlagLocation = string.IsNullOrEmpty(w.country) ? string.Empty : "https://www.games.example/wgw/resources/img/flags/" + w.country + ".png";
            winners.Add(wn);
        }
        winLists.Clear();
        winLists = null;
        if (OnWinnersReceived != null)
        {
            OnWinnersReceived.Invoke(winners);
        }
    }

    private void CheckUserInfo(string data)
    {
        // The reply is a JSON object whose keys name sections. Each value is turned back into JSON
        // text with ToString and handed to SetAllData, except that a key containing "-3" has that
        // marker removed first.
        var sections = JsonConvert.DeserializeObject<Dictionary<string, object>>(data);
        foreach (KeyValuePair<string, object> item in sections)
        {
            // Checked before each section, because a handler can expire the session part-way
            // through the loop and the remaining sections are then skipped.
            if (_isSessionExpired)
            {
                break;
            }

            if (item.Key.IndexOf("-3") > -1)
            {
                string sectionKey = item.Key.Replace("-3", string.Empty);
                // A "pot-3" section is not applied. It opens the no-pot dialog, and IS_POT_LOADED
                // is set only when the dialog is dismissed.
                if (sectionKey == "pot")
                {
                    ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo("err_no_pot"), null, null, (str) =>
                    {
                        Constants.IS_POT_LOADED = true;
                    });
                }
                else
                {
                    SetAllData(sectionKey, item.Value.ToString());
                }
            }
            else
            {
                SetAllData(item.Key, item.Value.ToString());
            }
        }
    }

    /// <summary>
    /// Applies one named section to global state; unrecognised keys fall through with no effect.
    /// </summary>
    private void SetAllData(string key, string data)
    {
        PlatformDebugConsole.Print("**** SetAllData data = " + data);
        PlatformDebugConsole.Print("**** SetAllData key = " + key);
        switch (key)
        {
            case "adsdist":
                List<AdChecking> video = new List<AdChecking>();
                List<AdChecking> inter = new List<AdChecking>();
                List<AdChecking> banner = new List<AdChecking>();
                AdChecking[] adCheck = JsonConvert.DeserializeObject<AdChecking[]>(data);
                // Sorts entries by typeName into banner, interstitial and video lists; other type
                // names are dropped.
                for (int i = 0; i < adCheck.Length; i++)
                {
                    if (adCheck[i].typeName == "Banner")
                    {
                        banner.Add(adCheck[i]);
                    }
                    else if (adCheck[i].typeName == "Interstitial")
                    {
                        inter.Add(adCheck[i]);
                    }
                    else if (adCheck[i].typeName == "Video")
                    {
                        video.Add(adCheck[i]);
                    }
                }
                Constants.AD_LISTS = new AdShowList(banner, inter, video);
                break;
            case "admed":
                List<Mediation> mediationLists = JsonConvert.DeserializeObject<List<Mediation>>(data);
                if (OnAdMediationInfoReturned != null)
                {
                    OnAdMediationInfoReturned.Invoke(mediationLists);
                }
                break;
            case "events":
                GameEvent[] gameEvents = JsonConvert.DeserializeObject<GameEvent[]>(data);
                // The ticket event table is rebuilt from scratch, and the named events also set
                // their constants. For example, a "user_referral" credit of 25 sets
                // INVITE_TICKET_AMOUNT to 25, which UpdateRefTicket later adds.
                TicketEvent.Events = new Dictionary<string, long>();
                for (int i = 0; i < gameEvents.Length; i++)
                {
                    if (gameEvents[i].name == "AdVideoWatch-Daily-Display")
                    {
                        Constants.VIDEO_TO_WATCH = (int)gameEvents[i].credit;
                    }
                    if (gameEvents[i].name == "DeviceRefUsed")
                    {
                        // Only the exact description "true" marks the device as having used a
                        // referral; any other text clears it.
                        Constants.IS_REF_DEVICE_USED = gameEvents[i].description == "true" ? true : false;
                    }
                    if (gameEvents[i].name == "user_referral")
                    {
                        Constants.INVITE_TICKET_AMOUNT = (int)gameEvents[i].credit;
                    }

                    if (gameEvents[i].name == "user_bonus_sp01")
                    {
                        ExclusiveConstants.APP_BONUS_CREDIT = (int)gameEvents[i].credit;
                    }
                    // Dictionary.Add throws on a repeated name. The first credit is kept, and the
                    // error is reported through SecondaryBackup instead of stopping the loop.
                    try
                    {
                        TicketEvent.Events.Add(gameEvents[i].name, gameEvents[i].credit);
                    }
                    catch (Exception e)
                    {
                        string log = "Version=2.9.3|Platform=" + Constants.OS + "|Error Message=" + e.Message + "|Stack Trace=" + e.StackTrace;
                        Instance.SecondaryBackup(log);
                    }
                }
                break;
            case "user":
                try
                {
                    // Expects an array of at least three parts in this order: user, referral and
                    // daily info. A short array or bad JSON lands in the catch and raises
                    // OnUserInfoFailed.
                    object[] userParts = JsonConvert.DeserializeObject<object[]>(data);
                    UserInfo userInfo = JsonConvert.DeserializeObject<UserInfo>(userParts[0].ToString());
                    UserRefInfo refInfo = JsonConvert.DeserializeObject<UserRefInfo>(userParts[1].ToString());
                    UserDailyInfo dailyInfo = JsonConvert.DeserializeObject<UserDailyInfo>(userParts[2].ToString());
                    string lastUpdate = userInfo.lastUpdate;
                    // The server's last-update value is stored encrypted under "bt-lst" before the
                    // sync, so it is saved even if the sync then throws.
                    PlayerPrefs.SetString("bt-lst", Encryption.Encrypt(Constants.SECURITY_NAME_KEY, Constants.SECURITY_KEY, lastUpdate));
                    userInfo = PlatformSharedDataManager.Instance.SyncCurrentUserInfo(userInfo, refInfo, dailyInfo);

                    if (OnUserInfoSucceed != null)
                    {
                        OnUserInfoSucceed.Invoke(userInfo, refInfo, dailyInfo);
                    }
                }
                catch (Exception e)
                {
                    PlatformDebugConsole.Print("Error = " + e.Message + ", " + e.StackTrace);
                    if (OnUserInfoFailed != null)
                    {
                        OnUserInfoFailed.Invoke();
                    }
                }
                break;
            case "countdown":
                TimeToDraw[] drawTime = JsonConvert.DeserializeObject<TimeToDraw[]>(data);
                TimeToDraw timeToDraw = null;
                // An empty countdown list becomes a placeholder with both second counts at -1.
                // That leaves the saved draw date alone and turns the announcement off.
                if (drawTime.Length > 0)
                {
                    timeToDraw = drawTime[0];
                }
                else
                {
                    timeToDraw = new TimeToDraw(string.Empty, string.Empty, -1L, -1L);
                }
                Constants.TIME_TO_DRAW = timeToDraw;
                string defaultEventDateEnc = Encryption.Encrypt(Constants.SECURITY_NAME_KEY, Constants.SECURITY_KEY, string.Empty);
                string localEventDateEnc = PlayerPrefs.GetString("lsdd", defaultEventDateEnc);
                string localEventDateStrDec = Encryption.Decrypt(Constants.SECURITY_NAME_KEY, Constants.SECURITY_KEY, localEventDateEnc);
                bool canUpdateEventDateCount = true;
                // SCHEDULED_DRAW_DATE starts at the Unix epoch and takes the decrypted "lsdd" date
                // when one is stored. When nothing is stored, the encrypted empty string is read
                // as the default.
                Constants.SCHEDULED_DRAW_DATE = new DateTime(1970, 1, 1);
                if (localEventDateStrDec != string.Empty)
                {
                    DateTime dt = DateTime.Parse(localEventDateStrDec);
                    Constants.SCHEDULED_DRAW_DATE = dt;
                }
                // The saved date is frozen for the first 900 seconds after it passes. A date 600
                // seconds in the past gives -600, which blocks the update; one 1200 seconds in the
                // past gives -1200, which allows it. A future date allows it too.
                if ((Constants.SCHEDULED_DRAW_DATE - DateTime.UtcNow).TotalSeconds < 0)
                {
                    if ((Constants.SCHEDULED_DRAW_DATE - DateTime.UtcNow).TotalSeconds > -900)
                    {
                        canUpdateEventDateCount = false;
                    }
                }
                if (Constants.TIME_TO_DRAW.timeLeftInSeconds > 0)
                {
                    // The server's remaining seconds are turned into an absolute UTC time.
                    DateTime compareDate = DateTime.UtcNow.AddSeconds(Constants.TIME_TO_DRAW.timeLeftInSeconds);
                    DateTime eventDate = new DateTime();
                    if (localEventDateStrDec != string.Empty)
                    {
                        DateTime localdate = DateTime.Parse(localEventDateStrDec);
                        //check date only
                        if (compareDate.Year > localdate.Year)
                        {
                            eventDate = compareDate;
                        }
                        else if (compareDate.Year == localdate.Year && compareDate.Month > localdate.Month)
                        {
                            eventDate = compareDate;
                        }
                        else if (compareDate.Year == localdate.Year && compareDate.Month == localdate.Month && compareDate.Day > localdate.Day)
                        {
                            eventDate = compareDate;
                        }
                        else if (compareDate.Date == localdate.Date)
                        {
                            eventDate = compareDate;
                        }
                        else
                        {
                            eventDate = localdate;
                        }
                    }
                    else
                    {
                        eventDate = compareDate;
                    }

                    if (canUpdateEventDateCount)
                    {
                        // Stored with the current culture's ToString, which is what DateTime.Parse
                        // reads back above.
                        string timeStampStr = eventDate.ToString();
                        string enc = Encryption.Encrypt(Constants.SECURITY_NAME_KEY, Constants.SECURITY_KEY, timeStampStr);
                        PlayerPrefs.SetString("lsdd", enc);
                        Constants.SCHEDULED_DRAW_DATE = eventDate;
                    }
                }

                // A negative time to the announcement turns it off. Any other value turns it on
                // and deletes the announcement trigger key, so the announcement can fire again.
                if (Constants.TIME_TO_DRAW.timeLeftInSecondsToAnnouncement < 0)
                {
                    Constants.IS_ANNOUNCEMENT = false;
                }
                else
                {
                    Constants.IS_ANNOUNCEMENT = true;
                    PlayerPrefs.DeleteKey("BigTimeAnnoucementTrigger");
                }

                if (OnCountDownSucceed != null)
                {
                    OnCountDownSucceed.Invoke();
                }
                break;
            case "summ":
                SetBooster(false, data);
                break;
            // Pots from the start bundle do not request the countdown; only the GET_ACTIVE_POT
            // reply does.
            case "pot":
                PotData[] pots = JsonConvert.DeserializeObject<PotData[]>(data);
                AddPot(pots, false);
                break;
            case "specialE":
                List<ChallengeDetails> lists = JsonConvert.DeserializeObject<List<ChallengeDetails>>(data);
                int receivedCount = lists.Count;
                // Challenges the server omits are added with default details. For example, if the
                // server returns 2 of these 15 names, 13 defaults are appended and the result has
                // 15 entries, plus any extra server entries.
                List<string> defaultEvents = new List<string>()
                {
                    "eid_1969-Challenge", "CrazyCrane-Challenge", "DynamicDash-Challenge",
                    "GustyGrove-Challenge", "PipeStripes-Challenge", "ChronoCombine-Challenge",
                    "CreationStation-Challenge", "GalacticGateways-Challenge", "RoverRanger-Challenge",
                    "SimpleStrider-Challenge", "DepthDodge-Challenge", "OuterOrbit-Challenge",
                    "TerraRova-Challenge", "ThrustVector-Challenge", "TotalRecall-Challenge",
                };
                for (int i = 0; i < receivedCount; i++)
                {

                    for (int j = 0; j < defaultEvents.Count; j++)
                    {
                        if (lists[i].eventName == defaultEvents[j])
                        {
                            // Removes one matching default and stops the inner loop, so each
                            // server entry cancels at most one default.
                            defaultEvents.RemoveAt(j);
                            break;
                        }
                    }
                }

                for (int j = 0; j < defaultEvents.Count; j++)
                {
                    ChallengeDetails cd = new ChallengeDetails();
                    cd.eventName = defaultEvents[j];
                    lists.Add(cd);
                }

                if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
                {
                    ChallengeDetails letsLeapChallenge = new ChallengeDetails();
                    letsLeapChallenge.eventName = "GameLetsLeap-Challenge";
                    // Only the entries the server sent are searched, so the added defaults cannot
                    // hide the LetsLeap challenge.
                    for (int i = 0; i < receivedCount; i++)
                    {
                        if (lists[i].eventName == letsLeapChallenge.eventName)
                        {
                            letsLeapChallenge.eventName = string.Empty;
                            break;
                        }
                    }
                    if (letsLeapChallenge.eventName != string.Empty && letsLeapChallenge.eventName != null)
                    {
                        lists.Add(letsLeapChallenge);
                    }
                }

                Dictionary<string, int> events = new Dictionary<string, int>();
                for (int i = 0; i < lists.Count; i++)
                {
                    // Dictionary.Add throws if the server sent the same event name twice; nothing
                    // here catches that.
                    events.Add(lists[i].eventName, lists[i].times);
                }
                lists.Clear();
                if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
                {
                    PlatformPanelManager.Instance.SetChallenge(events);
                }
                else
                {
                    SceneManager.Instance.SetChallenge(events);
                }

                events.Clear();
                break;
            case "charities":
                object[] result = JsonConvert.DeserializeObject<object[]>(data);
                // Applied only when the reply has exactly two parts, status then charity list. Any
                // other length leaves the charity constants as they were, but OnCharityDone still
                // fires.
                if (result.Length == 2)
                {
                    Constants.CHARITY_STATUS = JsonConvert.DeserializeObject<CharityStatus>(result[0].ToString());
                    CharityInfoData[] charityData = JsonConvert.DeserializeObject<CharityInfoData[]>(result[1].ToString());
                    int charityCount = charityData.Length;
                    // Caps the list at MAX_CHARITY. With a cap of 5 and 8 charities from the
                    // server, only the first 5 are kept; with 3, all 3 are kept.
                    if (charityData.Length < Constants.MAX_CHARITY)
                    {
                        charityCount = charityData.Length;
                    }
                    else if (charityData.Length > Constants.MAX_CHARITY)
                    {
                        charityCount = Constants.MAX_CHARITY;
                    }

                    List<CharityInfoData> temp = new List<CharityInfoData>();
                    Constants.MAX_CHARITY_TICKETS = 0;
                    for (int i = 0; i < charityCount; i++)
                    {
                        temp.Add(charityData[i]);
                        // The total is the sum of currentCredit over the kept charities only.
                        Constants.MAX_CHARITY_TICKETS += charityData[i].currentCredit;
                    }
                    Constants.CHARITY_DATA = temp.ToArray();
                    temp.Clear();
                }

                if (OnCharityDone != null)
                {
                    OnCharityDone.Invoke();
                }
                break;
        }
    }

    private void SetProductInformation(string data)
    {
        PlatformDebugConsole.Print("**** SetProductInformation = " + data);
        // The reply is parsed to a generic object and serialised back to text before the typed
        // parse.
        object productData = JsonConvert.DeserializeObject<object>(data);
        ProductInfo pInfo = JsonConvert.DeserializeObject<ProductInfo>(productData.ToString());
        ScoreManager.Instance.ScoreEventFactor = pInfo.scoreEventFactor;
        CheatCatchManager.Instance.SetLastKnownDBTime(pInfo.time);
        TalnetroAdsManager.Instance.SetAdListData(pInfo.talnetroAdIdData);
    }

    /// <summary>
    /// Sets the active booster from either an activation reply or a summary reply. An
    /// offline-activated booster, marked by a non-zero BigTimeOfflineBoosterCache, takes precedence
    /// over the server summary. The result is then written to PlayerPrefs and the offline cache.
    /// </summary>
    private void SetBooster(bool isActivate, string data)
    {
        Booster b = new Booster();
        if (isActivate)
        {
            SimpleActBooster actBooster = JsonConvert.DeserializeObject<SimpleActBooster>(data);
            b.Active = true;
            b.Type = Booster.GetTypeFromString(actBooster.boosterName);
            // The server gives expiry as seconds from now, which is turned into an absolute UTC
            // expiry time.
            b.ExpirationTime = DateTime.UtcNow.AddSeconds(actBooster.expiry);
            b.Influence = (int)actBooster.times;

            // The activation reply replaces any offline booster, so the offline marker is cleared
            // before the new type is written below.
            PlayerPrefs.DeleteKey("BigTimeOfflineBoosterCache");
        }
        else
        {
            BoosterType bType = (BoosterType)PlayerPrefs.GetInt("BigTimeOfflineBoosterCache", 0);
            if (bType == 0)
            {
                SimpleBooster simpleBooster = JsonConvert.DeserializeObject<SimpleBooster>(data);
                b.Active = true;
                b.Type = Booster.GetTypeFromString(simpleBooster.name);
                b.ExpirationTime = DateTime.UtcNow.AddSeconds(simpleBooster.expiry);
                b.Influence = (int)simpleBooster.times;
            }
            else
            {
                // Keeps the booster saved offline; it is null if the offline cache holds no
                // booster, which takes the delete branch below.
                b = OfflineCache.Instance.Data.ActiveBooster;
            }
        }
        BoosterManager.Instance.ActiveBooster = b;

        if (BoosterManager.Instance.ActiveBooster != null)
        {
            PlayerPrefs.SetInt("BigTimeOfflineBoosterCache", (int)BoosterManager.Instance.ActiveBooster.Type);
            OfflineCache.Instance.SaveBoosterOnly("bigtime-offline");
        }
        else
        {
            PlayerPrefs.DeleteKey("BigTimeOfflineBoosterCache");
            OfflineCache.Instance.SaveBoosterOnly("bigtime-offline");
        }
    }

    /// <summary>
    /// Replaces Pots.AllPots only when every entry parses. One bad targetDraw discards the whole
    /// batch and skips the follow-up requests. Draws are allowed and pots marked loaded even for an
    /// empty or bad batch.
    /// </summary>
    private void AddPot(PotData[] potData, bool callCountdown = false)
    {
        if (potData.Length != 0)
        {
            List<Pot> ps = new List<Pot>();
            bool hasException = false;
            for (int i = 0; i < potData.Length; i++)
            {
                Pot p = new Pot();
                p.Type = potData[i].type;
                p.PotId = potData[i].name;
                // Start and end sizes are both set to the maximum amount.
                p.StartSize = potData[i].potMaxAmount;
                p.EndSize = potData[i].potMaxAmount;

                // targetDraw must match "yyyy-MM-dd HH:mm:ss.f" exactly. The start time is the
                // draw time minus the cycle length, so a cycle of 7 days starts seven days before
                // the draw.
                if (DateTime.TryParseExact(potData[i].targetDraw, "yyyy-MM-dd HH:mm:ss.f", CultureInfo.InvariantCulture, DateTimeStyles.None, out p.EndTime))
                {
                    p.StartTime = p.EndTime.AddDays(-potData[i].nextDrawCyclePerDays);
                    ps.Add(p);
                }
                else
                {
                    hasException = true;
                    break;
                }
            }

            if (!hasException)
            {
                Pots.Instance.AllPots = ps.ToArray();
                ps.Clear();
                // The average ticket request is sent after every successful pot update; the
                // countdown request is sent only when callCountdown is set.
                GetAverageTicketAmt();
                if (callCountdown)
                {
                    GetCurrentCountDown();
                }
            }
        }

        Pots.Instance.AllowDraws = true;
        Constants.IS_POT_LOADED = true;
    }

    /// <summary>
    /// Builds the booster from the fixed offline expiry and influence tables for its type; expiry
    /// is measured from now in UTC.
    /// </summary>
    private void GetBoosterOffline(BoosterType type)
    {
        Booster b = new Booster();
        b.Active = true;
        b.Type = type;
        b.ExpirationTime = DateTime.UtcNow.AddSeconds(Booster.GetExpirationOffline(type));
        b.Influence = Booster.GetInfluenceOffline(type);

        BoosterManager.Instance.ActiveBooster = b;
        OfflineCache.Instance.SaveBoosterOnly("bigtime-offline");
    }

    /// <summary>
    /// Opens the email login panel in place in the main scene, otherwise switches to the main scene
    /// with that panel.
    /// </summary>
    private void ReturnToEmail()
    {
        if (ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == SCENE.MAIN || !ExclusiveConstants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene == SCENE.MAIN)
        {
            PanelManager.Instance.OpenPanel(PANEL.LOGIN_EMAIL);
        }
        else if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
        {
            PlatformPanelManager.Instance.SwitchScene(SCENE.MAIN, PANEL.LOGIN_EMAIL);
        }
        else
        {
            SceneManager.Instance.SwitchScene(SCENE.MAIN, PANEL.LOGIN_EMAIL);
        }
    }

    /// <summary>
    /// Same routing as ReturnToEmail, with the platform flag checked first and the login choice
    /// panel as the target.
    /// </summary>
    private void ReturnToLoginChoice()
    {
        PlatformDebugConsole.Print("ReturnToLoginChoice");
        if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
        {
            if (PlatformPanelManager.Instance.currentScene == SCENE.MAIN)
            {
                PanelManager.Instance.OpenPanel(PANEL.LOGIN_CHOICE);
            }
            else
            {
                PlatformPanelManager.Instance.SwitchScene(SCENE.MAIN, PANEL.LOGIN_CHOICE);
            }
        }
        else if (SceneManager.Instance.currentScene == SCENE.MAIN)
        {
            PanelManager.Instance.OpenPanel(PANEL.LOGIN_CHOICE);
        }
        else
        {
            SceneManager.Instance.SwitchScene(SCENE.MAIN, PANEL.LOGIN_CHOICE);
        }
    }

    /// <summary>
    /// Used when a guest account's login fails, so the guest is offered registration instead of the
    /// login choice.
    /// </summary>
    private void ReturnToRegisterChoice()
    {
        if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
        {
            if (PlatformPanelManager.Instance.currentScene == SCENE.MAIN)
            {
                PanelManager.Instance.OpenPanel(PANEL.REGISTER_CHOICE);
            }
            else
            {
                PlatformPanelManager.Instance.SwitchScene(SCENE.MAIN, PANEL.REGISTER_CHOICE);
            }
        }
        else if (SceneManager.Instance.currentScene == SCENE.MAIN)
        {
            PanelManager.Instance.OpenPanel(PANEL.REGISTER_CHOICE);
        }
        else
        {
            SceneManager.Instance.SwitchScene(SCENE.MAIN, PANEL.REGISTER_CHOICE);
        }
    }

    #endregion
}
