/*
 * Shows the daily bonus and waits for dailyBonusControl's onLeaveScene. EndScene then clears
 * Constants.DAILY_INFO, destroys this panel and unloads unused assets. It then opens game
 * selection in the main scene through the switcher that ExclusiveConstants.SINGLE_GAME_PLATFORM
 * picks.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyPanel : Panel
{
	private void OnEnable()
	{
		OnEnabled();
		dailyBonusControl.onLeaveScene += EndScene;
	}

	private void OnDisable()
	{
		dailyBonusControl.onLeaveScene -= EndScene;
	}

	#region implemented abstract members of Panel

	public override void Init()
	{
		base.Init();
		_panelType = PANEL.DAILY_BONUS;
		_isShowStripPanel = true;
		// Clears _animator after base.Init, so this panel runs without one.
		_animator = null;
	}

	public override void OnPanelReady()
	{
		base.OnPanelReady();
	}

	public override void AddListeners()
	{
		base.AddListeners();
	}

	public override void RemoveListeners()
	{
	}
	#endregion

	private void EndScene()
	{
		dailyBonusControl.onLeaveScene -= EndScene;
		Constants.DAILY_INFO = null;
		Destroy(gameObject);
		Resources.UnloadUnusedAssets();

		if (!ExclusiveConstants.SINGLE_GAME_PLATFORM)
		{
			SceneManager.Instance.SwitchScene(SCENE.MAIN, PANEL.GAME_SELECTION);
		}
		else
		{
			PlatformPanelManager.Instance.SwitchScene(SCENE.MAIN, PANEL.GAME_SELECTION);
		}


	}
}
