/*
 * Shows charity information with one OK button that goes back to the charity pick panel. ClickBack
 * removes the button's listener before the switch, and Init sets the panel type and turns on the
 * strip panel.
 */
using UnityEngine;
using UnityEngine.UI;
using TALNETRO;
using SmartLocalization;
using SimpleJSON;
using TMPro;

public class CharityInfo : Panel {
	public Button okButton;

	void OnEnable() {
		base.OnEnabled();
	}

	public override void Init() {
		base.Init();
		_panelType = PANEL.CHARITY_INFO;
		_isShowStripPanel = true;
	}

	public override void OnPanelReady() {
		base.OnPanelReady();
	}

	public override void AddListeners() {
		base.AddListeners();
		okButton.onClick.AddListener(ClickBack);
	}

	public override void RemoveListeners() {
		okButton.onClick.RemoveAllListeners();
	}

	void ClickBack() {
		RemoveListeners();
		ForegroundManager.Instance.PlayTouchEffectBackwardSound();

		PanelManager.Instance.OpenPanel(PANEL.CHARITY_PICK);
	}
}
