using UnityEngine;


/**
 * @file IntroScene.cs
 * \brief First scene: registers the app, checks the version and the asset bundle, then loads the main menu.
 **/
public class IntroScene : Scene 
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
		ForegroundManager.Instance.ShowLoader(true);
		LoginManager.Instance.LoginApp(CheckVersion);
	}

	/// <summary>
	/// Asks the server for the version and the product info once the app is registered;
	/// the version answer goes on to the asset bundle version (Scene.VersionCheckComplete).
	/// </summary>
	private void CheckVersion()
	{
		NetworkCommunication.OnCheckVersion += VersionCheckComplete;
		NetworkCommunication.Instance.GetProductInfo();
		NetworkCommunication.Instance.CheckAppVersion();
	}
}
