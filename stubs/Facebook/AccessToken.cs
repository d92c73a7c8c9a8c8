// Stand-in for the Facebook SDK for Unity (Facebook.Unity.AccessToken): the current session's token, set by FB.Init/LogIn, cleared by LogOut.
namespace Facebook.Unity
{
	/// <summary>
	/// The SDK's token also carries expiry and permissions; this stub has neither.
	/// </summary>
	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; private set; }
		public string UserId { get; private set; }

		internal AccessToken(string tokenString, string userId)
		{
			TokenString = tokenString;
			UserId = userId;
		}
	}
}
