using UnityEngine;


/**
 * @file DailyScene.cs
 * \brief Daily bonus scene: opens the daily bonus panel.
 **/
public class DailyScene : Scene 
{
	protected override void CheckConnection(bool isConnect, REST rest)
	{
		if (PanelManager.Instance.type != PANEL.NONE)
		{
			PanelManager.Instance.currentPanel.isConnect = isConnect;
		}
	}

	protected override void OnLoginGameFinished()
	{
		ForegroundManager.Instance.HideLoader();
	}

	void Start()
	{
		if (!ExclusiveConstants.SINGLE_GAME_PLATFORM)
		{
			// the "DailyBonus" scene brought its own canvas
			PanelManager.Instance.CheckPanelAgain();
		}
		PanelManager.Instance.OpenPanel(PANEL.DAILY_BONUS);
		ForegroundManager.Instance.HideLoader();
	}
}
