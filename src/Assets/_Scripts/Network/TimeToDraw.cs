/*
 * Holds one pot's draw countdown: the pot and target draw names, the seconds left to the draw and
 * the seconds left to its announcement, stored as given.
 */
namespace LanlaTix
{
	public class TimeToDraw
	{
		public string potName;
		public string targetDraw;
		public long timeLeftInSeconds;
		public long timeLeftInSecondsToAnnouncement;

		public TimeToDraw(string potName, string targetDraw, long timeLeftInSeconds, long timeLeftInSecondsToAnnouncement)
		{
			this.potName = potName;
			this.targetDraw = targetDraw;
			this.timeLeftInSeconds = timeLeftInSeconds;
			this.timeLeftInSecondsToAnnouncement = timeLeftInSecondsToAnnouncement;
		}
	}
}
