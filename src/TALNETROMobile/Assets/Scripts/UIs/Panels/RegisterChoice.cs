/*
 * Offers three choices: login with LOGIN_TYPE.FACEBOOK, registration by email, or a return to the
 * account panel. Setting isConnect also starts a login through UpdateConnection.
 */
using UnityEngine.UI;

public class RegisterChoice : Panel 
{
	public Button loginFacebookButton;
	public Button registerEmailButton;
	public Button backButton;
	
	private void OnEnable()
	{
		OnEnabled();
	}
	
	#region Public Method
	/// <summary>
	/// Init this instance.
	/// </summary>
	public override void Init()
	{
		base.Init();
		
		_panelType = PANEL.REGISTER_CHOICE;
		
		_isShowStripPanel = true;
	}
	
	/// <summary>
	/// Called when panel is fully opened.
	/// </summary>
	public override void OnPanelReady()
	{
		base.OnPanelReady();
	}
	#endregion
	
	#region Connections
	/// <summary>
	/// Adds any listener related to this panel.
	/// </summary>
	public override void AddListeners()
	{
		base.AddListeners();
		
		loginFacebookButton.onClick.AddListener(ClickLoginToFacebook);
		registerEmailButton.onClick.AddListener(ClickRegisterEmail);
		backButton.onClick.AddListener(ClickBack);
	}
	
	/// <summary>
	/// Removes all listeners related to this panel.
	/// </summary>
	public override void RemoveListeners()
	{
		loginFacebookButton.onClick.RemoveAllListeners();
		registerEmailButton.onClick.RemoveAllListeners();
		backButton.onClick.RemoveAllListeners();
	}
	
	/// <summary>
	/// Called when the connection state changes.
	/// </summary>
	protected override void UpdateConnection()
	{
		// Only a true connection state acts; an app not yet registered with the network is logged
		// in with LoginApp first and the user login follows in its callback, otherwise the user
		// login starts directly.
		if (_isConnect)
		{
			if (!NetworkCommunication.Instance.registered)
			{
				LoginManager.Instance.LoginApp(delegate {
					// Auto login
					LoginManager.Instance.LoginUser(LOGIN_TYPE.FACEBOOK, null, false);
				}, false);
			}
			else
			{
				LoginManager.Instance.LoginUser(LOGIN_TYPE.FACEBOOK, null, false);
			}
		}
	}
	#endregion
	
	#region Actions
	private void ClickLoginToFacebook()
	{
		ForegroundManager.Instance.PlayTouchEffectForwardSound();
		
		// Cleanup removes listeners and disables buttons so no second tap acts while the panel
		// animates closed; LoginToFacebook runs only as the close callback.
		Cleanup();
		PanelManager.Instance.CloseCurrentPanel(_animator, LoginToFacebook);
	}
	
	private void LoginToFacebook()
	{
		ForegroundManager.Instance.ShowLoader(false);
		// Unlike the automatic logins in UpdateConnection, this one passes true as the last
		// argument.
		LoginManager.Instance.LoginUser(LOGIN_TYPE.FACEBOOK, null, true);
	}
	
	private void ClickRegisterEmail()
	{
		ForegroundManager.Instance.PlayTouchEffectForwardSound();
		
		OpenPanel(PANEL.GUEST_REGISTER_EMAIL);
	}
	
	private void ClickBack()
	{
		ForegroundManager.Instance.PlayTouchEffectForwardSound();
		
		OpenPanel(PANEL.ACCOUNT);
	}
	#endregion
}
