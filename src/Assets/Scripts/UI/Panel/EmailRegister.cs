/*
 * Registers a new account by email. ClickSignUp requires all four fields, stores the names,
 * validates the email and password, and closes the panel with RegisterEmail as the callback.
 * RegisterEmail hides the loader, records a "Sign Up" analytics event with user type Email and
 * calls SetEmail. SetEmail sends the names, the email and a lowercase password hash to
 * LoginManager as REGISTER_EMAIL. When connected, UpdateConnection closes the current panel and
 * calls SetEmail, running LoginApp first if the app is not registered.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Analytics;
using TALNETRO;

public class EmailRegister : Panel
{
	public Button backButton;
	public Button signupButton;

	public InputField firstName;
	public InputField lastName;
	public InputField email;
	public InputField password1;

	private string _firstName;
	private string _lastName;
	private string _email;
	private string _password;

	#region implemented abstract members of Panel
	public override void Init ()
	{
		base.Init ();
		_panelType = PANEL.REGISTER_EMAIL;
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
		signupButton.onClick.AddListener(ClickSignUp);
	}

	public override void RemoveListeners()
	{
		backButton.onClick.RemoveAllListeners();
		signupButton.onClick.RemoveAllListeners();
	}

	//	Check network connection

	protected override void UpdateConnection()
	{

		if (_isConnect)
		{
			// Closes the panel first; registration then runs directly or as the LoginApp callback.
			PanelManager.Instance.CloseCurrentPanel(_animator);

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

	private void ClickSignUp()
	{
		ForegroundManager.Instance.PlayTouchEffectForwardSound();
		if (firstName.text != string.Empty && lastName.text != string.Empty && email.text != string.Empty && password1.text != string.Empty)
		{
			// Names are stored before the email and password checks, so they stay set even when
			// validation then fails.
			_firstName = firstName.text;
			_lastName = lastName.text;

			if (ValidateEmail(email.text))
			{
				_email = email.text;
				if (ValidatePassword(password1.text))
				{
					_password = password1.text;
					Debug.Log("Succeed");
					PanelManager.Instance.CloseCurrentPanel(_animator, RegisterEmail);
				}
				else
				{
					Debug.Log("Failed password need more than 3 chars");
					// The popup receives PASSWORD_MIN_CHAR both as a number and as comma-formatted
					// text for its message.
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

	private void RegisterEmail()
	{
		ForegroundManager.Instance.ShowLoader(false);
		Analytics.CustomEvent("Sign Up", new System.Collections.Generic.Dictionary<string, object>
												{
													{"User Type", "Email"}												
												});
		SetEmail();
	}

	private void SetEmail()
	{
		EmailInfo emailInfo = new EmailInfo();
		emailInfo.name = _firstName;
		emailInfo.lastName = _lastName;
		emailInfo.email = _email;
		// The password leaves as the lowercased MD5Core hash string.
		emailInfo.password = MD5Core.GetHashString(_password).ToLower();

		// Clears the stored guest ID before the registration login.
		PlayerPrefs.SetString("BigTimeGuestID", string.Empty);

		LoginManager.Instance.LoginUser(LOGIN_TYPE.REGISTER_EMAIL, emailInfo);

	}

}
