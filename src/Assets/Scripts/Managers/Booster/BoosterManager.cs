using System;

/// <summary>
/// Holds the player's active booster; an expired booster counts as none.
/// </summary>
public class BoosterManager
{
	private static BoosterManager _instance;

	public static BoosterManager Instance
	{
		get
		{
			if (_instance == null)
				_instance = new BoosterManager();
			return _instance;
		}
	}

	private Booster _activeBooster;

	public Booster ActiveBooster
	{
		get
		{
			if (_activeBooster != null && _activeBooster.ExpirationTime <= DateTime.UtcNow)
				_activeBooster = null;
			return _activeBooster;
		}
		set { _activeBooster = value; }
	}

	// Ticket multiplier now: 1 without an active booster.
	public int Influence
	{
		get
		{
			Booster b = ActiveBooster;
			if (b == null || !b.Active || b.Type == BoosterType.NONE || b.Influence < 1)
				return 1;
			return b.Influence;
		}
	}

	public float GetActiveBoosterTimeSeconds()
	{
		Booster b = ActiveBooster;
		if (b == null || !b.Active)
			return 0f;
		return (float)(b.ExpirationTime - DateTime.UtcNow).TotalSeconds;
	}

	// The booster a level rewards: EPIC every 10th level, MEGA every 5th, SUPER otherwise.
	public BoosterType GetBoosterForNextLevel(long level)
	{
		if (level % 10 == 0)
			return BoosterType.EPIC;
		if (level % 5 == 0)
			return BoosterType.MEGA;
		return BoosterType.SUPER;
	}
}
