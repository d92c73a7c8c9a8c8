using System;
using TALNETRO;
using UnityEngine;

/// <summary>
/// Guards ticket awards against a device clock set back and against resubmitting the same offline score.
/// </summary>
public class CheatCatchManager
{
	private const string KEY_1 = "CHEAT_KEY";
	private const string KEY_2 = "CHEAT_SALT";
	// Slack for clock drift between device and server (seconds).
	private const long CLOCK_TOLERANCE = 3600;

	private static CheatCatchManager _instance;

	public static CheatCatchManager Instance
	{
		get
		{
			if (_instance == null)
				_instance = new CheatCatchManager();
			return _instance;
		}
	}

	private long _lastKnownDBTime = -1;

	// The server's time (Unix seconds) of the last product info.
	public void SetLastKnownDBTime(long time)
	{
		_lastKnownDBTime = time;
	}

	// Most challenge tickets allowed: none while the device clock lies before the server's last known time.
	public long ChallengeTicketAmount
	{
		get
		{
			if (_lastKnownDBTime > 0 && DateTimeOffset.UtcNow.ToUnixTimeSeconds() + CLOCK_TOLERANCE < _lastKnownDBTime)
				return 0;
			return long.MaxValue;
		}
	}

	public long GetLastSubmittedOfflineScoreForGame(string gameName)
	{
		string stored = PlayerPrefs.GetString(Constants.LAST_SUBMITTED_HIGH_SCORE_POST + gameName, string.Empty);
		if (stored == string.Empty)
			return -1;
		return Encryption.DecryptLong(KEY_1, KEY_2, stored);
	}

	public void SetLastSubmittedOfflineScoreForGame(string gameName, long score)
	{
		PlayerPrefs.SetString(Constants.LAST_SUBMITTED_HIGH_SCORE_POST + gameName, Encryption.Encrypt(KEY_1, KEY_2, score));
	}
}
