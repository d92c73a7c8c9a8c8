// Stand-in for the GameSparks SDK (GameSparks.Api.Responses): the app imports the namespace (PlatformOfferRewardsManager) but calls none of its members.
namespace GameSparks.Api.Responses
{
	/// <summary>
	/// Empty here, unlike the GameSparks class, which carries the authentication result.
	/// </summary>
	internal class AuthenticationResponse
	{
	}
}
