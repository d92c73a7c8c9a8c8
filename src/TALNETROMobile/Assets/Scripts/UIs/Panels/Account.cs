/*
 * Drives the account menu panel. Its buttons open the settings, language, invite-friends,
 * registration-choice or game-selection panels, or log out. Each enable shows Register only to a
 * guest and Logout only to a registered player. AddListeners and RemoveListeners wire and unwire
 * the six buttons, and every click plays a touch sound before acting.
 */
using UnityEngine;
using UnityEngine.UI;

public class Account : Panel 
{
	public Button settingsButton;
	public Button languageButton;
	public Button inviteFriendsButton;
	public Button registerButton;
	public Button logoutButton;
	public Button backButton;
	
	private void OnEnable()
	{
		OnEnabled();
		
		// This runs on every enable, so the buttons follow a guest who registers between visits.
		UpdateButtons();
	}
	
	#region Public Method
	/// <summary>
	/// Init this instance.
	/// </summary>
	public override void Init()
	{
		base.Init();
		
		_panelType = PANEL.ACCOUNT;
		
		_isShowStripPanel = true;
	}
	
	/// <summary>
	/// Shows the buttons that fit the player: guests can register, registered players can log out.
	/// </summary>
	public void UpdateButtons()
	{
		// Any stored value other than 1, including a missing key (default 0), counts as a
		// registered player.
		bool isGuest = PlayerPrefs.GetInt("BigTimeGuestUser", 0) == 1;
		
		registerButton.gameObject.SetActive(isGuest);
		logoutButton.gameObject.SetActive(!isGuest);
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
		
		// Listeners are added without clearing first, so each call needs a matching
		// RemoveListeners, or a click runs its action twice.
		settingsButton.onClick.AddListener(ClickSettings);
		languageButton.onClick.AddListener(ClickLanguage);
		inviteFriendsButton.onClick.AddListener(ClickInviteFriends);
		registerButton.onClick.AddListener(ClickRegister);
		logoutButton.onClick.AddListener(ClickLogout);
		backButton.onClick.AddListener(ClickBack);
	}
	
	/// <summary>
	/// Removes all listeners related to this panel.
	/// </summary>
	public override void RemoveListeners()
	{
		// RemoveAllListeners drops every runtime listener on these buttons, including any added
		// outside this panel; listeners set in the Inspector stay.
		settingsButton.onClick.RemoveAllListeners();
		languageButton.onClick.RemoveAllListeners();
		inviteFriendsButton.onClick.RemoveAllListeners();
		registerButton.onClick.RemoveAllListeners();
		logoutButton.onClick.RemoveAllListeners();
		backButton.onClick.RemoveAllListeners();
	}
	#endregion
	
	#region Actions
	private void ClickSettings()
	{
		ForegroundManager.Instance.PlayTouchEffectForwardSound();
		
		OpenPanel(PANEL.SETTINGS);
	}
	
	private void ClickLanguage()
	{
		ForegroundManager.Instance.PlayTouchEffectForwardSound();
		
		OpenPanel(PANEL.LANGUAGE);
	}
	
	private void ClickInviteFriends()
	{
		ForegroundManager.Instance.PlayTouchEffectForwardSound();
		
		OpenPanel(PANEL.INVITE_FRIENDS);
	}
	
	private void ClickRegister()
	{
		ForegroundManager.Instance.PlayTouchEffectForwardSound();
		
		OpenPanel(PANEL.REGISTER_CHOICE);
	}
	
	private void ClickLogout()
	{
		ForegroundManager.Instance.PlayTouchEffectBackwardSound();
		
		// Cleanup runs before the two logout calls, and ForceLogout is handed PANEL.LOGIN_CHOICE.
		Cleanup();
		NetworkCommunication.Instance.LogoutUser();
		NetworkCommunication.Instance.ForceLogout(PANEL.LOGIN_CHOICE);
	}
	
	private void ClickBack()
	{
		ForegroundManager.Instance.PlayTouchEffectBackwardSound();
		
		OpenPanel(PANEL.GAME_SELECTION);
	}
	#endregion
}
