/*
 * Keeps one OfflineData snapshot in memory and stores it as JSON in a file under
 * persistentDataPath. The first access to Instance loads that file. Save copies the profile, the
 * pots, the draw countdown and the booster into the snapshot before writing. The countdown is
 * stored with the time it was saved, so GetCountDownTime can subtract the time that has passed
 * since. The level values are decrypted, advanced and encrypted again.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using TALNETRO;
using UnityEngine;

/// <summary>
/// The player's snapshot for playing offline, kept as a file under Application.persistentDataPath
/// (loaded on first use).
/// </summary>
public class OfflineCache
{
	private const string KEY_1 = "OFFLINE_KEY";
	private const string KEY_2 = "OFFLINE_SALT";

	private static OfflineCache _instance;

	public static OfflineCache Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new OfflineCache();
				// Loading happens only on first access, so later changes to the file on disk are
				// not read again.
				_instance.Load(Constants.FILENAME);
			}
			return _instance;
		}
	}

	private OfflineData _data = new OfflineData();

	public OfflineData Data
	{
		get { return _data; }
	}

	#region Save

	// Takes the current profile, pots, draw countdown and booster into the snapshot and writes it.
	public void Save(string fileName)
	{
		// Without a profile name, the profile fields keep the values the snapshot already held.
		if (PlayerProfile.Name != null)
		{
			_data.Name = PlayerProfile.Name;
			_data.FName = PlayerProfile.FirstName;
			_data.LName = PlayerProfile.LastName;
			_data.FbId = PlayerProfile.FbId;
			_data.PersonalCode = PlayerProfile.userRefInfo.personalRefCode;
			_data.DrawPoints = PlayerProfile.DrawPoints;
			_data.LifeTimePoints = PlayerProfile.LifeTimePoints;
			_data.BankTickets = PlayerProfile.BankTickets;
			_data.Lv = PlayerProfile.Level.Number;
			_data.StartXp = PlayerProfile.Level.StartXp;
			_data.EndXp = PlayerProfile.Level.EndXp;
		}

		if (Pots.Instance.AllPots != null)
		{
			// The new Pots shares the same AllPots array rather than copying it.
			Pots pots = new Pots();
			pots.AllPots = Pots.Instance.AllPots;
			pots.AvgTicket = Pots.Instance.AvgTicket;
			_data.PotManager = pots;
		}

		_data.IsAnnouncement = Constants.IS_ANNOUNCEMENT;
		if (Constants.TIME_TO_DRAW != null)
		{
			// The announcement countdown is used while announcing, or whenever it is 0 or more.
			// Example: not announcing, announcement -1 and draw 300 saves 300.
			_data.CountDownSeconds = Constants.IS_ANNOUNCEMENT || Constants.TIME_TO_DRAW.timeLeftInSecondsToAnnouncement >= 0
				? Constants.TIME_TO_DRAW.timeLeftInSecondsToAnnouncement
				: Constants.TIME_TO_DRAW.timeLeftInSeconds;
			_data.CountDownSavedAt = DateTime.UtcNow;
		}

		_data.ActiveBooster = BoosterManager.Instance.ActiveBooster;
		Write(fileName);
	}

	public void SaveSerializeOnly(string fileName)
	{
		Write(fileName);
	}

	public void SaveBoosterOnly(string fileName)
	{
		_data.ActiveBooster = BoosterManager.Instance.ActiveBooster;
		Write(fileName);
	}

	public void ClearData(string fileName)
	{
		string path = FilePath(fileName);
		if (File.Exists(path))
		{
			File.Delete(path);
		}
		// The in-memory snapshot is reset as well as the file, so later saves start from empty
		// data.
		_data = new OfflineData();
	}

	#endregion

	// Seconds left to the draw (or announcement) saved last, counted down to now; -1 when unknown.
	public long GetCountDownTime()
	{
		if (_data.CountDownSeconds < 0)
			return -1;

		// Example: 120 s saved 50 s ago gives 70; saved 200 s ago it gives 0, never a negative
		// value.
		long passed = (long)(DateTime.UtcNow - _data.CountDownSavedAt).TotalSeconds;
		return Math.Max(0L, _data.CountDownSeconds - passed);
	}

	// Levels up the snapshot while its lifetime tickets pass the level's end, each level spanning as many tickets as the last.
	public void UpdateOfflineLevelData()
	{
		long lifeTime = Encryption.DecryptLong(KEY_1, KEY_2, _data.LifeTimePoints);
		long level = Encryption.DecryptLong(KEY_1, KEY_2, _data.Lv);
		long start = Encryption.DecryptLong(KEY_1, KEY_2, _data.StartXp);
		long end = Encryption.DecryptLong(KEY_1, KEY_2, _data.EndXp);
		long span = end - start;
		// A span of zero or less would make the loop below run forever, so the values are left
		// unchanged.
		if (span <= 0)
			return;

		// Example: level 3, 100 to 200, lifetime 450 goes to level 4 (200 to 300), then 5 (300 to
		// 400), then 6 (400 to 500).
		while (lifeTime >= end)
		{
			level++;
			start = end;
			end += span;
		}

		_data.Lv = Encryption.Encrypt(KEY_1, KEY_2, level);
		_data.StartXp = Encryption.Encrypt(KEY_1, KEY_2, start);
		_data.EndXp = Encryption.Encrypt(KEY_1, KEY_2, end);
	}

	#region File

	private static string FilePath(string fileName)
	{
		return Path.Combine(Application.persistentDataPath, fileName);
	}

	private void Load(string fileName)
	{
		string path = FilePath(fileName);
		if (!File.Exists(path))
			return;

		try
		{
			OfflineData data = JsonConvert.DeserializeObject<OfflineData>(File.ReadAllText(path));
			// A file holding null JSON keeps the current data. Only JSON errors are caught; file
			// errors are not.
			if (data != null)
			{
				_data = data;
			}
		}
		catch (JsonException e)
		{
			Debug.Log("OfflineCache: cannot read " + path + ": " + e.Message);
		}
	}

	private void Write(string fileName)
	{
		// The folder is created first, and the whole file is overwritten on each write.
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(FilePath(fileName), JsonConvert.SerializeObject(_data));
	}

	#endregion
}
