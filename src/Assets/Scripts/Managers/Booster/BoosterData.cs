public static class BoosterData
{
	// Same values as the global BoosterType.
	public enum BoosterType
	{
		/// <summary>
		/// NONE must stay 0; the rest follow as 1, 2, 3.
		/// </summary>
		NONE = 0,
		SUPER,
		MEGA,
		EPIC
	}
}
