/*
 * Plain fields of one message: a popup flag, a reward, texts and a button link.
 */
namespace LanlaTix
{
	public class MessageTextInfo
	{
		public bool popup;
		public long reward;
		public string message;
		public string subject;
		public string buttonText;
		public string buttonLink;
	}
}
