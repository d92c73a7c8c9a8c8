using UnityEngine;

/// Opens the store page of an app (Apple App Store id or Android package).
public static class OpenAppStore
{
	public static void Open(string appleId, string androidPackage)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			Application.OpenURL("itms-apps://itunes.apple.com/app/id" + appleId);
		}
		else
		{
			Application.OpenURL("market://details?id=" + androidPackage);
		}
	}

	public static void MoreGames(string appleId, string androidPackage)
	{
		Open(appleId, androidPackage);
	}

	public static void RateApp(string prefKey, string appleId, string androidPackage)
	{
		PlayerPrefs.SetInt(prefKey, 1);
		Open(appleId, androidPackage);
	}
}
