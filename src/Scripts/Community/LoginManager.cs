/*
 * Runs a two-stage login. First the app itself registers or logs in, then the user logs in through
 * Facebook, email, email registration or guest. LoginUser checks PlayerPrefs for the app ID and
 * token. If the app is not logged in, it calls LoginApp with ReLogin as the callback, so the user
 * login is retried once OnAppLoggedIn fires. A stored user ID and access token decide whether a
 * first login (flag false) or a renewal (flag true) is requested.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LoginManager
{
				/// <summary>
				/// The nested class's static initializer creates the instance on the first access
				/// to Instance, and the runtime runs that initializer only once.
				/// </summary>
				private static class Nested
				{
								internal static readonly LoginManager instance = new LoginManager();
				}

				public static LoginManager Instance {
								get { return Nested.instance; }
				}

				private LOGIN_TYPE _loginType;
				private EmailInfo _info;
				private bool _isAppLogin;
				private Action _callback;
				public bool AgreementComplete;

				public LOGIN_TYPE loginType {
								get { return _loginType; }
								set { _loginType = value; }
				}

				private LoginManager()
				{
								_loginType = LOGIN_TYPE.NONE;
								_isAppLogin = false;
								_info = new EmailInfo();
								NetworkCommunication.OnLoginAppFinished += OnAppLoggedIn;
								NetworkCommunication.OnAdMediationInfoReturned += OnMediationResponse;
				}

				~LoginManager()
				{
								NetworkCommunication.OnLoginAppFinished -= OnAppLoggedIn;
								NetworkCommunication.OnAdMediationInfoReturned -= OnMediationResponse;
				}
	
				/// <summary>
				/// Reached from the server's login event or directly from LoginApp. The callback is
				/// cleared after it runs, so each LoginApp call fires it at most once.
				/// </summary>
				void OnAppLoggedIn ()
				{
								Constants.IS_FIRST_PLAY = true;
								_isAppLogin = true;
								if(_callback != null) {
												_callback();
												_callback = null;
								} 
				}
		
				void OnMediationResponse (List<LanlaTix.Mediation> list)
				{
								list.Clear();
				}

				/// <summary>
				/// A missing app ID or token, or forceRegister, sends a registration request.
				/// Otherwise the app counts as logged in at once, and the callback runs
				/// synchronously.
				/// </summary>
				public void LoginApp(Action callback, bool forceRegister = false)
				{
								_callback = callback;

								if (PlayerPrefs.GetString ("BigTimeAppID", string.Empty) == string.Empty || PlayerPrefs.GetString ("BigTimeAppToken", string.Empty) == string.Empty || forceRegister) {
												Constants.IS_REGISTER = true;
												NetworkCommunication.Instance.RegisterApp();
								} else {
												Constants.IS_REGISTER = false;
												OnAppLoggedIn();
								}
				}

				/// <summary>
				/// A non-null info replaces the stored one. Missing app credentials force an app
				/// login first. registerFromGuest hands the saved guest ID to the network layer and
				/// forces the first-login branch.
				/// </summary>
				public void LoginUser (LOGIN_TYPE type, EmailInfo info = null, bool registerFromGuest = false)
				{
								_loginType = type;

								if (info != null && info != _info)
								{
												_info = info;
								}

								if (PlayerPrefs.GetString ("BigTimeAppID", string.Empty) == string.Empty || PlayerPrefs.GetString ("BigTimeAppToken", string.Empty) == string.Empty)
								{
												_isAppLogin = false;
								}

								if (registerFromGuest)
								{
												NetworkCommunication.Instance.setGuestId = PlayerPrefs.GetString("BigTimeGuestID", string.Empty);
								}

								if (!_isAppLogin) {
												LoginApp (ReLogin);
								} else {
												if (PlayerPrefs.GetString ("BigTimeUserID", string.Empty) == string.Empty || PlayerPrefs.GetString ("BigTimeUserAccessToken", string.Empty) == string.Empty || registerFromGuest) {
																switch (_loginType) {
																case LOGIN_TYPE.FACEBOOK:
																				FacebookManager.Instance.CheckFacebookInit (false);
																				break;
																case LOGIN_TYPE.EMAIL:
																				// A first email login is sent only when both email
																				// and password are non-empty. Otherwise nothing is
																				// requested.
																				if (_info.email != string.Empty && _info.password != string.Empty) {
																								NetworkCommunication.Instance.LoginWithEmail (_info.email, _info.password, false);
																				}
																				break;
																case LOGIN_TYPE.REGISTER_EMAIL:
																				NetworkCommunication.Instance.RegisterWithEmail (_info.name, _info.lastName, _info.email, _info.password);
																				break;
																case LOGIN_TYPE.GUEST:
																				NetworkCommunication.Instance.LoginWithGuest (false);
																				break;
																}
												} else {
																// The renewal branch has no REGISTER_EMAIL case, so
																// that type sends nothing once user tokens are
																// stored.
																switch (_loginType) {
																case LOGIN_TYPE.FACEBOOK:
																				FacebookManager.Instance.CheckFacebookInit(true);
																				break;
																case LOGIN_TYPE.EMAIL:
																				NetworkCommunication.Instance.LoginWithEmail (_info.email, _info.password, true);
																				break;
																case LOGIN_TYPE.GUEST:
																				NetworkCommunication.Instance.LoginWithGuest (true);
																				break;
																}
												}
								}
				}

				/// <summary>
				/// Repeats the last login with the stored type and info, without the guest upgrade.
				/// </summary>
				public void ReLogin()
				{
								LoginUser (_loginType, _info, false);
				}
}
