/*
 * Shows the strip panel and a back button that plays the backward touch sound and returns to the
 * previous panel through OpenLastPanel. The button's listener is added in AddListeners and removed
 * in RemoveListeners.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TALNETRO;
using LanlaTix;
using Newtonsoft.Json;

public class FreeStuff : Panel
{
	public Button backButton;

	private void OnEnable()
	{
		OnEnabled();
	}

	#region implemented abstract members of Panel

	public override void Init()
	{
		base.Init();
		_panelType = PANEL.FREE_STUFF;
		_isShowStripPanel = true;
	}

	public override void OnPanelReady()
	{
		base.OnPanelReady();
	}
	#endregion

	#region Listeners

	public override void AddListeners()
	{
		base.AddListeners();
		backButton.onClick.AddListener(ClickBack);
	}

	public override void RemoveListeners()
	{
		backButton.onClick.RemoveAllListeners();
	}

	private void ClickBack()
	{
		ForegroundManager.Instance.PlayTouchEffectBackwardSound();
		OpenLastPanel();
	}

	#endregion
}
