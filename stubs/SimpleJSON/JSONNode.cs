// Stand-in for SimpleJSON: the app imports the namespace (CharityPick, CharityScroll, CharityInfo) but calls none of its members.
namespace SimpleJSON
{
	/// <summary>
	/// Empty here, unlike SimpleJSON's JSONNode, which has indexers and Parse.
	/// </summary>
	internal abstract class JSONNode
	{
	}
}
