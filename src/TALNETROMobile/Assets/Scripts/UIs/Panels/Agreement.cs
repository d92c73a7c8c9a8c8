using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class Agreement : Panel 
{
	private const string BIRTHDAY_FORMAT = "yyyy-MM-dd";
	
	public InputField birthday;
	public Button acceptButton;
	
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
		
		_panelType = PANEL.AGREEMENT;
		
		_isShowStripPanel = false;
	}
	
	/// <summary>
	/// Called when panel is fully opened.
	/// </summary>
	public override void OnPanelReady()
	{
		base.OnPanelReady();
		
		ForegroundManager.Instance.HideLoader();
	}
	#endregion
	
	#region Connections
	/// <summary>
	/// Adds any listener related to this panel.
	/// </summary>
	public override void AddListeners()
	{
		base.AddListeners();
		
		acceptButton.onClick.AddListener(ClickAccept);
	}
	
	/// <summary>
	/// Removes all listeners related to this panel.
	/// </summary>
	public override void RemoveListeners()
	{
		acceptButton.onClick.RemoveAllListeners();
	}
	#endregion
	
	#region Actions
	/// <summary>
	/// Accepts the terms with the player's birthday (yyyy-MM-dd); the server checks the age.
	/// </summary>
	private void ClickAccept()
	{
		ForegroundManager.Instance.PlayTouchEffectForwardSound();
		
		DateTime date;
		if (!DateTime.TryParseExact(birthday.text, BIRTHDAY_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
		{
			ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo("birthday_failed"));
			return;
		}
		
		Cleanup();
		ForegroundManager.Instance.ShowLoader(true);
		NetworkCommunication.Instance.AgreeToTermsAndSubmitAge(date.ToString(BIRTHDAY_FORMAT, CultureInfo.InvariantCulture));
	}
	#endregion
}
