// Stand-in for Unity Ads (UnityEngine.Advertisements): the app imports the namespace (PlatformOfferRewardsManager) but calls none of its members.
namespace UnityEngine.Advertisements
{
	internal static class Advertisement
	{
	}
}
