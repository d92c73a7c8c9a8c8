// Stored as int (NONE = 0 means "no booster"); the name is sent to the server.
public enum BoosterType
{
	NONE = 0,
	SUPER,
	MEGA,
	EPIC
}
