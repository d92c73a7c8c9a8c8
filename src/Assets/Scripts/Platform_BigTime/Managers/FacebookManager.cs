/*
 * Wraps the Facebook Unity SDK for login, feed sharing, friend invites and checking which
 * previously invited friends now show up in the player's friend list, and hands each outcome to
 * the rest of the game. Several SDK callbacks only store a result and raise a _isWaitingFor* flag,
 * and Update runs the follow-up on a later frame; init and login are pushed back one more end of
 * frame through WaitForFrame before their flags are raised. CheckFacebookInit, CallFBSwitch and
 * the token-expiry methods set _isSwitch, _needCache and _leaderCallback before InitFB starts the
 * chain, and DoAfterLogin reads them to pick where a successful login goes. Invited friend names
 * persist in PlayerPrefs as a comma-separated list that the installed-friends check later prunes.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using Newtonsoft.Json;
using SmartLocalization;

/// <summary>
/// Scene-persistent singleton component; pending flags and stored callbacks live on this one
/// instance, so two copies would split that state.
/// </summary>
public class FacebookManager : MonoBehaviour 
{

	//Private Variables
	bool _isTokenExpired;
	/// <summary>
	/// When true, a successful login calls SwitchUserToFacebook instead of LoginWithFacebook, and
	/// Cancel skips the forced logout; CallFBSwitch sets it and CheckFacebookInit clears it.
	/// </summary>
	bool _isSwitch;
    /// <summary>
    /// Passed to LoginWithFacebook after a successful login; cleared when login fails.
    /// </summary>
    bool _needCache;
    /// <summary>
    /// The _isWaitingFor* flags are raised by SDK callbacks and cleared by the matching follow-up
    /// that Update runs.
    /// </summary>
    bool _isWaitingForInit;
    bool _isWaitingForLogin;
    bool _isWaitingForInstall;
	bool _isWaitingForInvite;
    bool _isWaitingForShare;
    /// <summary>
    /// Facebook user ids of invited friends that were found; null means nothing could be checked.
    /// </summary>
    string[] _friendsInstall;
	bool _inviteSucceed;
    bool _shareSucceed;
    Action<bool> _shareCallback;
	/// <summary>
	/// One-shot hook: when set, a successful login or an offline check invokes it in place of the
	/// network login and then clears it.
	/// </summary>
	Action _leaderCallback; 

    /// <summary>
    /// Raised by OnApplicationPause so OpenFacebookPage can tell whether opening the app link took
    /// the player out of the game.
    /// </summary>
    bool _leftApp;
    bool _clickFBLike;

    Action<string[]> _installedFriendsCallback; //FB - Check invite registered
    Action<bool> _inviteCallback;

    /// <summary>
    /// Chooses whether APICallback sends requests to up to 50 random friends or opens the invite
    /// popup.
    /// </summary>
    bool _isInvite50;
    /// <summary>
    /// Static so outside code can poll it; Invite50Friends clears it and the error, cancel and
    /// finished-request paths set it back to true.
    /// </summary>
    public static bool IsInviteDone;


    //Monobehaviour Methods
    void Awake()
    { 
        _isTokenExpired = false;
        // Keeps pending flags and callbacks alive across scene loads, since SDK callbacks can
        // arrive after a scene change.
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Each follow-up clears its own flag before acting, so a raised flag fires its work exactly
    /// once.
    /// </summary>
    void Update()
    {
        //Detect Flags
        if(_isWaitingForInit)
        {
            DoAfterInit();
        }
        if(_isWaitingForLogin)
        {
            DoAfterLogin();
        }
        if (_isWaitingForInstall)
        {
            InstallFriendsCallback();
        }
        if (_isWaitingForInvite)
		{
			InviteCallback();
		}
		if (_isWaitingForShare)
		{
			ShareCallback();
		}
    }

    /// <summary>
    /// Yields one end of frame per count, then runs the callback; with frame 2 it waits two ends of
    /// frame, and with zero or less it runs the callback at once when the coroutine starts.
    /// </summary>
    IEnumerator WaitForFrame(Action callback = null, int frame = 1)
    {
        int frameCount = frame;

        while (frameCount > 0)
        {
            frameCount--;
            yield return new WaitForEndOfFrame();
        }

        if (callback != null)
        {
            callback();
        }
    }

    private static FacebookManager instance = null;
    /// <summary>
    /// Lazily finds an existing component in the scene or creates one on a new GameObject, whose
    /// Awake then marks it to survive scene loads.
    /// </summary>
    public static FacebookManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(FacebookManager)) as FacebookManager;

                if (instance == null)
                {
                    instance = new GameObject("FacebookManager").AddComponent<FacebookManager>();
                }
            }
            return instance;
        }
    }

    //Public Methods
    public bool isTokenExpiration
    {
        // While this is true, FBTokenExpiration and FBTokenExpirationLeader do nothing;
        // DoAfterLogin resets it.
        set{ _isTokenExpired = value; }
        get{ return _isTokenExpired; }
    }



    //Private Methods
    private void InitFB()
    {
        // Clears pending flags so a stale init or login follow-up from an earlier attempt cannot
        // run on top of this one.
        _isWaitingForInit = false;
        _isWaitingForLogin = false;

        if (!FB.IsInitialized)
        {
            // OnHideUnity is handed to the SDK so game time stops while its UI covers the game.
            FB.Init(OnInitComplete, OnHideUnity);
        }
        else
        {
            // Already initialized, so the follow-up runs synchronously with no frame delay.
            DoAfterInit();
        }
    }

    private void OnInitComplete()
    {
        // The follow-up is delayed to the end of the frame and then to the next Update through the
        // flag.
        StartCoroutine(WaitForFrame(DoneInit));
    }

    void DoneInit()
    {
        _isWaitingForInit = true;
    }

    /// <summary>
    /// ActivateApp is only called once the SDK reports it is initialized, and only then does login
    /// start.
    /// </summary>
    void DoAfterInit()
    {
        _isWaitingForInit = false;
        _isWaitingForLogin = false;

        if (FB.IsInitialized)
        {
            FB.ActivateApp();
            Login();
        }
        else
        {
            // Since this is user initiated, you want to let them know.

            Debug.Log("Facebook Init Failed");

        }
    }

    /// <summary>
    /// An existing session skips the SDK login dialog and is routed the same way DoAfterLogin
    /// routes a fresh login; otherwise the dialog is opened and its result comes back through
    /// FacebookLoginCallback.
    /// </summary>
    void Login()
    {
        if (FB.IsLoggedIn) //Promote
        {
            Handheld.StopActivityIndicator();
            
            if(_leaderCallback != null)
            {
                _leaderCallback.Invoke();
                _leaderCallback = null;
            }
            else
            {
                _leaderCallback = null;
                if(_isSwitch) //called from Facebook Connect
                {
                    NetworkCommunication.Instance.SwitchUserToFacebook();
                }
                else
                {
                    Debug.Log("FacebookManager _needCache = " + _needCache);
                    NetworkCommunication.Instance.LoginWithFacebook(_needCache);
                }
            }
        }
        else //Refresh token
        {
            Debug.Log("FacebookManager FB.LogInWithReadPermissions");
            // Asks for profile, email and friend list read permissions.
            FB.LogInWithReadPermissions(new List<string>() { "public_profile", "email", "user_friends" }, FacebookLoginCallback);
        }
    }

    void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            // Time scale 0 freezes time-based gameplay while the game is hidden and 1 resumes it.
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }

    /// <summary>
    /// The result object is ignored; DoAfterLogin decides success from FB.IsLoggedIn instead.
    /// </summary>
    void FacebookLoginCallback(IResult result)
    {
        StartCoroutine(WaitForFrame(DoneLogin));
    }

    void DoneLogin()
    {
        _isWaitingForLogin = true;
    }

    void DoAfterLogin()
    {
        _isWaitingForInit = false;
        _isWaitingForLogin = false;
        
        // Reset on every login outcome so a later token expiry can start a new reconnect.
        _isTokenExpired = false;

        if (FB.IsLoggedIn)
        {
            Handheld.StopActivityIndicator();
            
            if(_leaderCallback != null)
            {
                _leaderCallback.Invoke();
                _leaderCallback = null;
            }
            else
            {
                if(_isSwitch) //called from Facebook Connect
                {
                    NetworkCommunication.Instance.SwitchUserToFacebook();
                }
                else
                {
                    NetworkCommunication.Instance.LoginWithFacebook(_needCache);
                }
            }
        }
        else
        {
            // A failed or cancelled login drops the cache request and the leader hook before
            // showing the cancel message.
            _needCache = false;
            _leaderCallback = null;
            DoLogout(); //Perform Regular logout flow
        }
    }

    void DoLogout()
    {
        Handheld.StopActivityIndicator();
        // False selects the login-cancelled message rather than the generic error dialog.
        ForceLogout(false);
    }

    /// <summary>
    /// Both branches hide the loader, show a one-button dialog and call Cancel when it is closed;
    /// only the non-error branch reports a "Cancelled" analytics event.
    /// </summary>
    void ForceLogout(bool isError = true)
    {
        ForegroundManager.Instance.HideLoader();
        if(isError)
        {
            ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG,Constants.GetSimpleInfo("err_problem"),
                                                        null,null,(string data)=>
            {
                Cancel();
            });
            
        }
        else
        {
            string message = LanguageManager.Instance.GetTextValue("TALNETRO.Text.LoginCancel");

            Analytics.CustomEvent("Facebook User Login Status", new Dictionary<string, object>
            {
                { "Status", "Cancelled"},
            });

            ForegroundManager.Instance.OpenPopup1Btn(POPUP.SIMPLE_DIALOG,message,
                                                    "Info",
                                                    "Ok",
                                                    (string data) =>
            {   
                Cancel();
            });
        }
    }

    /// <summary>
    /// Forces a network logout only when this is not an account switch and the main scene is
    /// current; which manager knows the scene depends on SINGLE_GAME_PLATFORM. It returns to the
    /// last panel, or to LOGIN_CHOICE when none was recorded.
    /// </summary>
    void Cancel()
    {
        if (!_isSwitch)
        {
            if ((ExclusiveConstants.SINGLE_GAME_PLATFORM == true && PlatformPanelManager.Instance.currentScene == SCENE.MAIN) ||
                (ExclusiveConstants.SINGLE_GAME_PLATFORM == false && SceneManager.Instance.currentScene == SCENE.MAIN))
            {
                if (PanelManager.Instance.lastType == PANEL.NONE)
                {
                    NetworkCommunication.Instance.ForceLogout(PANEL.LOGIN_CHOICE);
                }
                else
                {
                    NetworkCommunication.Instance.ForceLogout(PanelManager.Instance.lastType);
                }
            }
        }
    }



    //Checker
    public void CheckFacebookInit(bool isCache = false)
    {
        // Loader choice: with no panel open, ShowLoader gets true in the game scene and false
        // elsewhere; any other panel gets true, and the GAMEOVER panel gets no loader.
        if (PanelManager.Instance.type == PANEL.NONE)
        {
            if (ExclusiveConstants.SINGLE_GAME_PLATFORM == true && PlatformPanelManager.Instance.currentScene == SCENE.GAME ||
                ExclusiveConstants.SINGLE_GAME_PLATFORM == false && SceneManager.Instance.currentScene == SCENE.GAME)
            {
                ForegroundManager.Instance.ShowLoader(true);
            }
            else
            {
                ForegroundManager.Instance.ShowLoader(false);
            }
        }
        else if (PanelManager.Instance.type != PANEL.GAMEOVER)
        {
            ForegroundManager.Instance.ShowLoader(true);
        }

        // Offline: the leader hook runs immediately and is cleared, then connectivity is checked
        // again through CheckConnectionWithCallback with 1.0f.
        if (NetworkCommunication.Instance.isOnline == false)
        {
            
            if(_leaderCallback != null)
            {
                _leaderCallback.Invoke();
                _leaderCallback = null;
            }

            
            NetworkCommunication.Instance.CheckConnectionWithCallback(() =>
            {
                if (NetworkCommunication.Instance.isOnline == false)
                {
                    // The hook was cleared above, so this branch is taken unless something set a
                    // new one in the meantime.
                    if(_leaderCallback == null)
                    {
                        if(isCache)
                        {
                            // A cached login goes ahead through LoginWithFacebook even while still
                            // offline.
                            NetworkCommunication.Instance.LoginWithFacebook(isCache);
                        }
                        else
                        {
                            ForegroundManager.Instance.OpenPopupSpecial(POPUP.NO_INTERNET,Constants.GetSpecialInfo("no_internet"),null,null,
                                                                        (string type)=>
                            {
                                if ((ExclusiveConstants.SINGLE_GAME_PLATFORM == true && PlatformPanelManager.Instance.currentScene == SCENE.MAIN) ||
                                    (ExclusiveConstants.SINGLE_GAME_PLATFORM == false && SceneManager.Instance.currentScene == SCENE.MAIN))
                                {
                                    // Closing the no-internet popup leads to the login choice
                                    // panel, switching to the main scene first if needed.
                                    PanelManager.Instance.OpenPanel(PANEL.LOGIN_CHOICE);
                                }
                                else
                                {
                                    if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
                                    {
                                        PlatformPanelManager.Instance.SwitchScene(SCENE.MAIN, PANEL.LOGIN_CHOICE);
                                    }
                                    else
                                    {
                                        SceneManager.Instance.SwitchScene(SCENE.MAIN, PANEL.LOGIN_CHOICE);
                                    }
                                }
                            });
                        }
                    }
                    
                }
                else
                {
                    // Back online, so this continues exactly like the online branch below.
                    _needCache = isCache;
                    _isSwitch = false;
                    InitFB();
                }
            }, 1.0f);
            
        }
        else
        {
            _needCache = isCache;
            _isSwitch = false;
            InitFB();
        }
    }

	/// <summary>
	/// Starts the chain as an account switch, with no loader and no connectivity check.
	/// </summary>
	public void CallFBSwitch()
	{
		Debug.Log("CallFBSwitch");
		_isSwitch = true;
		InitFB();
	}
    
	/// <summary>
	/// The guard means only the first expiry starts a reconnect until DoAfterLogin resets the flag;
	/// the reconnect always asks for a cached login.
	/// </summary>
	public void FBTokenExpiration(bool isSwitch = false)
	{
		if (!_isTokenExpired)
		{
			_isSwitch = isSwitch;
			_isTokenExpired = true;
            _leaderCallback = null;
			CheckFacebookInit(true);
		}
	}

	/// <summary>
	/// Same as FBTokenExpiration but always a normal login, and the callback runs in place of the
	/// network login on success or when offline.
	/// </summary>
	public void FBTokenExpirationLeader(Action callback = null)
	{
        if (!_isTokenExpired)
        {
            _isTokenExpired = true;
            _leaderCallback = callback;
            CheckFacebookInit(true);
            
        }
	}

    public void CallFBLogout()
    {
        if (FB.IsLoggedIn)
        {
            Debug.Log("FB Logout");
            FB.LogOut();
        }
    }

    
    /// <summary>
    /// Opens the app deep link when the given package is installed, otherwise the web page, and
    /// marks the click for a later credit.
    /// </summary>
    public void LikeUsOnFacebook()
	{
        _clickFBLike = true;

        if (checkPackageAppIsPresent("com.facebook.katana"))
        {
            Application.OpenURL("fb://profile/822667604430265");
        }
        else
        {
            Application.OpenURL("https://www.facebook.com/BigTimeApp/");
        }
	}

	/// <summary>
	/// Tries the app link, waits one second and uses _leftApp to see whether the game was paused;
	/// if not, it falls back to the web page. Either way one credit is added at most, and only if
	/// _clickFBLike was set.
	/// </summary>
	IEnumerator OpenFacebookPage()
	{
		_leftApp = false;

		Application.OpenURL("fb://profile/822667604430265");
		yield return new WaitForSeconds(1f);

		if(_leftApp)
		{
			_leftApp=false;

			if(_clickFBLike)
			{
				_clickFBLike = false;
				ScoreManager.Instance.AddCredit("AdMediation","AdMediation-LikeUsOnFB",1);
			}
			
		}
		else
		{
			Application.OpenURL("https://www.facebook.com/BigTimeApp/");
            yield return new WaitForSeconds(1f);
            
            _leftApp = false;
            if (_clickFBLike)
            {
                _clickFBLike = false;
                ScoreManager.Instance.AddCredit("AdMediation", "AdMediation-LikeUsOnFB", 1);
            }
		}

	}

	void OnApplicationPause(bool paused)
	{
		if(paused)
		{
			// Only pauses are recorded; resuming does not clear the flag.
			_leftApp = true;
		}
	}

    /// <summary>
    /// Walks the installed package list through Android's PackageManager via the JNI bridge and
    /// returns true on an exact, case-sensitive match; AndroidJavaClass only works on the Android
    /// player.
    /// </summary>
    bool checkPackageAppIsPresent(string package)
    {
        AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject pm = ca.Call<AndroidJavaObject>("getPackageManager");
        AndroidJavaObject list = pm.Call<AndroidJavaObject>("getInstalledPackages",0);
        int packageCount = list.Call<int>("size");
        for (int i = 0; i < packageCount; i++) {
            AndroidJavaObject ai = list.Call<AndroidJavaObject>("get",i);
            string packName = ai.Get<string>("packageName");
            if (packName.CompareTo(package)==0) {
                return true;
            }
        }
        return false;
    }

    public void ShareUsOnFacebook(string pictureURL = "https://www.gamestudio.example/s/img/share_image.jpg", string bigText = "Play FREE GAMES for a chance to WIN WEEKLY CASH!", string smallText = "Big Time - Play. Earn. Win!", string linkURL = "https://www.gamestudio.example/wgw/rO")
    {
        // Sharing needs the stored Facebook-user flag to equal 1; otherwise a connect-to-Facebook
        // dialog is shown.
        if (PlayerPrefs.GetInt("BigTimeFacebookUser") == 1)
        {
            if (NetworkCommunication.Instance.isOnline && FB.IsLoggedIn)
            {
                // The Uri constructor throws on a malformed address, so both URL arguments must be
                // absolute.
                Uri URL = new Uri(linkURL);
                Uri PictureURL = new Uri(pictureURL);
                FB.FeedShare(string.Empty, URL, bigText, smallText, string.Empty, PictureURL, string.Empty, null);
            }
            else
            {
                ForegroundManager.Instance.OpenPopupSpecial(POPUP.NO_INTERNET, Constants.GetSpecialInfo("no_internet"));
            }
        }
        else
        {
            string message = LanguageManager.Instance.GetTextValue("TALNETRO.Text.FBShare");
            string header = LanguageManager.Instance.GetTextValue("TALNETRO.Header.ConnectFB");
            ForegroundManager.Instance.OpenPopup1Btn(POPUP.SIMPLE_DIALOG, message, header, "Ok");
        }
    }

    /// <summary>
    /// The callback is stored only on the branch that issues the share; the offline and
    /// not-connected branches never invoke it.
    /// </summary>
    public void ShareUsOnFBWithCallBack(string pictureURL = "https://www.gamestudio.example/s/img/share_image.jpg", Action<bool> callback = null, string bigText = "Play FREE GAMES for a chance to WIN WEEKLY CASH!", string smallText = "Big Time - Play. Earn. Win!", string linkURL = "https://www.gamestudio.example/wgw/rO")
    {
        if (PlayerPrefs.GetInt("BigTimeFacebookUser") == 1)
        {
            if (NetworkCommunication.Instance.isOnline && FB.IsLoggedIn)
            {
                _shareCallback = callback;

                Uri URL = new Uri(linkURL);
                Uri PictureURL = new Uri(pictureURL);
                FB.FeedShare(string.Empty, URL, bigText, smallText, string.Empty, PictureURL, string.Empty, FacebookShareCallback);
            }
            else
            {
                ForegroundManager.Instance.OpenPopupSpecial(POPUP.NO_INTERNET, Constants.GetSpecialInfo("no_internet"));
            }
        }
        else
        {
            _shareCallback = null;
            string message = LanguageManager.Instance.GetTextValue("TALNETRO.Text.FBShare");
            string header = LanguageManager.Instance.GetTextValue("TALNETRO.Header.ConnectFB");
            ForegroundManager.Instance.OpenPopup1Btn(POPUP.SIMPLE_DIALOG, message, header, "Ok");
        }
    }

    /// <summary>
    /// Null, error, cancelled and empty results all report failure through the flag, so the stored
    /// callback runs on the next Update.
    /// </summary>
    void FacebookShareCallback(IResult result)
    {
        if (result == null)
        {
            _shareSucceed = false;
            _isWaitingForShare = true;
        }
        else if (!string.IsNullOrEmpty(result.Error))
        {
            _shareSucceed = false;
            _isWaitingForShare = true;
        }
        else if (result.Cancelled)
        {
            _shareSucceed = false;
            _isWaitingForShare = true;
        }
        else if (!string.IsNullOrEmpty(result.RawResult))
        {
            // A raw result such as {"cancelled":"True"} matches after ToLower, calls the callback
            // with false at once and returns without raising the flag; any other content counts as
            // success.
            var dict = JsonConvert.DeserializeObject<Dictionary<string, object>>(result.RawResult);

            foreach (KeyValuePair<string, object> item in dict)
            {
                switch (item.Key)
                {
                    case "cancelled":
                        if (item.Value.ToString().ToLower() == "true")
                        {
                            if (_shareCallback != null)
                            {
                                _shareCallback(false);
                            }
                            return;
                        }
                        break;
                }
            }

            _shareSucceed = true;
            _isWaitingForShare = true;
        }
        else
        {
            _shareSucceed = false;
            _isWaitingForShare = true;
        }
    }

    void ShareCallback()
    { 
    	// The callback is not cleared here, so it stays stored until a later share replaces it.
    	_isWaitingForShare = false;
        if (_shareCallback != null)
        {
            _shareCallback(_shareSucceed);
        }
    }
        

    public void CheckInstalledFriends(Action<string[]> callback)//FB - Check invite registered
    {
        // Every path below delivers through the flag, so the callback runs from Update and never
        // inside this call.
        _installedFriendsCallback = callback;

        string friendsName = PlayerPrefs.GetString("BigTimeFacebookInvite", string.Empty);
        // With no stored invite list there is nothing to match, so null is delivered.
        if (friendsName == string.Empty)
        {
            _friendsInstall = null;
            _isWaitingForInstall = true;
        }
        else
        {
            if (FB.IsLoggedIn && PlayerPrefs.GetInt("BigTimeFacebookUser") == 1)
            {
                // Fetches the friend list; entries whose names match stored invite names count as
                // installed.
                FB.API("/me/friends", HttpMethod.GET, APIInstalledCallback);
            }
            else
            {
                _friendsInstall = null;
                _isWaitingForInstall = true;
            }
        }
    }

    void APIInstalledCallback(IResult result)//FB - Check invite registered
    {
        if (result == null)
        {
            _friendsInstall = null;
            _isWaitingForInstall = true;
        }
        else if (!string.IsNullOrEmpty(result.Error))
        {
            _friendsInstall = null;
            _isWaitingForInstall = true;
        }
        else if (result.Cancelled)
        {
            _friendsInstall = null;
            _isWaitingForInstall = true;
        }
        else if (!string.IsNullOrEmpty(result.RawResult))
        {
            string friendsName = PlayerPrefs.GetString("BigTimeFacebookInvite", string.Empty);
            // The stored names are split on commas, so a name containing a comma would be split
            // into two entries.
            string[] invitedFriends = friendsName.Split(',');

            List<string> friendsInstalled = new List<string>();
            // Starts as every invited name; matched names are removed, leaving the friends still
            // not found.
            List<string> deleteFriends = new List<string>(invitedFriends);

            try
            {
                Dictionary<string, object> dict = Facebook.MiniJSON.Json.Deserialize(result.RawResult) as Dictionary<string, object>;
                object valueData = 0;
                if (dict.TryGetValue("data", out valueData))
                {

                    List<object> friendsData = (List<object>)valueData;

                    for (int i = 0; i < friendsData.Count; i++)
                    {
                        string friendName = ((Dictionary<string, object>)friendsData[i])["name"].ToString();
                        string userId = ((Dictionary<string, object>)friendsData[i])["id"].ToString();

                        // Only the first 50 stored names are compared; with 60 stored names, names
                        // 51 to 60 are never matched and stay in the list.
                        int maxLength = invitedFriends.Length;
                        if (maxLength > 50)
                        {
                            maxLength = 50;
                        }

                        for (int j = 0; j < maxLength; j++)
                        {
                            // Case-insensitive match; a name stored twice adds the id once per
                            // match and Remove takes out one copy per match.
                            if (friendName.ToLower() == invitedFriends[j].ToLower())
                            {
                                deleteFriends.Remove(invitedFriends[j]);
                                friendsInstalled.Add(userId);
                            }
                        }
                    }

                    //Clean up
                    string updateFriends = string.Empty;
                    if (deleteFriends.Count > 0)
                    {
                        for (int i = 0; i < deleteFriends.Count; i++)
                        {
                            // Comma-wrapped search skips duplicates; for [Ann, Bob, Ann] this
                            // builds "Ann,Bob," and the trailing comma is then removed to give
                            // "Ann,Bob".
                            if (("," + updateFriends).IndexOf("," + deleteFriends[i] + ",") == -1)
                            {
                                updateFriends += deleteFriends[i] + ",";
                            }
                        }
                        if (updateFriends.Length > 0)
                        {
                            updateFriends = updateFriends.Remove(updateFriends.Length - 1, 1);
                        }

                        PlayerPrefs.SetString("BigTimeFacebookInvite", updateFriends);
                    }
                    else
                    {
                        // Everyone was found, so the key is removed and the next check returns
                        // null straight away.
                        PlayerPrefs.DeleteKey("BigTimeFacebookInvite");
                    }

                    // Set only when the response has a "data" entry.
                    _friendsInstall = friendsInstalled.ToArray();
                    _isWaitingForInstall = true;
                    friendsInstalled.Clear();
                }
            }
            catch (Exception)
            {
                // Any parse or cast failure, such as a friend without a "name" field, delivers
                // null.
                _friendsInstall = null;
                _isWaitingForInstall = true;
            }
        }
        else
        {
            _friendsInstall = null;
            _isWaitingForInstall = true;
        }
    }

    /// <summary>
    /// The installed-friends callback is kept after use, like the share callback.
    /// </summary>
    void InstallFriendsCallback()
    {
        _isWaitingForInstall = false;
        if (_installedFriendsCallback != null)
        {
            _installedFriendsCallback(_friendsInstall);
        }
    }
	
	//FB - Invite 50 Registered
	
	public void Invite50Friends()
	{
		// Cleared before the request so pollers wait until one of the end paths sets it back.
		IsInviteDone = false;
		InviteYourFriends(true);
	}

    public void InviteYourFriendsAction()
    { 
        InviteYourFriends();
    }

	public void InviteYourFriends(bool isInvite50 = false)
    {

        _isInvite50 = isInvite50;

        // Only used as the analytics label for this invite.
        string invitePath = isInvite50 ? "Invite50Facebook" : "InviteFacebook";


        if (FB.IsLoggedIn && PlayerPrefs.GetInt("BigTimeFacebookUser") == 1)
		{
            Analytics.CustomEvent("Free Stuff", new Dictionary<string, object>
            {
                { "Type","Offer" },
                { "Action",invitePath }
            });

            
            // The loader stays up until APICallback hides it on the paths that do so.
            FB.API("/me/invitable_friends", HttpMethod.GET, APICallback);
			ForegroundManager.Instance.ShowLoader(true);
		}
		else
		{
            IsInviteDone = true;
            string message = LanguageManager.Instance.GetTextValue("TALNETRO.Text.FBShare");
			string header = LanguageManager.Instance.GetTextValue("TALNETRO.Header.ConnectFB");
			ForegroundManager.Instance.OpenPopup1Btn(POPUP.SIMPLE_DIALOG, message, header, "Ok");
		}
	}

	/// <summary>
	/// Rebuilds PopupInvite.Friends from the invitable-friends response, then either sends requests
	/// to up to 50 of them or opens the invite popup.
	/// </summary>
	void APICallback(IResult result)
	{
		if (result == null)
		{
            ForegroundManager.Instance.HideLoader();
            IsInviteDone = true;
            return;
        }

		if (!string.IsNullOrEmpty(result.Error))
		{
			ForegroundManager.Instance.HideLoader();
			IsInviteDone = true;
		}
		else if (result.Cancelled)
		{
			ForegroundManager.Instance.HideLoader();
			IsInviteDone = true;
		}
		else if (!string.IsNullOrEmpty(result.RawResult))
		{
			try
			{
				Dictionary<string, object> dict = Facebook.MiniJSON.Json.Deserialize(result.RawResult) as Dictionary<string, object>;
				object valueData = 0;
				if (dict.TryGetValue("data", out valueData))
				{
					
					List<object> friendsData = (List<object>)valueData;
					
					// A new list is assigned each call, so earlier results are dropped.
					PopupInvite.Friends = new List<LanlaTix.FacebookFriend>();
			        for (int i = 0; i < friendsData.Count; i++)
			        {
						LanlaTix.FacebookFriend friend;
                        friend = new LanlaTix.FacebookFriend();
                        friend.name = ((Dictionary<string,object>)friendsData[i])["name"].ToString();
	                    friend.id = ((Dictionary<string,object>)friendsData[i])["id"].ToString();
						// Every friend gets the placeholder "@" as email.
						friend.email = "@";

						// The picture address sits at picture.data.url; a friend without a picture
						// entry makes the lookup throw, and the catch below ends the flow.
						Dictionary<string, object> objData = (((Dictionary<string,object>)friendsData[i])["picture"]) as Dictionary<string,object>;
						object valuePic = 0;
						if (objData.TryGetValue("data",out valuePic))
						{
							friend.picture = ((Dictionary<string,object>)valuePic)["url"].ToString();
						}

						PopupInvite.Friends.Add(friend);
			        }

					if (_isInvite50)
					{
						
						// Shuffling before taking the first entries picks a random subset: with
						// 120 friends, 50 random ones; with 7, all of them.
						TALNETRO.Utilities.ShuffleFast<LanlaTix.FacebookFriend>(PopupInvite.Friends);
						
						string message = PlayerProfile.FirstName +" invited you to play Big Time";
						
						string friendsName = string.Empty;
						string friendsEmail = string.Empty;

						int length = Mathf.Min(PopupInvite.Friends.Count,50);
						string[] userIds = new string[length];

						for (int i = 0; i < length; i++)
						{
							userIds[i] = PopupInvite.Friends[i].id;
							friendsName += PopupInvite.Friends[i].name + ",";
							// Each email becomes "$&$@$&$-" and entries are joined by commas,
							// keeping indexes aligned with friendsName for GetSendingString.
							friendsEmail += "$&$" + PopupInvite.Friends[i].email + "$&$-,";
						}

						// With no friends both strings are empty, so Remove throws, and the catch
						// hides the loader and marks the invite done.
						friendsName = friendsName.Remove(friendsName.Length - 1, 1);
						friendsEmail = friendsEmail.Remove(friendsEmail.Length - 1, 1);
						
						ForegroundManager.Instance.HideLoader();

						SendInviteFriends(userIds,(bool success)=>
						{
							IsInviteDone = true;
							
							if (success)
							{
                                // On a sent request the stored invite list is overwritten with
                                // this batch of names and the referral string is queued.
                                PlayerPrefs.SetString("BigTimeFacebookInvite", friendsName);
                                string sendingString = GetSendingString(friendsName, friendsEmail);
								NetworkCommunication.Instance.AddPendingReferral(sendingString);
							}
						}, message);
					}
					else
					{
						// The popup opens only after PopupInvite.Friends has been filled.
						ForegroundManager.Instance.OpenStaticPopup(POPUP.INVITE_FRIENDS,null);
					}
				}
			}
			catch(Exception)
			{
				ForegroundManager.Instance.HideLoader();
				IsInviteDone = true;
			}
		}
		else
		{
			ForegroundManager.Instance.HideLoader();
			IsInviteDone = true;
		}
	}

	/// <summary>
	/// Pairs each comma-separated name with the email at the same index, splitting the name on
	/// spaces: one word gives "first|email", two give "first|last" plus email, and three or more
	/// keep only the first three words. Entries end with "|" and the final one is trimmed; "Ann
	/// Lee,Bo" with two "$&amp;$@$&amp;$-" emails gives
	/// "Ann|Lee$&amp;$@$&amp;$-|Bo|$&amp;$@$&amp;$-". There must be at least as many emails as
	/// names.
	/// </summary>
	public string GetSendingString(string friends,string emails)
    {
    	string[] name = friends.Split(',');
    	string[] email = emails.Split(',');

    	string result = string.Empty;

    	for(int i=0; i<name.Length; i++)
    	{
    		string[] splitName = name[i].Split(' ');

    		if(splitName.Length == 2)
    		{
    			result += splitName[0] + "|" + splitName[1] + email[i] + "|";
    		}
    		else if(splitName.Length > 2)
    		{
    			result += splitName[0] + "|" + splitName[1] +' '+ splitName[2] + email[i] + "|";
    		}
    		else
			{
				result += splitName[0] + "|" + email[i] + "|";
			}
    	}

    	result = result.Substring(0,result.Length-1);

    	return result;
    }

    public void SendInviteFriends(string[] ids,Action<bool> inviteCallback = null, string msg = "Big Time - Play. Earn. Win!")
	{

		// Stored before the login check; the not-connected branch shows a dialog and never calls
		// it.
		_inviteCallback = inviteCallback;
		
        if (FB.IsLoggedIn && PlayerPrefs.GetInt("BigTimeFacebookUser") == 1)
        {
			// Arguments follow the SDK order: message, recipients, filters, excluded ids, maximum
			// recipients, data, title and callback.
			FB.AppRequest(msg,
     		              ids.ToList(), 
     		              null, 
     		              null, 
     		              0, 
     		              string.Empty,
     		              "Try Big Time for your chance to win real cash!",
     		              AppRequestCallback);
		}
		else
		{
			string message = LanguageManager.Instance.GetTextValue("TALNETRO.Text.FBShare");
			string header = LanguageManager.Instance.GetTextValue("TALNETRO.Header.ConnectFB");
			ForegroundManager.Instance.OpenPopup1Btn(POPUP.SIMPLE_DIALOG, message, header, "Ok");
		}
	}
	
	/// <summary>
	/// Any failure, and any response carrying a "cancelled" key whatever its value, reports false;
	/// a "request" key counts as sent.
	/// </summary>
	void AppRequestCallback(IResult result)
	{
		if (result == null)
		{
			_inviteSucceed = false;
			_isWaitingForInvite = true;
		}
		else if (!string.IsNullOrEmpty(result.Error))
		{
			_inviteSucceed = false;
			_isWaitingForInvite = true;
		}
		else if (result.Cancelled)
		{
			_inviteSucceed = false;
			_isWaitingForInvite = true;
		}
		else if (!string.IsNullOrEmpty(result.RawResult))
		{
			Dictionary<string, object> dict = Facebook.MiniJSON.Json.Deserialize(result.RawResult) as Dictionary<string, object>;
			object valueData =0;
			if (dict.TryGetValue("cancelled",out valueData))
			{
				_inviteSucceed = false;
				_isWaitingForInvite = true;
			}
			else if(dict.TryGetValue("request",out valueData))
			{
				// A sent request resets the invite limit to 10 and saves it to PlayerPrefs.
				Constants.INVITE_LIMIT = 10;
				PlayerPrefs.SetInt("BigTimeFacebookInviteLimit", Constants.INVITE_LIMIT);
				_inviteSucceed = true;
				_isWaitingForInvite = true;
			}
			else //User Failes
			{
				_inviteSucceed = false;
				_isWaitingForInvite = true;
			}
		}
		else
		{
			_inviteSucceed = false;
			_isWaitingForInvite = true;
		}
	}
	
	void InviteCallback()
	{ 
    	// Like the other deferred callbacks, the invite callback is not cleared after it runs.
    	_isWaitingForInvite = false;
        if (_inviteCallback != null)
        {
            _inviteCallback(_inviteSucceed);
        }
    }

}
