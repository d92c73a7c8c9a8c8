// Stand-in for Soomla Traceback (Soomla.Traceback.SoomlaTraceback): starts tracking for an app key and user.
namespace Soomla.Traceback
{
	public static class SoomlaTraceback
	{
		static string _appKey;
		static string _userId;

		public static void Initialize(string appKey, string userId)
		{
			_appKey = appKey;
			_userId = userId;
			UnityEngine.Debug.Log("SoomlaTraceback: tracking user " + userId);
		}
	}
}
