// Stand-in for Unity social platforms (UnityEngine.SocialPlatforms): the app imports the namespace (Gameover) but calls none of its members.
namespace UnityEngine.SocialPlatforms
{
	/// <summary>
	/// Declares none of Unity's members, such as Authenticate.
	/// </summary>
	internal interface ILocalUser
	{
	}
}
