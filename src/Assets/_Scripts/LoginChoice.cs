/*
 * Entry panel for choosing how to sign in: Facebook, email registration, email login or guest. The
 * email and guest choices open their own panels. Facebook closes this panel, and the close
 * callback shows the loader, clears the saved guest ID, records a sign-up event and starts a
 * Facebook login. UpdateConnection starts a Facebook login only while _isFacebook is set, running
 * the app login first if needed. It hides the loader when there is no connection.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Analytics;
using Facebook.Unity;

public class LoginChoice : Panel
{
    public Button loginFacebookButton;
    public Button registerEmailButton;
    public Button loginEmailButton;
    public Button loginGuestButton;

    /// <summary>
    /// Read by UpdateConnection, which clears it before retrying, so one connection event starts at
    /// most one Facebook login.
    /// </summary>
    private bool _isFacebook = false;

    private void OnEnable()
    {
        base.OnEnabled();
    }

    public override void Init()
    {
        base.Init();
        _panelType = PANEL.LOGIN_CHOICE;
    }

    public override void OnPanelReady()
    {
        base.OnPanelReady();        
        ForegroundManager.Instance.HideLoader();
    }

    public override void AddListeners()
    {
        base.AddListeners();
        loginFacebookButton.onClick.AddListener(ClickLoginToFacebook);
        registerEmailButton.onClick.AddListener(ClickRegisterEmail);
        loginEmailButton.onClick.AddListener(ClickLoginToEmail);
        loginGuestButton.onClick.AddListener(ClickLoginGuest);
    }

    public override void RemoveListeners()
    {
        loginFacebookButton.onClick.RemoveAllListeners();
        registerEmailButton.onClick.RemoveAllListeners();
        loginEmailButton.onClick.RemoveAllListeners();
        loginGuestButton.onClick.RemoveAllListeners();
    }

    protected override void UpdateConnection()
    {
        if (_isConnect)
        {
            if (_isFacebook)
            {
                _isFacebook = false;
                // Without a registered network layer, the Facebook login runs inside the app
                // login's callback instead of at once.
                if (!NetworkCommunication.Instance.registered)
                {
                    LoginManager.Instance.LoginApp(()=>
                    {
                        LoginManager.Instance.LoginUser(LOGIN_TYPE.FACEBOOK, null, false);
                    }, false);
                }
                else
                {
                    LoginManager.Instance.LoginUser(LOGIN_TYPE.FACEBOOK, null, false);
                }
            }
        }else
        {
            // On a lost connection the loader is hidden so the choice buttons can be used again.
            ForegroundManager.Instance.HideLoader();
        }
    }

    #region Private Methods

    private void ClickLoginToFacebook()
    {        
        ForegroundManager.Instance.PlayTouchEffectForwardSound();
        Cleanup();
                
        _isFacebook = false;
        // Empties the saved guest ID preference before the Facebook flow begins.
        PlayerPrefs.SetString("BigTimeGuestID", string.Empty);
        // The Facebook login runs only after the panel's close animation finishes, through this
        // callback.
        PanelManager.Instance.CloseCurrentPanel(_animator, LoginToFacebook);
    }

    private void LoginToFacebook()
    {
        _isFacebook = true;        
        ForegroundManager.Instance.ShowLoader(false);
        _isFacebook = false;
        PlayerPrefs.SetString("BigTimeGuestID", string.Empty);
        Analytics.CustomEvent("Sign Up", new Dictionary<string, object>
        {
            { "User Type", "Facebook" }
        });
        LoginManager.Instance.LoginUser(LOGIN_TYPE.FACEBOOK, null, false);
    }

    private void ClickRegisterEmail()
    {
        ForegroundManager.Instance.PlayTouchEffectForwardSound();
        OpenPanel(PANEL.REGISTER_EMAIL);
    }

    private void ClickLoginToEmail()
    {
        ForegroundManager.Instance.PlayTouchEffectForwardSound();
        OpenPanel(PANEL.LOGIN_EMAIL);
    }

    private void ClickLoginGuest()
    {
        ForegroundManager.Instance.PlayTouchEffectForwardSound();
        OpenPanel(PANEL.LOGIN_GUEST);
    }

    #endregion
}
