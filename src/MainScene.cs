/*
 * Drives start-up login and connection handling for the menu scene. On Start, it either opens a
 * panel requested through toPanel using the stored user ID and access token, or falls back to
 * AutoLogin. AutoLogin picks guest, Facebook or email login from saved preferences, passing the
 * offline flag when the network is down, or it opens the login choice or agreement panel. When the
 * network layer reports that login has finished, it submits queued score data, refreshes the
 * ticket strip and routes to the first tutorial or to game selection. If the connection drops
 * while no panel is open, a popup appears whose callback forces a logout to a panel chosen from
 * the login type.
 */
using UnityEngine;


/**
 * @file MainScene.cs
 **/
public class MainScene : Scene 
{
	/// <summary>
	/// With a panel open, the connection state is handed to that panel and no popup is shown. A
	/// reconnect with no panel open does nothing.
	/// </summary>
	protected override void CheckConnection(bool isConnect, REST rest)
	{
        if (PanelManager.Instance.type != PANEL.NONE)
		{           
            PanelManager.Instance.currentPanel.isConnect = isConnect;
		}
        else if (isConnect == false)
        {
            ForegroundManager.Instance.HideLoader();
            ForegroundManager.Instance.OpenPopupSpecial(POPUP.NO_INTERNET, Constants.GetSpecialInfo("no_internet"), null, null, (string type) =>
            {
                // lastPanel is the logout destination when it is set. Otherwise the target is the
                // email login, email registration or login choice panel, depending on how the user
                // signed in.
                if (PanelManager.Instance.lastPanel == null)
                {
                    if (LoginManager.Instance.loginType == LOGIN_TYPE.EMAIL)
                    {
                        NetworkCommunication.Instance.ForceLogout(PANEL.LOGIN_EMAIL);
                    }
                    else if (LoginManager.Instance.loginType == LOGIN_TYPE.REGISTER_EMAIL)
                    {
                        NetworkCommunication.Instance.ForceLogout(PANEL.REGISTER_EMAIL);
                    }
                    else
                    {
                        NetworkCommunication.Instance.ForceLogout(PANEL.LOGIN_CHOICE);
                    }
                }
                else
                {
                    NetworkCommunication.Instance.ForceLogout(PanelManager.Instance.lastPanel.type);
                }
            });
        }       
	}

    /// <summary>
    /// Guest users and users who accepted the terms, through the saved flag or this session's
    /// agreement, take the same path. Everyone else sees the agreement panel first. Tracking starts
    /// on every path.
    /// </summary>
    protected override void OnLoginGameFinished()
    {
        if (LoginManager.Instance.loginType == LOGIN_TYPE.GUEST ||
             PlayerPrefs.GetInt("BigTimeGuestUser", 0) == 1)
        {
            // Guest login
            SendCacheData();
            CheckFirstTimeTutorial();
        }
        else if (PlayerPrefs.GetInt("BigTimePlayerHasAgreedToTerms", 0) == 1 ||
            (LoginManager.Instance.AgreementComplete == true))
        {
            // Social login
            SendCacheData();
            CheckFirstTimeTutorial();
        }        
        else
        {
            // TCTerms not accepted
            PanelManager.Instance.OpenPanel(PANEL.AGREEMENT);
            ForegroundManager.Instance.HideLoader();
        }

        SoomlaManager.Instance.StartTracking();
    }

    /// <summary>
    /// isSendingData is only logged. IS_SEND_CACHE_DATA is set before the user start data is
    /// requested, so later credit events during the same first play don't request it again.
    /// </summary>
    private void HandleOnAddCreditDone(bool isSendingData)
    {        
        Debug.Log("HandleOnAddCreditDone = " + isSendingData);
        if (Constants.IS_FIRST_PLAY == true && Constants.IS_SEND_CACHE_DATA == false)
        {
            Constants.IS_SEND_CACHE_DATA = true;
            ForegroundManager.Instance.ShowLoader(true);
            NetworkCommunication.Instance.GetUserStart();
        }
    }
   
	/// <summary>
	/// Subscribes three handlers while enabled. OnDisable removes the same three, so a disabled
	/// scene no longer receives these events.
	/// </summary>
	private void OnEnable()
	{
		NetworkCommunication.OnConnection += CheckConnection;
        NetworkCommunication.OnLoginGameFinished += OnLoginGameFinished;
        ScoreManager.OnAddCreditDone += HandleOnAddCreditDone;
	}
    
	private void OnDisable()
	{
		NetworkCommunication.OnConnection -= CheckConnection;
        NetworkCommunication.OnLoginGameFinished -= OnLoginGameFinished;
        ScoreManager.OnAddCreditDone -= HandleOnAddCreditDone;
	}

    void Start()
    {
        ForegroundManager.Instance.HideLoader();
        if (PlatformSharedDataManager.Instance.AutomaticallyLogInCurrentUser())
        {
            PlatformDebugConsole.Print("***** About to automically login in User");
        }
        // _toPanel is set through toPanel before Start runs. It is reset to NONE on both branches,
        // so a request is used only once.
        if (_toPanel != PANEL.NONE)
        {
            // Both the stored user ID and the access token must be non-empty. Otherwise the
            // requested panel is dropped and AutoLogin takes over.
            if (PlayerPrefs.GetString("BigTimeUserID", string.Empty) == string.Empty ||
            PlayerPrefs.GetString("BigTimeUserAccessToken", string.Empty) == string.Empty)
            {
                _toPanel = PANEL.NONE;
                AutoLogin();
            }
            else
            {
                NetworkCommunication.Instance.SetUserVariables(PlayerPrefs.GetString("BigTimeUserID", string.Empty),
                    PlayerPrefs.GetString("BigTimeUserAccessToken", string.Empty));
                PanelManager.Instance.OpenPanel(_toPanel);
                // This path doesn't call LoginUser, so pending credits are submitted here
                // directly.
                if (Constants.NEED_SUBMIT_CREDIT)
                {
                    SendCacheData();
                }
            }
            _toPanel = PANEL.NONE;
        }
        else
        {
            AutoLogin();
        }
    }
       

    /// <summary>
    /// Automatically log in player after quiting game.
    /// </summary>
    private void AutoLogin()
    {
        // With either stored credential empty, only the login choice panel opens. For example, a
        // stored ID with an empty token still goes to login choice.
        if (PlayerPrefs.GetString("BigTimeUserID", string.Empty) == string.Empty ||
            PlayerPrefs.GetString("BigTimeUserAccessToken", string.Empty) == string.Empty)
        {
            PanelManager.Instance.OpenPanel(PANEL.LOGIN_CHOICE);
        }
        else
        {
            NetworkCommunication.Instance.SetUserVariables(PlayerPrefs.GetString("BigTimeUserID", string.Empty), PlayerPrefs.GetString("BigTimeUserAccessToken", string.Empty));

            // Online, the terms check decides between signing in and opening the agreement panel.
            // Offline, the stored account type alone picks the login, the terms are not checked
            // and the extra true argument is passed.
            if (NetworkCommunication.Instance.isOnline)
            {
                if (PlayerPrefs.GetInt("BigTimeGuestUser", 0) == 1)
                {
                    // Login as guest user
                    LoginManager.Instance.LoginUser(LOGIN_TYPE.GUEST, null);
                }
                else if (PlayerPrefs.GetInt("BigTimePlayerHasAgreedToTerms", 0) == 1 || (LoginManager.Instance.AgreementComplete == true))
                {
                    // TCTerms has been accepted, sign in
                    if (PlayerPrefs.GetInt("BigTimeFacebookUser", 0) == 1)
                    {
                        LoginManager.Instance.LoginUser(LOGIN_TYPE.FACEBOOK, null);
                    }
                    else
                    {
                        LoginManager.Instance.LoginUser(LOGIN_TYPE.EMAIL, new EmailInfo());
                    }                   
                }
                else
                {
                    // TCTerms not accepted
                    PanelManager.Instance.OpenPanel(PANEL.AGREEMENT);
                }
            }
            else
            {
                if (PlayerPrefs.GetInt("BigTimeGuestUser", 0) == 1)
                {
                    // Login as guest user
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
            }            
        }        
    }

    #region UTILITY

    /// <summary>
    /// Sends the cache data.
    /// </summary>
    private void SendCacheData()
    {
        // NEED_SUBMIT_CREDIT is cleared before submitting, so a second call submits with the
        // default argument instead.
        if (Constants.NEED_SUBMIT_CREDIT)
        {
            Constants.NEED_SUBMIT_CREDIT = false;
            ScoreManager.Instance.SubmitLastQueue(true);
        }
        else
        {
            ScoreManager.Instance.SubmitLastQueue();
        }

        ForegroundManager.Instance.stripPanel.UpdateTicketOnly(true);
    }

    #endregion
}
