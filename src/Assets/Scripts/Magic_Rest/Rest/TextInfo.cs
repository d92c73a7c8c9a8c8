/*
 * Pairs an array of SocialTextInfo entries with an array of MessageTextInfo entries.
 */
namespace LanlaTix
{
	public class TextInfo
	{
		public SocialTextInfo[] dtext;
		public MessageTextInfo[] umessages;
	}
}
