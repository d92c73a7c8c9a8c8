/*
 * One leaderboard row: the player's names, Facebook id, picture, score and rank.
 */
namespace LanlaTix
{
	public struct LeaderboardScore
	{
		public string name;
		public string lastName;
		public string fullName;
		public long score;
		public int rank;
		public string fbId;
		public string profileImage;
	}
}
