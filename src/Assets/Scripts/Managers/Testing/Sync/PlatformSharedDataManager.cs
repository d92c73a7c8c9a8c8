/*
 * Keeps per-user records in a text file in a directory derived from the persistent data path, and
 * reconciles them with server data. The file holds the last user's ID, then '}', then each
 * record's combined string joined by '{'. Start creates the list and loads the file.
 * SyncCurrentUserInfo runs later with fresh server data: it decides whether the server or the
 * stored record wins and sets _dataReadyToUse. That flag gates updateData, run every frame, and
 * saveData. On pause the data is saved and the flag cleared; on resume the file is reloaded and
 * SyncFromResume reapplies the record.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LanlaTix;
using UnityEngine;

public class PlatformSharedDataManager : MonoBehaviour
{
	private static PlatformSharedDataManager _instance;
	private string _currentUserID = string.Empty;

	public static PlatformSharedDataManager Instance
	{
		get
		{
			// Reuses a scene instance if one exists and creates a new GameObject only when none is
			// found.
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(PlatformSharedDataManager)) as PlatformSharedDataManager;
				if (_instance == null)
				{
					_instance = new GameObject("PlatformSharedDataManager").AddComponent<PlatformSharedDataManager>();
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// loadData splits on these two characters, so a field containing either would split a record
	/// apart.
	/// </summary>
	private const char _userSeparator = '{';

	private const char _masterDataSeparator = '}';

	/// <summary>
	/// -1 until a high score reply parses; OnGetCurrentGameHighScoreSucceed overwrites it.
	/// </summary>
	private long _highestScoreForGame = -1;

	public long HighestScoreForGame { get { return _highestScoreForGame; } }

	private bool _serverIsAhead;

	private SharedAppData _currentUserAppData;

	private List<SharedAppData> _sharedAppDataList;

	/// <summary>
	/// Set on pause so the resume branch runs only after a real pause and not on a first unpause.
	/// </summary>
	private bool _pausedManager = false;

	/// <summary>
	/// Blocks saveData and updateData until SyncCurrentUserInfo has run, and again from pause until
	/// a resume sync sets it.
	/// </summary>
	private bool _dataReadyToUse;

	/// <summary>
	/// SyncFromResume returns early until SyncCurrentUserInfo has compared with the server once.
	/// </summary>
	private bool _comparedWithServer;

	/// <summary>
	/// True only when loadData read non-empty text; with no file data both sync methods skip all
	/// record handling.
	/// </summary>
	private bool _foundDataForKey = false;

	/// <summary>
	/// Raised by SyncFromResume when the record holds bank tickets; nothing in this class clears
	/// it.
	/// </summary>
	public bool BankTicketsNeedUpdate = false;

	private FileInfo _androidSharedFile = null;

	private string _androidKeyChainPath = string.Empty;

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	private void Start()
	{
		// The list must exist before loadData, which adds loaded records to it.
		_sharedAppDataList = new List<SharedAppData>();
		initializeService();
		loadData();
		PlatformOfferRewardsManager.Instance.loadReceivedTicketsForGames();
		if (ExclusiveConstants.MINI_GAME_HAS_LEVELS)
		{
			// Subscribed only for games with levels, matching the GetUserScoreLB calls in the sync
			// methods.
			NetworkCommunication.OnGetHighScoreSucceed += OnGetCurrentGameHighScoreSucceed;
			NetworkCommunication.OnGetHighScoreFailed += OnGetCurrentGameHighScoreFailed;
		}
	}

	private void initializeService()
	{
		// Reset first, so if the directory cannot be used, saveData and loadData skip file access.
		_androidSharedFile = null;
		string persistentDataPath = Application.persistentDataPath;
		if (persistentDataPath != string.Empty)
		{
			// Replace returns the path unchanged when the first string is not in it, so the file
			// then sits in the app's own data folder.
			_androidKeyChainPath = persistentDataPath.Replace("com.fenletra.letsleap", "com.fenletra.shared");
			PlatformDebugConsole.Print("**** DANA save path " + _androidKeyChainPath);
			if (!Directory.Exists(_androidKeyChainPath))
			{
				Directory.CreateDirectory(_androidKeyChainPath);
			}
			if (Directory.Exists(_androidKeyChainPath))
			{
				_androidSharedFile = new FileInfo(_androidKeyChainPath + "/sharedkey.txt");
			}
		}
	}

	private void addNewUser(string appID, string appToken, string userID, string accessToken)
	{
		// A record whose UserID is already in the list is left untouched; the new one is not
		// added.
		if (!doesUserExist(appID, appToken, userID, accessToken))
		{
			PlatformDebugConsole.Print("**** DANA ADDING NEW SharedAppData user");
			SharedAppData sharedAppData = new SharedAppData();
			sharedAppData.AppID = appID;
			sharedAppData.AppToken = appToken;
			sharedAppData.UserID = userID;
			sharedAppData.AccessToken = accessToken;
			sharedAppData.UserType = LoginManager.Instance.loginType.ToString();
			// Email and password come from PlayerPrefs only when set, so
			// AutomaticallyLogInCurrentUser can later replay an email login.
			if (PlayerPrefs.GetString("BigTimeEmail", string.Empty) != string.Empty)
			{
				sharedAppData.UserEmail = PlayerPrefs.GetString("BigTimeEmail", string.Empty);
			}
			if (PlayerPrefs.GetString("BigTimePassword", string.Empty) != string.Empty)
			{
				sharedAppData.UserPass = PlayerPrefs.GetString("BigTimePassword", string.Empty);
			}
			if (_sharedAppDataList != null)
			{
				_sharedAppDataList.Add(sharedAppData);
			}
		}
	}

	private bool doesUserExist(string appID, string appToken, string userID, string accessToken)
	{
		// Only UserID is compared; the other arguments do not affect the result.
		if (_sharedAppDataList != null && _sharedAppDataList.Count > 0)
		{
			for (int i = 0; i < _sharedAppDataList.Count; i++)
			{
				if (_sharedAppDataList[i].UserID == userID)
				{
					return true;
				}
			}
		}
		return false;
	}

	private void saveData()
	{
		if (!_dataReadyToUse)
		{
			return;
		}
		if (_currentUserAppData != null)
		{
			// Stored in UTC as "yyyy-MM-dd HH:mm:ss", the form IsServerTimeAhead splits on space,
			// '-' and ':'.
			string date = DateTime.UtcNow.ToString("yyyy-MM-dd");
			string time = DateTime.UtcNow.ToString("HH:mm:ss");
			_currentUserAppData.LastSaveTime = string.Empty + date + " " + time + string.Empty;
		}
		PlatformDebugConsole.Print("*** DANA PLATFORMSHAREDDATAMANAGER SAVING!!!!");
		string savedData = string.Empty;
		// Example: current ID 7 and records A and B give the text 7}A{B, where A and B are each
		// record's combined string.
		if (_currentUserAppData != null || _sharedAppDataList != null)
		{
			savedData = savedData + _currentUserID + string.Empty + _masterDataSeparator;
		}
		if (_sharedAppDataList != null)
		{
			for (int i = 0; i < _sharedAppDataList.Count; i++)
			{
				savedData += _sharedAppDataList[i].GetCombinedDataString();
				// The separator goes only between records, so there is none after the last.
				if (i < _sharedAppDataList.Count - 1)
				{
					savedData += _userSeparator;
				}
				PlatformDebugConsole.Print("*** DANA saving GetSharedInformation " + _sharedAppDataList[i].GetSharedInformation());
			}
		}
		if (_androidSharedFile != null)
		{
			StreamWriter streamWriter;
			if (!_androidSharedFile.Exists)
			{
				streamWriter = _androidSharedFile.CreateText();
			}
			else
			{
				// Deleting and recreating truncates the old content before the new text is
				// written.
				_androidSharedFile.Delete();
				streamWriter = _androidSharedFile.CreateText();
			}
			streamWriter.WriteLine(savedData);
			streamWriter.Close();
		}
	}

	private void loadData()
	{
		_foundDataForKey = false;
		string savedData = null;
		if (_androidSharedFile != null && _androidSharedFile.Exists)
		{
			StreamReader streamReader = File.OpenText(_androidKeyChainPath + "/sharedkey.txt");
			string fileText = streamReader.ReadToEnd();
			streamReader.Close();
			savedData = fileText;
		}
		if (savedData != null && savedData != string.Empty)
		{
			_foundDataForKey = true;
			PlatformDebugConsole.Print("**** DANA PlatformSharedDataManager loaded data, length = " + savedData.Length);
			// Split always returns at least one element, so savedParts[0] exists; text without '}'
			// leaves usersData empty.
			string[] savedParts = savedData.Split(_masterDataSeparator);
			if (savedParts.Length > 0)
			{
				_currentUserID = savedParts[0];
				PlatformDebugConsole.Print("**** DANA PlatformSharedDataManager last user who played was userID = " + _currentUserID);
				string usersData = ((savedParts.Length > 1) ? savedParts[1] : string.Empty);
				string[] userEntries = usersData.Split(_userSeparator);
				if (userEntries.Length > 0)
				{
					for (int i = 0; i < userEntries.Length; i++)
					{
						if (userEntries[i] != null)
						{
							SharedAppData sharedAppData = new SharedAppData();
							sharedAppData.LoadInCombinedData("1", userEntries[i]);
							// Merging by UserID updates records already in memory instead of
							// duplicating them on each resume reload.
							AddNewOrExistingSharedUserData(sharedAppData);
						}
					}
					PlatformDebugConsole.Print("*** DANA BigTimeAppID " + PlayerPrefs.GetString("BigTimeAppID", string.Empty) + " BigTimeUserID " + PlayerPrefs.GetString("BigTimeUserID", string.Empty));
					if (_sharedAppDataList != null && _sharedAppDataList.Count > 0)
					{
						// Walks backwards so RemoveAt does not shift an unvisited entry into the
						// current index.
						for (int i = _sharedAppDataList.Count - 1; i >= 0; i--)
						{
							// The literal string "null" marks an unset field; a record missing any
							// key field is dropped.
							if (_sharedAppDataList[i].AccessToken == "null" || _sharedAppDataList[i].AppID == "null" || _sharedAppDataList[i].AppToken == "null" || _sharedAppDataList[i].UserID == "null" || _sharedAppDataList[i].LastSaveTime == "null")
							{
								_sharedAppDataList.RemoveAt(i);
							}
						}
					}
					// Prefer the user who last played; otherwise fall back to the credentials
					// saved in PlayerPrefs, which clears the current user if any is empty.
					SharedAppData userWithUserID = GetUserWithUserID(_currentUserID);
					if (userWithUserID != null)
					{
						_currentUserAppData = userWithUserID;
						PlatformDebugConsole.Print("*** DANA Set current user to the last user that played userID " + _currentUserAppData.UserID);
					}
					else
					{
						SetCurrentUser(PlayerPrefs.GetString("BigTimeAppID", string.Empty), PlayerPrefs.GetString("BigTimeAppToken", string.Empty), PlayerPrefs.GetString("BigTimeUserID", string.Empty), PlayerPrefs.GetString("BigTimeUserAccessToken", string.Empty));
					}
				}
			}
		}
	}

	private bool updateData()
	{
		if (!_dataReadyToUse)
		{
			return false;
		}
		if (_currentUserAppData != null)
		{
			// Runs every frame via Update; before the first sync, or while paused, this does
			// nothing.
			return _currentUserAppData.UpdateData();
		}
		return false;
	}

	/// <summary>
	/// Server wins on a higher level, a higher lifetime credit, or a later save time. With no
	/// stored server time it returns false. Once a server time exists, a missing current record or
	/// a "null" LastSaveTime gives true.
	/// </summary>
	private bool IsServerTimeAhead(UserInfo serverUserInfo)
	{
		if (_currentUserAppData != null)
		{
			if (serverUserInfo.level != string.Empty)
			{
				// The level arrives as a string; Convert.ToInt64 throws if it is not numeric.
				long serverLevel = Convert.ToInt64(serverUserInfo.level);
				if (serverLevel > _currentUserAppData.LastLevel)
				{
					return true;
				}
			}
			if (serverUserInfo.lifetimeCredit > _currentUserAppData.LifeTimeCredit)
			{
				return true;
			}
		}
		string serverSaveTime = string.Empty;
		// The server's last save time is kept encrypted in PlayerPrefs and must decrypt to the
		// same "yyyy-MM-dd HH:mm:ss" form as LastSaveTime.
		string encryptedTime = PlayerPrefs.GetString("bt-lst", string.Empty);
		if (encryptedTime == string.Empty)
		{
			return false;
		}
		serverSaveTime = TALNETRO.Encryption.Decrypt("ENCRYPTION_PASSWORD", "ENCRYPTION_SALT", encryptedTime);
		PlatformDebugConsole.Print("**** DANA last server update was at " + serverSaveTime);
		PlatformDebugConsole.Print("**** DANA _currentUserAppData " + _currentUserAppData);
		if (_currentUserAppData != null && _currentUserAppData.LastSaveTime != "null")
		{
			PlatformDebugConsole.Print("**** DANA last sharedkey update was at " + _currentUserAppData.LastSaveTime);
			string[] sharedDateTime = _currentUserAppData.LastSaveTime.Split(' ');
			string sharedDate = sharedDateTime[0];
			string sharedTime = sharedDateTime[1];
			string[] sharedDateParts = sharedDate.Split('-');
			int sharedYear = int.Parse(sharedDateParts[0]);
			int sharedMonth = int.Parse(sharedDateParts[1]);
			int sharedDay = int.Parse(sharedDateParts[2]);
			string[] serverDateTime = serverSaveTime.Split(' ');
			string serverDate = serverDateTime[0];
			string serverTime = serverDateTime[1];
			string[] serverDateParts = serverDate.Split('-');
			int serverYear = int.Parse(serverDateParts[0]);
			int serverMonth = int.Parse(serverDateParts[1]);
			int serverDay = int.Parse(serverDateParts[2]);
			// Date parts are compared field by field; an earlier server date falls through all
			// checks to false.
			if (serverYear > sharedYear)
			{
				return true;
			}
			if (serverYear == sharedYear && serverMonth > sharedMonth)
			{
				return true;
			}
			if (serverYear == sharedYear && serverMonth == sharedMonth && serverDay > sharedDay)
			{
				return true;
			}
			// Only on the same date are times compared. Equal times count as server ahead because
			// of >=: shared 10:00:05 against server 10:00:05 gives true, shared 10:00:06 gives
			// false.
			if (serverDate == sharedDate)
			{
				string[] sharedTimeParts = sharedTime.Split(':');
				int sharedHour = int.Parse(sharedTimeParts[0]);
				int sharedMinute = int.Parse(sharedTimeParts[1]);
				int sharedSecond = int.Parse(sharedTimeParts[2]);
				string[] serverTimeParts = serverTime.Split(':');
				int serverHour = int.Parse(serverTimeParts[0]);
				int serverMinute = int.Parse(serverTimeParts[1]);
				int serverSecond = int.Parse(serverTimeParts[2]);
				if (serverHour > sharedHour)
				{
					return true;
				}
				if (serverHour == sharedHour && serverMinute > sharedMinute)
				{
					return true;
				}
				if (serverHour == sharedHour && serverMinute == sharedMinute && serverSecond >= sharedSecond)
				{
					return true;
				}
			}
		}
		else
		{
			return true;
		}
		return false;
	}

	public bool ReceivedDailyToday()
	{
		if (_currentUserAppData == null) return false;
		PlatformDebugConsole.Print("**** DANA last daily received at " + _currentUserAppData.LastDayBoostReceived);
		string today = DateTime.UtcNow.ToString("yyyy-MM-dd");
		// Works only if LastDayBoostReceived is stored in the same UTC "yyyy-MM-dd" form.
		if (today != _currentUserAppData.LastDayBoostReceived)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Requires a current record; both callers check it first. A non-"null" expiry not in
	/// "MM/dd/yyyy HH:mm:ss" makes ParseExact throw.
	/// </summary>
	private bool HasCurrentSharedBoosterExpired()
	{
		if (_currentUserAppData.BoosterExpireTime == "null")
		{
			return true;
		}
		// An expiry exactly equal to now already counts as expired.
		if (DateTime.ParseExact(_currentUserAppData.BoosterExpireTime, "MM/dd/yyyy HH:mm:ss", null) <= DateTime.UtcNow)
		{
			return true;
		}
		return false;
	}

	public SharedAppData GetUserWithUserID(string userID)
	{
		if (_sharedAppDataList != null && _sharedAppDataList.Count > 0)
		{
			// Returns the first match by UserID, or null.
			for (int i = 0; i < _sharedAppDataList.Count; i++)
			{
				if (_sharedAppDataList[i].UserID == userID)
				{
					return _sharedAppDataList[i];
				}
			}
		}
		return null;
	}

	public void SetCurrentUser(string appID, string appToken, string userID, string accessToken)
	{
		// All four values must be non-empty; otherwise the current record is cleared while
		// _currentUserID keeps its old value.
		if (appID != string.Empty && appToken != string.Empty && userID != string.Empty && accessToken != string.Empty)
		{
			PlatformDebugConsole.Print("**** DANA PlatformSharedDataManager setting current user");
			if (!doesUserExist(appID, appToken, userID, accessToken))
			{
				PlatformDebugConsole.Print("**** DANA PlatformSharedDataManager user does not exist adding a new user");
				addNewUser(appID, appToken, userID, accessToken);
				if (_sharedAppDataList != null && _sharedAppDataList.Count > 0)
				{
					// addNewUser appends, so the last element is the record just created.
					_currentUserAppData = _sharedAppDataList[_sharedAppDataList.Count - 1];
					_currentUserID = _currentUserAppData.UserID;
				}
			}
			else if (_sharedAppDataList != null && _sharedAppDataList.Count > 0)
			{
				// The loop does not stop at a match, so with duplicate UserIDs the last one
				// becomes current.
				for (int i = 0; i < _sharedAppDataList.Count; i++)
				{
					if (_sharedAppDataList[i].UserID == userID)
					{
						_currentUserAppData = _sharedAppDataList[i];
						_currentUserID = _currentUserAppData.UserID;
					}
				}
			}
		}
		else
		{
			_currentUserAppData = null;
		}
	}

	public UserInfo SyncCurrentUserInfo(UserInfo userInfo, UserRefInfo userRefInfo, UserDailyInfo userDialyInfo)
	{
		PlatformDebugConsole.Print("**** DANA SyncCurrentUserInfo");
		if (ExclusiveConstants.MINI_GAME_HAS_LEVELS)
		{
			NetworkCommunication.Instance.GetUserScoreLB("GameLetsLeap");
		}
		if (!_foundDataForKey)
		{
			_dataReadyToUse = true;
			return userInfo;
		}
		if (_currentUserAppData != null)
		{
			// Flags are only copied into PlayerPrefs when true; a false record value never clears
			// an existing local flag.
			if (_currentUserAppData.FollowedTwitter)
			{
				int followedTwitter = (_currentUserAppData.FollowedTwitter ? 1 : 0);
				string encryptedFlag = TALNETRO.Encryption.Encrypt("ENCRYPTION_PASSWORD", "TWITTER_FLAG_SALT", followedTwitter);
				PlayerPrefs.SetString("btfut", encryptedFlag);
			}
			if (_currentUserAppData.LikedFacebook)
			{
				PlayerPrefs.SetInt("BigTimePlayerLikedUsOnFacebook", _currentUserAppData.LikedFacebook ? 1 : 0);
			}
			// The booster is applied only when a daily boost was recorded and the stored expiry is
			// still in the future.
			if (_currentUserAppData.LastDayBoostReceived != "null" && !HasCurrentSharedBoosterExpired())
			{
				AutomaticallyAssignBoosterFromCurrentUser();
			}
			// Checks the plain flag first and then the encrypted copy; the default encrypts 0, so
			// a missing key reads as not used.
			bool usedReferralCode = PlayerPrefs.GetInt("urcc", 0) == 1;
			if (!usedReferralCode)
			{
				string encryptedInt = PlayerPrefs.GetString("urccstr", TALNETRO.Encryption.Encrypt("ENCRYPTION_PASSWORD", "ENCRYPTION_SALT", 0));
				usedReferralCode = TALNETRO.Encryption.DecryptInt("ENCRYPTION_PASSWORD", "ENCRYPTION_SALT", encryptedInt) == 1;
			}
			_currentUserAppData.UsedReferralCode = usedReferralCode;
			if (_currentUserAppData.CompletedFirstTimeTutorial)
			{
				PlayerPrefs.SetInt("BigTimeFirstTimeTutorial", _currentUserAppData.CompletedFirstTimeTutorial ? 1 : 0);
				Constants.IS_FIRST_TIME_TUTORIAL = false;
			}
			if (_currentUserAppData.ReceivedTicketsForGames != "null")
			{
				// Comma-separated list; each entry is passed to the rewards manager on its own.
				string[] array = _currentUserAppData.ReceivedTicketsForGames.Split(',');
				if (array.Length > 0)
				{
					for (int i = 0; i < array.Length; i++)
					{
						PlatformOfferRewardsManager.Instance.updateReceivedTickets(array[i]);
					}
				}
			}
			// Must run after the record's fields are copied above, because the winner decides
			// which data is returned.
			_serverIsAhead = IsServerTimeAhead(userInfo);
			_comparedWithServer = true;
			PlatformDebugConsole.Print("**** DANA SyncCurrentUserInfo _serverIsAhead is " + _serverIsAhead);
			if (_serverIsAhead)
			{
				_dataReadyToUse = true;
				_currentUserAppData.SetUserInfoWithServer(userInfo, userRefInfo, userDialyInfo);
				return userInfo;
			}
			PlatformDebugConsole.Print("**** DANA SyncCurrentUserInfo Syncing with sharedData ");
			_currentUserAppData.MergeServerInfoWithSharedData(userInfo, userRefInfo, userDialyInfo);
			userInfo = _currentUserAppData.userInfoData;
		}
		_dataReadyToUse = true;
		return userInfo;
	}

	private void SyncFromResume()
	{
		if (!_comparedWithServer)
		{
			return;
		}
		if (!_foundDataForKey)
		{
			return;
		}
		if (_currentUserAppData != null)
		{
			if (_currentUserAppData.FollowedTwitter)
			{
				int followedTwitter = (_currentUserAppData.FollowedTwitter ? 1 : 0);
				string encryptedFlag = TALNETRO.Encryption.Encrypt("ENCRYPTION_PASSWORD", "TWITTER_FLAG_SALT", followedTwitter);
				PlayerPrefs.SetString("btfut", encryptedFlag);
			}
			if (_currentUserAppData.LikedFacebook)
			{
				PlayerPrefs.SetInt("BigTimePlayerLikedUsOnFacebook", _currentUserAppData.LikedFacebook ? 1 : 0);
			}
			if (_currentUserAppData.LastDayBoostReceived != "null" && !HasCurrentSharedBoosterExpired())
			{
				AutomaticallyAssignBoosterFromCurrentUser();
			}
			bool usedReferralCode = PlayerPrefs.GetInt("urcc", 0) == 1;
			if (!usedReferralCode)
			{
				string encryptedInt = PlayerPrefs.GetString("urccstr", TALNETRO.Encryption.Encrypt("ENCRYPTION_PASSWORD", "ENCRYPTION_SALT", 0));
				usedReferralCode = TALNETRO.Encryption.DecryptInt("ENCRYPTION_PASSWORD", "ENCRYPTION_SALT", encryptedInt) == 1;
			}
			_currentUserAppData.UsedReferralCode = usedReferralCode;
			if (_currentUserAppData.CompletedFirstTimeTutorial)
			{
				PlayerPrefs.SetInt("BigTimeFirstTimeTutorial", _currentUserAppData.CompletedFirstTimeTutorial ? 1 : 0);
				Constants.IS_FIRST_TIME_TUTORIAL = false;
			}
			if (_currentUserAppData.ReceivedTicketsForGames != "null")
			{
				string[] array = _currentUserAppData.ReceivedTicketsForGames.Split(',');
				if (array.Length > 0)
				{
					for (int i = 0; i < array.Length; i++)
					{
						PlatformOfferRewardsManager.Instance.updateReceivedTickets(array[i]);
					}
				}
			}
			if (_currentUserAppData.UserChallengesData != null)
			{
				if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
				{
					PlatformPanelManager.Instance.UpdateChallengesWithSharedKey();
				}
				else
				{
					SceneManager.Instance.UpdateChallengesWithSharedKey();
				}
			}
			// When the stored server info wins, only the high score is refetched and the UI keeps
			// its current values.
			_serverIsAhead = IsServerTimeAhead(_currentUserAppData.LastServerUserInfoData);
			if (_serverIsAhead)
			{
				_dataReadyToUse = true;
				if (ExclusiveConstants.MINI_GAME_HAS_LEVELS)
				{
					NetworkCommunication.Instance.GetUserScoreLB("GameLetsLeap");
				}
				return;
			}
			PlatformDebugConsole.Print("**** DANA SyncFromResume Syncing with sharedData ");
			// The stored record wins here, so the top strip, draw points and level bar are redrawn
			// from its data.
			ForegroundManager.Instance.stripPanel.SetUserData(_currentUserAppData.userInfoData, _currentUserAppData.userRefInfoData, _currentUserAppData.userDailyInfoData);
			ForegroundManager.Instance.stripPanel.SetPlayerData(_currentUserAppData.userInfoData);
			PlayerProfile.DrawPoints = TALNETRO.Encryption.Encrypt("ENCRYPTION_PASSWORD", "ENCRYPTION_SALT", _currentUserAppData.userInfoData.currentCredit);
			ForegroundManager.Instance.stripPanel.UpdateTicketOnly(true);
			ForegroundManager.Instance.stripPanel.UpdateLevelBar();
			if (ForegroundManager.Instance.stripPanel.Online != null && ForegroundManager.Instance.stripPanel.Online.isActiveAndEnabled)
			{
				ForegroundManager.Instance.stripPanel.Online.UpdateStripPanel();
			}
			// -1 means the record holds no bank tickets.
			if (_currentUserAppData.BankTickets != -1)
			{
				BankTicketsNeedUpdate = true;
			}
			_dataReadyToUse = true;
		}
	}

	private void Update()
	{
		updateData();
	}

	private void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			PlatformDebugConsole.Print("**** DANA PlatformSharedDataManager OnApplicationPause");
			// Order matters: update and save while _dataReadyToUse is still true, since saveData
			// returns early once it is cleared.
			updateData();
			saveData();
			_pausedManager = true;
			_dataReadyToUse = false;
		}
		else if (_pausedManager)
		{
			PlatformDebugConsole.Print("**** DANA PlatformSharedDataManager OnApplicationResume");
			// Resume redoes path setup and reloads the file, so changes written while paused are
			// merged into the list before syncing.
			initializeService();
			loadData();
			SyncFromResume();
			_pausedManager = false;
		}
	}

	public bool AutomaticallyLogInCurrentUser()
	{
		bool result = false;
		bool correctUserID = true;
		if (_currentUserAppData != null)
		{
			if (_currentUserAppData.UserType == LOGIN_TYPE.FACEBOOK.ToString())
			{
				if (SavedFBUserID == "null")
				{
					correctUserID = false;
				}
				// A Facebook token for a different user than the saved one blocks auto-login and
				// forces the credential reset below.
				if (Facebook.Unity.AccessToken.CurrentAccessToken != null && Facebook.Unity.AccessToken.CurrentAccessToken.UserId != SavedFBUserID)
				{
					correctUserID = false;
					PlatformDebugConsole.Print("**** DANA AccessToken.CurrentAccessToken.UserId " + Facebook.Unity.AccessToken.CurrentAccessToken.UserId);
				}
				PlatformDebugConsole.Print("**** DANA correctUserID " + correctUserID);
				PlatformDebugConsole.Print("**** DANA SavedFBUserID " + SavedFBUserID);
			}
		}
		if (PlayerPrefs.GetString("BigTimeUserID", string.Empty) != string.Empty && correctUserID)
		{
			return result;
		}
		if (_currentUserAppData != null)
		{
			if (_currentUserAppData.UserType == LOGIN_TYPE.FACEBOOK.ToString())
			{
				_currentUserAppData.FacebookUser = true;
				PlayerPrefs.SetString("BigTimeGuestID", string.Empty);
				PlayerPrefs.SetInt("BigTimePlayerHasAgreedToTerms", 1);
				LoginManager.Instance.AgreementComplete = true;
				// A Facebook record logs in only if this device already marked a Facebook user and
				// the IDs match.
				if (PlayerPrefs.GetInt("BigTimeFacebookUser", 0) == 1 && correctUserID)
				{
					result = true;
				}
				else
				{
					result = false;
				}
			}
			else if (_currentUserAppData.UserType == LOGIN_TYPE.EMAIL.ToString())
			{
				EmailInfo emailInfo = new EmailInfo();
				emailInfo.email = _currentUserAppData.UserEmail;
				emailInfo.password = _currentUserAppData.UserPass;
				PlayerPrefs.SetString("BigTimeEmail", _currentUserAppData.UserEmail);
				PlayerPrefs.SetString("BigTimePassword", _currentUserAppData.UserPass);
				PlayerPrefs.SetInt("BigTimePlayerHasAgreedToTerms", 1);
				LoginManager.Instance.AgreementComplete = true;
				result = true;
			}
		}
		if (result)
		{
			PlayerPrefs.SetString("BigTimeAppID", _currentUserAppData.AppID);
			PlayerPrefs.SetString("BigTimeAppToken", _currentUserAppData.AppToken);
			PlayerPrefs.SetString("BigTimeUserID", _currentUserAppData.UserID);
			PlayerPrefs.SetString("BigTimeUserAccessToken", _currentUserAppData.AccessToken);
		}
		else
		{
			PlayerPrefs.SetString("BigTimeAppID", string.Empty);
			PlayerPrefs.SetString("BigTimeAppToken", string.Empty);
			PlayerPrefs.SetString("BigTimeUserID", string.Empty);
			PlayerPrefs.SetString("BigTimeUserAccessToken", string.Empty);
		}
		return result;
	}

	public void AutomaticallyAssignBoosterFromCurrentUser()
	{
		if (_currentUserAppData != null)
		{
			Booster booster = new Booster();
			booster.Active = true;
			booster.Type = (BoosterType)_currentUserAppData.BoosterType;
			booster.ExpirationTime = DateTime.ParseExact(_currentUserAppData.BoosterExpireTime, "MM/dd/yyyy HH:mm:ss", null);
			booster.Influence = _currentUserAppData.BoosterInfluence;
			// The old cache key is removed before assigning, then rewritten from the active
			// booster's type.
			PlayerPrefs.DeleteKey("BigTimeOfflineBoosterCache");
				BoosterManager.Instance.ActiveBooster = booster;
			if (BoosterManager.Instance.ActiveBooster != null)
			{
				PlayerPrefs.SetInt("BigTimeOfflineBoosterCache", (int)BoosterManager.Instance.ActiveBooster.Type);
				OfflineCache.Instance.SaveBoosterOnly("bigtime-offline");
			}
		}
	}

	public bool HasAchievedLevel(long level)
	{
		// Without a current record no level counts as achieved.
		if (_currentUserAppData != null && level <= _currentUserAppData.LastLevel)
		{
			return true;
		}
		return false;
	}

	public void SetLastLevel(long level)
	{
		if (_currentUserAppData != null)
		{
			_currentUserAppData.LastLevel = level;
		}
	}

	public void LogOutCurrentUser()
	{
		// Set before saveData so the file records no last user; the next load then falls back to
		// PlayerPrefs credentials. saveData writes only while data is ready.
		_currentUserID = "null";
		saveData();
		SavedFBUserID = "null";
		_currentUserAppData = null;
	}

	public bool IsAFacebookUser()
	{
		if (_currentUserAppData != null)
		{
			return _currentUserAppData.FacebookUser;
		}
		return false;
	}

	private void AddNewOrExistingSharedUserData(SharedAppData newSharedData)
	{
		if (newSharedData != null)
		{
			if (_sharedAppDataList != null && _sharedAppDataList.Count > 0)
			{
				SharedAppData sharedAppData = null;
				for (int i = 0; i < _sharedAppDataList.Count; i++)
				{
					if (newSharedData.UserID == _sharedAppDataList[i].UserID)
					{
						sharedAppData = _sharedAppDataList[i];
						// Pushing i past Count ends the loop after the first match.
						i += _sharedAppDataList.Count;
					}
				}
				if (sharedAppData != null)
				{
					// The existing object is updated in place, so a _currentUserAppData reference
					// into the list stays valid across reloads.
					sharedAppData.updateDataFromResume(newSharedData);
				}
				else
				{
					_sharedAppDataList.Add(newSharedData);
				}
			}
			else
			{
				_sharedAppDataList.Add(newSharedData);
			}
		}
		newSharedData = null;
	}

	public void RefreshCurrentUserWithServerDataForDraw()
	{
		if (_currentUserAppData != null)
		{
			// Makes server values authoritative for the record, then refreshes draw points and the
			// strip from them.
			_currentUserAppData.UseServerDataAsMaster();
			PlayerProfile.DrawPoints = TALNETRO.Encryption.Encrypt("ENCRYPTION_PASSWORD", "ENCRYPTION_SALT", _currentUserAppData.userInfoData.currentCredit);
			ForegroundManager.Instance.stripPanel.UpdateTicketOnly(true);
			ForegroundManager.Instance.stripPanel.UpdateLevelBar();
		}
	}

	public Dictionary<string, int> GetUserChallengesData()
	{
		if (_currentUserAppData != null)
		{
			return _currentUserAppData.UserChallengesData;
		}
		return null;
	}

	public string SavedFBUserID
	{
		get
		{
			// The default is the encryption of "null", so a missing key decrypts to "null", the
			// value the login checks test for.
			string encryptedString = PlayerPrefs.GetString("fbui", TALNETRO.Encryption.Encrypt("ENCRYPTION_PASSWORD", "ENCRYPTION_SALT", "null"));
			return TALNETRO.Encryption.Decrypt("ENCRYPTION_PASSWORD", "ENCRYPTION_SALT", encryptedString);
		}
		set
		{
			PlatformDebugConsole.Print("Saving new FACEBOOK_USER_ID_KEY " + value);
			string encryptedValue = TALNETRO.Encryption.Encrypt("ENCRYPTION_PASSWORD", "ENCRYPTION_SALT", value);
			PlayerPrefs.SetString("fbui", encryptedValue);
		}
	}

	public void OnGetCurrentGameHighScoreSucceed(string data)
	{
		if (data != null)
		{
			long result = 0;
			// A reply that does not parse as a number leaves the previous high score unchanged.
			if (long.TryParse(data, out result))
			{
				_highestScoreForGame = result;
			}
		}
	}
	public void OnGetCurrentGameHighScoreFailed()
	{
	}
}
