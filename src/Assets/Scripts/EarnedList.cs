/*
 * One earned entry: first and last name, a long amount and a created text.
 */
namespace LanlaTix
{
	public class EarnedList
	{
		public string name;
		public string lastName;
		public long amount;
		public string created;
	}
}
