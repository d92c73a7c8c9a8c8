// Stand-in for the OneSignal Unity SDK 2.x (OSNotificationOpenedResult): what an opened notification hands the app's handler (no member is read by the app).
public class OSNotificationOpenedResult
{
}
