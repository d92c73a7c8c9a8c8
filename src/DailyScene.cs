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
		if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
		{
			// this visit's copy of the daily bonus prefab joins the panels of the canvas
			FindObjectOfType<DailyPanel>().transform.SetParent(GameObject.Find("MidgroundCanvas").transform, false);
		}
		// the panels of the canvas, the daily panel among them (the "DailyBonus" scene brings its own canvas)
		PanelManager.Instance.CheckPanelAgain();
		PanelManager.Instance.OpenPanel(PANEL.DAILY_BONUS);
		ForegroundManager.Instance.HideLoader();
	}
}
