/*
 * Keeps the logged-in player's data in static fields shared by every scene. Ticket counts and
 * level numbers stay as encrypted strings and are decrypted with the KEY_1/KEY_2 pair only when
 * read. GetXpPercent turns lifetime tickets into progress through the current level.
 * CheckForLevelUp stores a newly reached level in PlayerPrefs and must run while Level still holds
 * the old level. ResetParams leaves notificationString, currentCharacter and characterData as they
 * are.
 */
using UnityEngine;
using TALNETRO;
using LanlaTix;

/// <summary>
/// The logged-in player's session profile. Numbers are kept encrypted as strings (TALNETRO.Encryption).
/// </summary>
public static class PlayerProfile
{
	#region Profile
	public static string Name;
	public static string FirstName = string.Empty;
	public static string LastName = string.Empty;
	public static string FbId = string.Empty;
	public static string Email = string.Empty;
	public static string profileImage = string.Empty;
	public static string Birthday = string.Empty;
	public static bool Gender;
	public static string CharityID = string.Empty;
	public static string notificationString = string.Empty;
	public static CHARACTER currentCharacter = CHARACTER.Frendal;
	public static CharacterData[] characterData;

	public static UserRefInfo userRefInfo = new UserRefInfo(string.Empty);
	public static UserDailyInfo userDailyInfo = new UserDailyInfo(string.Empty);

	/// <summary>
	/// Both an empty id and "0" count as no charity.
	/// </summary>
	public static bool IsCharity
	{
		get { return !string.IsNullOrEmpty(CharityID) && CharityID != "0"; }
	}
	#endregion

	#region Flags
	public static bool IsDailyViewed;
	public static bool IsTutorialViewed;
	public static bool IsDrawViewed;
	public static bool refUsed;
	public static string DailyResetTime = string.Empty;
	#endregion

	#region Tickets and level (encrypted)
	public static string DrawPoints = string.Empty;
	public static string LifeTimePoints = string.Empty;
	public static string BankTickets = string.Empty;
	public static string LastDrawCredit = string.Empty;
	public static LevelInfo Level = new LevelInfo();
	public static string LevelName = string.Empty;
	#endregion

	/// <summary>
	/// Every Decrypt call here uses this key and salt pair, so the stored values must have been
	/// encrypted with the same two strings.
	/// </summary>
	private const string KEY_1 = "PLAYER_PROFILE_KEY";
	private const string KEY_2 = "PLAYER_PROFILE_SALT";

	// Share of the current level's XP range the lifetime tickets have covered (0..1).
	public static float GetXpPercent()
	{
		long xp = Encryption.DecryptLong(KEY_1, KEY_2, LifeTimePoints);
		long start = Encryption.DecryptLong(KEY_1, KEY_2, Level.StartXp);
		long end = Encryption.DecryptLong(KEY_1, KEY_2, Level.EndXp);
		// An empty or inverted range gives 0 instead of dividing by zero or by a negative span.
		if (end <= start)
			return 0f;

		// Example: start 1000, end 2000 and 1500 lifetime tickets give 0.5. Below start clamps to
		// 0, and past end clamps to 1.
		return Mathf.Clamp01((float)(xp - start) / (end - start));
	}

	// Called before Level is replaced: keeps the level the player has just reached when it is above the current one.
	public static void CheckForLevelUp(long newLevel)
	{
		long currentLevel = Encryption.DecryptLong(KEY_1, KEY_2, Level.Number);
		// A current level of 0 or less records nothing. From 3, a new level of 4 stores "4", while
		// 3 or lower stores nothing.
		if (currentLevel > 0 && newLevel > currentLevel)
		{
			// This leaves an earlier stored value in place until a higher level overwrites it.
			PlayerPrefs.SetString("BigTimeLastLevelUp", newLevel.ToString());
		}
	}

	// Back to the state before any profile was loaded (logout, reset).
	public static void ResetParams()
	{
		// Name goes back to null, its starting value, while the other text fields go back to empty
		// strings.
		Name = null;
		FirstName = string.Empty;
		LastName = string.Empty;
		FbId = string.Empty;
		Email = string.Empty;
		profileImage = string.Empty;
		Birthday = string.Empty;
		Gender = false;
		CharityID = string.Empty;
		userRefInfo = new UserRefInfo(string.Empty);
		userDailyInfo = new UserDailyInfo(string.Empty);

		IsDailyViewed = false;
		IsTutorialViewed = false;
		IsDrawViewed = false;
		refUsed = false;
		DailyResetTime = string.Empty;

		DrawPoints = string.Empty;
		LifeTimePoints = string.Empty;
		BankTickets = string.Empty;
		LastDrawCredit = string.Empty;
		Level = new LevelInfo();
		LevelName = string.Empty;
	}
}
