/*
 * Plain data holder pairing an app id with its token.
 */
namespace LanlaTix
{
	public class AppRegistration
	{
		public string appId;
		public string token;
	}
}
