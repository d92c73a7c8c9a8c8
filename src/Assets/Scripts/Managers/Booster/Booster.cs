using System;

/// <summary>
/// A ticket multiplier (Influence) active until ExpirationTime (UTC).
/// </summary>
[Serializable]
public class Booster
{
	public bool Active;
	public BoosterType Type;
	public DateTime ExpirationTime;
	public int Influence = 1;

	// Server booster names ("super", "MEGA", ...) to the type; anything else is NONE.
	public static BoosterType GetTypeFromString(string name)
	{
		BoosterType type;
		if (!string.IsNullOrEmpty(name) && Enum.TryParse<BoosterType>(name.Trim(), true, out type))
			return type;

		return BoosterType.NONE;
	}

	// Seconds a booster bought offline lasts.
	public static double GetExpirationOffline(BoosterType type)
	{
		switch (type)
		{
			case BoosterType.SUPER:
				return 15 * 60;
			case BoosterType.MEGA:
				return 30 * 60;
			case BoosterType.EPIC:
				return 60 * 60;
		}
		return 0;
	}

	// Ticket multiplier of a booster bought offline.
	public static int GetInfluenceOffline(BoosterType type)
	{
		switch (type)
		{
			case BoosterType.SUPER:
				return 2;
			case BoosterType.MEGA:
				return 3;
			case BoosterType.EPIC:
				return 5;
		}
		return 1;
	}
}
