using System;
using System.Collections.Generic;

/// <summary>
/// The offline snapshot of the player (numbers encrypted as in PlayerProfile).
/// </summary>
[Serializable]
public class OfflineData
{
	public string DrawPoints = string.Empty;
	public string LifeTimePoints = string.Empty;
	public string BankTickets = string.Empty;
	public string Lv = string.Empty;
	public string StartXp = string.Empty;
	public string EndXp = string.Empty;

	public string Name;
	public string FName = string.Empty;
	public string LName = string.Empty;
	public string FbId = string.Empty;
	public string PersonalCode = string.Empty;

	public Dictionary<string, long> HiScores = new Dictionary<string, long>();
	public Dictionary<string, int> Challenges = new Dictionary<string, int>();
	public List<string> QueueCredits;
	public Booster ActiveBooster;
	public Pots PotManager = new Pots();

	public bool IsAnnouncement;
	// Seconds left to the draw (or to the announcement) when saved, -1 when unknown, and when that was.
	public long CountDownSeconds = -1;
	public DateTime CountDownSavedAt;
}
