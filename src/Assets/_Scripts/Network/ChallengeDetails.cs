/*
 * Pairs an event name with a count, times.
 */
namespace LanlaTix
{
	public class ChallengeDetails
	{
		public string eventName;
		public int times;
	}
}
