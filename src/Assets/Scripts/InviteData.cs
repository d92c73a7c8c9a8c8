/*
 * Plain data for one invite: the friend's names, an amount and a created text.
 */
namespace LanlaTix
{
	public class InviteData
	{
		public string name;
		public string lastName;
		public long amount;
		public string created;
	}
}
