/*
 * Panel for logging in as a guest, with a back button to the login choice panel. Pressing login
 * closes the panel. As the close callback, it shows the loader, records a guest sign-up analytics
 * event and starts a guest login with no credentials. UpdateConnection repeats the login when a
 * connection is reported, first running the app login if the network layer is not registered.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Analytics;

public class GuestLogin : Panel
{
    public Button backButton;
    public Button loginButton;

    public override void Init()
    {
        base.Init();
        _panelType = PANEL.LOGIN_GUEST;
    }

    public override void OnPanelReady()
    {
        base.OnPanelReady();
    }

    public override void AddListeners()
    {
        base.AddListeners();
        backButton.onClick.AddListener(ClickBackButton);
        loginButton.onClick.AddListener(ClickLogin);
    }

    public override void RemoveListeners()
    {
        backButton.onClick.RemoveAllListeners();
        loginButton.onClick.RemoveAllListeners();
    }

    protected override void UpdateConnection()
    {
        if (_isConnect)
        {
            if (!NetworkCommunication.Instance.registered)
            {
                LoginManager.Instance.LoginApp(Login, false);
            }
            else
            {
                Login();
            }
        }
    }

    #region Private Methods

    private void ClickBackButton()
    {
        ForegroundManager.Instance.PlayTouchEffectBackwardSound();
        OpenPanel(PANEL.LOGIN_CHOICE);
    }

    private void ClickLogin()
    {
        ForegroundManager.Instance.PlayTouchEffectForwardSound();
        PanelManager.Instance.CloseCurrentPanel(_animator, LoginGuest);
    }

    /// <summary>
    /// Runs after the close animation, so the analytics event is sent once per login click;
    /// reconnect retries go straight to Login and skip it.
    /// </summary>
    private void LoginGuest()
    {
        ForegroundManager.Instance.ShowLoader(false);
        Analytics.CustomEvent("Sign Up", new Dictionary<string, object>
        {
            { "User Type", "Guest" }
        });
        Login();
    }

    private void Login()
    {
        LoginManager.Instance.LoginUser(LOGIN_TYPE.GUEST, null, false);
    }

    #endregion
}
