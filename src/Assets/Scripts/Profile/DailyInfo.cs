/*
 * One daily multiplier value, held in a struct copied by value.
 */
namespace LanlaTix
{
	public struct DailyInfo
	{
		public int multiplier;
	}
}
