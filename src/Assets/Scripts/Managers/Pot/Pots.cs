using System;
using Newtonsoft.Json;

/// <summary>
/// The prize pots of the current draws (also kept in the offline cache).
/// </summary>
[Serializable]
public class Pots
{
	private static Pots _instance;

	public static Pots Instance
	{
		get
		{
			if (_instance == null)
				_instance = new Pots();
			return _instance;
		}
	}

	public Pot[] AllPots;
	public long AvgTicket;

	[JsonIgnore]
	public bool AllowDraws;

	// The pot whose draw comes next; an empty pot (no PotId) when none is known.
	[JsonIgnore]
	public Pot CurrentPot
	{
		get
		{
			Pot current = null;
			if (AllPots != null)
			{
				DateTime now = DateTime.UtcNow;
				foreach (Pot p in AllPots)
				{
					if (p == null)
						continue;
					if (current == null || (p.EndTime > now && (current.EndTime <= now || p.EndTime < current.EndTime)))
						current = p;
				}
			}
			return current ?? new Pot();
		}
	}
}
