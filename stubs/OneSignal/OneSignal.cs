// Stand-in for the OneSignal Unity SDK 2.x (OneSignal): init builder; the device registers with the app id it is given.
public static class OneSignal
{
	public delegate void NotificationOpened(OSNotificationOpenedResult result);

	public enum OSInFocusDisplayOption { Notification }

	public static OSInFocusDisplayOption inFocusDisplayType;

	static UnityBuilder _registered;

	public class UnityBuilder
	{
		internal string appId;
		internal string googleProjectNumber;
		internal NotificationOpened notificationOpenedDelegate;

		public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate)
		{
			notificationOpenedDelegate = inNotificationOpenedDelegate;
			return this;
		}

		public void EndInit()
		{
			_registered = this;
			UnityEngine.Debug.Log("OneSignal: registered app " + appId + " (sender " + googleProjectNumber + ")");
		}
	}

	public static UnityBuilder StartInit(string appId, string googleProjectNumber)
	{
		return new UnityBuilder { appId = appId, googleProjectNumber = googleProjectNumber };
	}
}
