/*
 * Logs a user in by email. ClickLogin requires both fields, checks them with the base panel's
 * ValidateEmail and ValidatePassword, and on success closes the panel with LoginEmail as the close
 * callback. LoginEmail hides the loader and calls SetEmail, which sends the email and a lowercase
 * password hash to LoginManager. UpdateConnection also reaches SetEmail once connected; if the app
 * is not yet registered, it first runs LoginApp with SetEmail as the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TALNETRO;

public class EmailLogin : Panel
{
	public Button backButton;
	public Button forgotButton;
	public Button loginButton;

	public InputField email;
	public InputField password;

	/// <summary>
	/// Each is set only after its value passes validation; SetEmail reads whatever they last held.
	/// </summary>
	private string _email;
	private string _password;

	#region implemented abstract members of Panel
	public override void Init ()
	{
		base.Init ();
		_panelType = PANEL.LOGIN_EMAIL;
	}

	public override void OnPanelReady ()
	{
		base.OnPanelReady ();
			
	}

	#endregion
	public override void AddListeners()
	{
		base.AddListeners();
		backButton.onClick.AddListener(ClickBackButton);
		forgotButton.onClick.AddListener(ClickForgot);
		loginButton.onClick.AddListener(ClickLogin);
	}

	public override void RemoveListeners()
	{
		backButton.onClick.RemoveAllListeners();
		forgotButton.onClick.RemoveAllListeners();
		loginButton.onClick.RemoveAllListeners();
	}

	//	Check network connection

	protected override void UpdateConnection()
	{

		if (_isConnect)
		{
			if (!NetworkCommunication.Instance.registered)
			{
				LoginManager.Instance.LoginApp(SetEmail);
			}
			else
			{
				
				SetEmail();
			}
		}
	}

	private void ClickBackButton()
	{
		ForegroundManager.Instance.PlayTouchEffectBackwardSound();
		OpenPanel (PANEL.LOGIN_CHOICE);
	}

	private void ClickForgot()
	{
		ForegroundManager.Instance.PlayTouchEffectForwardSound();		
		OpenPanel (PANEL.FORGOT);
	}

	private void ClickLogin()
	{
		ForegroundManager.Instance.PlayTouchEffectForwardSound();
		// Empty fields and a malformed email show the same "email_invalid" popup. A short password
		// shows "email_password_invalid", with PASSWORD_MIN_CHAR passed both as a number and as
		// comma-formatted text.
		if (email.text != string.Empty && password.text != string.Empty)
		{
			if (ValidateEmail(email.text))
			{
				_email = email.text;
				if (ValidatePassword(password.text))
				{
					_password = password.text;
					Debug.Log("Succeed");
					PanelManager.Instance.CloseCurrentPanel(_animator, LoginEmail);
				}
				else
				{
					Debug.Log("Failed password need more than " + PASSWORD_MIN_CHAR +" chars");
					ForegroundManager.Instance.OpenPopupSpecial(POPUP.EMAIL_FAIL, Constants.GetSpecialInfo("email_password_invalid"), new long[1]{PASSWORD_MIN_CHAR}, new string[1]{Conversion.AddCommas(PASSWORD_MIN_CHAR)}, null, null, TextAnchor.UpperCenter);
				}
				
			}
			else
			{
				Debug.Log("Failed need correct form of email");
				ForegroundManager.Instance.OpenPopupSpecial(POPUP.EMAIL_FAIL, Constants.GetSpecialInfo("email_invalid"), null, null, null, null, TextAnchor.UpperCenter);
			}

		}
		else
		{
			Debug.Log("Failed need to put all info");
			ForegroundManager.Instance.OpenPopupSpecial(POPUP.EMAIL_FAIL, Constants.GetSpecialInfo("email_invalid"), null, null, null, null, TextAnchor.UpperCenter);
		}
	}

	private void LoginEmail()
	{
		ForegroundManager.Instance.ShowLoader(false);
		SetEmail();
	}

	private void SetEmail()
	{
		EmailInfo emailInfo = new EmailInfo();

		emailInfo.email = _email;
		// The password is sent as the lowercased result of MD5Core.GetHashString, not as typed.
		emailInfo.password = MD5Core.GetHashString(_password).ToLower();

		// Clears the stored guest ID before logging in by email.
		PlayerPrefs.SetString("BigTimeGuestID", string.Empty);


		LoginManager.Instance.LoginUser(LOGIN_TYPE.EMAIL, emailInfo);
	}




}
