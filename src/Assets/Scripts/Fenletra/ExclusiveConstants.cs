/// <summary>
/// Switches of this build: the single-game (Let's Leap) platform, an endless game without levels.
/// </summary>
public static class ExclusiveConstants
{
	public static readonly bool SINGLE_GAME_PLATFORM = true;
	public static readonly bool MINI_GAME_HAS_LEVELS = false;

	// Tickets of the app bonus event "user_bonus_sp01" (the server's event list sets it).
	public static int APP_BONUS_CREDIT = 0;
}
