/*
 * Holds one name and its text, as carried by TextInfo.dtext.
 */
namespace LanlaTix
{
	public class SocialTextInfo
	{
		public string name;
		public string text;
	}
}
