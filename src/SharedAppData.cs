/*
 * Holds one user's app, credential, ticket, booster, level and challenge values and moves them
 * between three forms: a comma-joined string of separately encrypted fields, the LanlaTix info
 * objects, and live game state from PlayerProfile, PlayerPrefs and the managers. UpdateData pulls
 * game state into the fields and reports whether anything changed. GetCombinedDataString
 * serializes the fields, and LoadInCombinedData or updateDataFromResume bring values back. Both
 * loaders finish with RefreshUserInfoWithData, which writes into userInfoData.
 * SetUserInfoWithServer or MergeServerInfoWithSharedData must therefore supply the info objects
 * before any load. Defaults of "null", -1, 0 and false act as unset markers that the refresh step
 * skips.
 */
using UnityEngine;
using System.Collections.Generic;

public class SharedAppData
{
	/// <summary>
	/// Every piece of the combined string is encrypted and decrypted with this pair, so changing
	/// either value makes earlier saved strings unreadable by LoadInCombinedData; UpdateData uses
	/// KEY_1 with other second keys to read game values.
	/// </summary>
	private const string KEY_1 = "winrgames-bigtime";
	private const string KEY_2 = "shared-apps";
	
	/// <summary>
	/// These starting values are the unset markers: RefreshUserInfoWithData leaves the matching
	/// userInfoData field alone while a field still holds "null", -1 or 0, and the challenge and
	/// name code test for "null" in the same way.
	/// </summary>
	public string AppID = "null";
	public string AppToken = "null";
	public string UserID = "null";
	public string AccessToken = "null";
	public long DrawTickets = -1;
	public string LastSaveTime = "null";
	public bool FollowedTwitter = false;
	public bool DailyViewed = false;
	public bool LikedFacebook = false;
	public int BoosterType = 0;
	public string BoosterExpireTime = "null";
	public bool UsedReferralCode = false;
	public string UserType = "null";
	public string UserEmail = "null";
	public string UserPass = "null";
	public string LastDayBoostReceived = "null";
	public int BoosterInfluence = 0;
	public long BankTickets = -1;
	public bool CompletedFirstTimeTutorial = false;
	public string QueuedTALNETROOffers = "null";
	public string RewardedTALNETROOffers = "null";
	public long LastLevel = -1;
	public long MinLevelXP = -1;
	public long MaxLevelXP = -1;
	public long LifeTimeCredit = -1;
	public string LastDayDrawServerRuledForDraw = "null";
	public string ReceivedTicketsForGames = "null";
	public string Name = "null";
	public bool FacebookUser = false;
 
	/// <summary>
	/// Working info that RefreshUserInfoWithData writes into; the private fields below keep the
	/// values last passed to SetUserInfoWithServer so UseServerDataAsMaster can put them back.
	/// </summary>
	public LanlaTix.UserInfo userInfoData;
	public LanlaTix.UserRefInfo userRefInfoData;
	public LanlaTix.UserDailyInfo userDailyInfoData;
	
	//internal variables
	private LanlaTix.UserInfo _serverUserInfoData;
	private LanlaTix.UserRefInfo _serverUserRefInfoData;
	private LanlaTix.UserDailyInfo _serverUserDailyInfoData;
	
	/// <summary>
	/// Challenge key to best value seen; every merge path keeps the larger value, so entries are
	/// added or raised, never lowered or removed.
	/// </summary>
	private Dictionary<string, int> _userChallenges = new Dictionary<string, int>();
	public Dictionary<string, int> UserChallengesData
	{
		get { return _userChallenges; }
	}
	
	public LanlaTix.UserInfo LastServerUserInfoData
	{
		get { return _serverUserInfoData; }
	}
	
	/// <summary>
	/// Getter joins the pairs as "key,value|", e.g. {a-Challenge:3, b-Challenge:7} gives
	/// "a-Challenge,3|b-Challenge,7|" in dictionary order, and returns "null" instead of an empty
	/// string; the setter merges rather than replaces.
	/// </summary>
	public string UserCompletedChallenges
	{
		get
		{
			string result = string.Empty;
			foreach (KeyValuePair<string, int> kvp in _userChallenges)
			{
				if (kvp.Key != string.Empty)
				{
					result += (string.Empty + kvp.Key + "," + kvp.Value + "|");
				}
			}
			
			if (result != string.Empty)
			{
				return result;
			}
			else
			{
				return "null";
			}
		}
		set
		{
			// Splitting "a,3|a,5|" on '|' gives "a,3", "a,5" and a trailing empty piece that is
			// skipped; for the repeated key the larger value wins, so a ends at 5. Each non-empty
			// piece must be key,number: no comma or a non-numeric value throws.
			string raw = value;
			if (raw != null && raw != "null")
			{
				string[] challengeList = raw.Split('|');
				for (int i = 0; i < challengeList.Length; i++)
				{
					if (challengeList[i] != null && challengeList[i].Length > 0 && challengeList[i] != string.Empty)
					{
						string[] challengeData = challengeList[i].Split(',');
						if (challengeData[0] != null && challengeData[0] != string.Empty &&
							challengeData[1] != null && challengeData[1] != string.Empty)
						{
							if (_userChallenges.ContainsKey(challengeData[0]) == true)
							{
								if (_userChallenges[challengeData[0]] < int.Parse(challengeData[1]))
								{
									_userChallenges[challengeData[0]] = int.Parse(challengeData[1]);
								}
							}
							else
							{
								_userChallenges.Add(challengeData[0], int.Parse(challengeData[1]));
							}
						}
					}
				}
			}
		}
	}
	
	
	/// <summary>
	/// The order here is the stored format: LoadInCombinedData reads indexes 0 to 28 in this same
	/// order, so a new field has to be appended at the end of both methods. Booleans go out as 1 or
	/// 0 and come back through DecryptInt == 1. A comma inside any encrypted piece would shift
	/// every later index on load.
	/// </summary>
	public string GetCombinedDataString()
	{
		string result = string.Empty
		+ TALNETRO.Encryption.Encrypt(KEY_1, KEY_2, AppID) + "," 
		+ TALNETRO.Encryption.Encrypt(KEY_1, KEY_2, AppToken) + "," 
		+ TALNETRO.Encryption.Encrypt(KEY_1, KEY_2, UserID) + "," 
		+ TALNETRO.Encryption.Encrypt(KEY_1, KEY_2, AccessToken) + "," 
		+ TALNETRO.Encryption.Encrypt(KEY_1, KEY_2, DrawTickets) + "," 
		+ TALNETRO.Encryption.Encrypt(KEY_1, KEY_2, LastSaveTime) + "," 
		+ TALNETRO.Encryption.Encrypt(KEY_1, KEY_2, FollowedTwitter == true ? 1 : 0) + "," 
		+ TALNETRO.Encryption.Encrypt(KEY_1, KEY_2, DailyViewed == true ? 1 : 0) + "," 
		+ TALNETRO.Encryption.Encrypt(KEY_1, KEY_2, LikedFacebook == true ? 1 : 0) + "," 
		+ TALNETRO.Encryption.Encrypt(KEY_1, KEY_2, BoosterType) + "," 
		+ TALNETRO.Encryption.Encrypt(KEY_1, KEY_2, BoosterExpireTime) + "," 
		+ TALNETRO.Encryption.Encrypt(KEY_1, KEY_2, UsedReferralCode == true ? 1 : 0) + "," 
		+ TALNETRO.Encryption.Encrypt(KEY_1, KEY_2, UserType) + "," 
		+ TALNETRO.Encryption.Encrypt(KEY_1, KEY_2, UserEmail) + "," 
		+ TALNETRO.Encryption.Encrypt(KEY_1, KEY_2, UserPass) + "," 
		+ TALNETRO.Encryption.Encrypt(KEY_1, KEY_2, LastDayBoostReceived) + "," 
		+ TALNETRO.Encryption.Encrypt(KEY_1, KEY_2, BoosterInfluence) + "," 
		+ TALNETRO.Encryption.Encrypt(KEY_1, KEY_2, BankTickets) + "," 
		+ TALNETRO.Encryption.Encrypt(KEY_1, KEY_2, CompletedFirstTimeTutorial == true ? 1 : 0) + "," 
		+ TALNETRO.Encryption.Encrypt(KEY_1, KEY_2, QueuedTALNETROOffers) + "," 
		+ TALNETRO.Encryption.Encrypt(KEY_1, KEY_2, RewardedTALNETROOffers) + "," 
		+ TALNETRO.Encryption.Encrypt(KEY_1, KEY_2, LastLevel) + "," 
		+ TALNETRO.Encryption.Encrypt(KEY_1, KEY_2, MinLevelXP) + "," 
		+ TALNETRO.Encryption.Encrypt(KEY_1, KEY_2, MaxLevelXP) + ","
		+ TALNETRO.Encryption.Encrypt(KEY_1, KEY_2, LifeTimeCredit) + "," 
		+ TALNETRO.Encryption.Encrypt(KEY_1, KEY_2, LastDayDrawServerRuledForDraw) + ","
		+ TALNETRO.Encryption.Encrypt(KEY_1, KEY_2, ReceivedTicketsForGames) + ","
		+ TALNETRO.Encryption.Encrypt(KEY_1, KEY_2, Name) + ","
		+ TALNETRO.Encryption.Encrypt(KEY_1, KEY_2, UserCompletedChallenges)
		+ string.Empty;
		
		return result;
	}
	
	/// <summary>
	/// Only version "1" is read; any other version, or null or empty data, leaves every field
	/// unchanged and skips the refresh. Each index is checked against Length, so a shorter string
	/// fills only its leading fields: a 24-piece string stops after MaxLevelXP and keeps the
	/// current values for the rest.
	/// </summary>
	public void LoadInCombinedData(string version, string data)
	{
		if (version == "1" && data != null && data != string.Empty)
		{
			string[] pureData = data.Split(',');
			if (pureData.Length > 0)
			{
				if (pureData[0] != null)
				{
					AppID = TALNETRO.Encryption.Decrypt(KEY_1, KEY_2, pureData[0]);
				}
				if (pureData.Length > 1 && pureData[1] != null)
				{
					AppToken = TALNETRO.Encryption.Decrypt(KEY_1, KEY_2, pureData[1]);
				}
				if (pureData.Length > 2 && pureData[2] != null)
				{
					UserID = TALNETRO.Encryption.Decrypt(KEY_1, KEY_2, pureData[2]);
				}
				if (pureData.Length > 3 && pureData[3] != null)
				{
					AccessToken = TALNETRO.Encryption.Decrypt(KEY_1, KEY_2, pureData[3]);
				}
				if (pureData.Length > 4 && pureData[4] != null)
				{
					DrawTickets = TALNETRO.Encryption.DecryptLong(KEY_1, KEY_2, pureData[4]);
				}
				if (pureData.Length > 5 && pureData[5] != null)
				{
					LastSaveTime = TALNETRO.Encryption.Decrypt(KEY_1, KEY_2, pureData[5]);
				}
				if (pureData.Length > 6 && pureData[6] != null)
				{
					FollowedTwitter = (TALNETRO.Encryption.DecryptInt(KEY_1, KEY_2, pureData[6]) == 1 ? true : false);
				}
				if (pureData.Length > 7 && pureData[7] != null)
				{
					DailyViewed = (TALNETRO.Encryption.DecryptInt(KEY_1, KEY_2, pureData[7]) == 1 ? true : false);
				}
				if (pureData.Length > 8 && pureData[8] != null)
				{
					LikedFacebook = (TALNETRO.Encryption.DecryptInt(KEY_1, KEY_2, pureData[8]) == 1 ? true : false);
				}
				if (pureData.Length > 9 && pureData[9] != null)
				{
					BoosterType = TALNETRO.Encryption.DecryptInt(KEY_1, KEY_2, pureData[9]);
				}
				if (pureData.Length > 10 && pureData[10] != null)
				{
					BoosterExpireTime = TALNETRO.Encryption.Decrypt(KEY_1, KEY_2, pureData[10]);
				}
				if (pureData.Length > 11 && pureData[11] != null)
				{
					UsedReferralCode = (TALNETRO.Encryption.DecryptInt(KEY_1, KEY_2, pureData[11]) == 1 ? true : false);
				}
				if (pureData.Length > 12 && pureData[12] != null)
				{
					UserType = TALNETRO.Encryption.Decrypt(KEY_1, KEY_2, pureData[12]);
				}
				if (pureData.Length > 13 && pureData[13] != null)
				{
					UserEmail = TALNETRO.Encryption.Decrypt(KEY_1, KEY_2, pureData[13]);
				}
				if (pureData.Length > 14 && pureData[14] != null)
				{
					UserPass = TALNETRO.Encryption.Decrypt(KEY_1, KEY_2, pureData[14]);
				}
				if (pureData.Length > 15 && pureData[15] != null)
				{
					LastDayBoostReceived = TALNETRO.Encryption.Decrypt(KEY_1, KEY_2, pureData[15]);
				}
				if (pureData.Length > 16 && pureData[16] != null)
				{
					BoosterInfluence = TALNETRO.Encryption.DecryptInt(KEY_1, KEY_2, pureData[16]);
				}
				if (pureData.Length > 17 && pureData[17] != null)
				{
					BankTickets = TALNETRO.Encryption.DecryptLong(KEY_1, KEY_2, pureData[17]);
				}
				if (pureData.Length > 18 && pureData[18] != null)
				{
					CompletedFirstTimeTutorial = (TALNETRO.Encryption.DecryptInt(KEY_1, KEY_2, pureData[18]) == 1 ? true : false);
				}
				if (pureData.Length > 19 && pureData[19] != null)
				{
					QueuedTALNETROOffers = TALNETRO.Encryption.Decrypt(KEY_1, KEY_2, pureData[19]);
				}
				if (pureData.Length > 20 && pureData[20] != null)
				{
					RewardedTALNETROOffers = TALNETRO.Encryption.Decrypt(KEY_1, KEY_2, pureData[20]);
				}
				if (pureData.Length > 21 && pureData[21] != null)
				{
					LastLevel = TALNETRO.Encryption.DecryptLong(KEY_1, KEY_2, pureData[21]);
				}
				if (pureData.Length > 22 && pureData[22] != null)
				{
					MinLevelXP = TALNETRO.Encryption.DecryptLong(KEY_1, KEY_2, pureData[22]);
				}
				if (pureData.Length > 23 && pureData[23] != null)
				{
					MaxLevelXP = TALNETRO.Encryption.DecryptLong(KEY_1, KEY_2, pureData[23]);
				}
				
				if (pureData.Length > 24 && pureData[24] != null)
				{
					LifeTimeCredit = TALNETRO.Encryption.DecryptLong(KEY_1, KEY_2, pureData[24]);
				}
				
				if (pureData.Length > 25 && pureData[25] != null)
				{
					LastDayDrawServerRuledForDraw = TALNETRO.Encryption.Decrypt(KEY_1, KEY_2, pureData[25]);
				}
				
				if (pureData.Length > 26 && pureData[26] != null)
				{
					ReceivedTicketsForGames = TALNETRO.Encryption.Decrypt(KEY_1, KEY_2, pureData[26]);
				}
				
				if (pureData.Length > 27 && pureData[27] != null)
				{
					Name = TALNETRO.Encryption.Decrypt(KEY_1, KEY_2, pureData[27]);
				}
				
				if (pureData.Length > 28 && pureData[28] != null)
				{
					// Assigning through the property merges into _userChallenges, so local
					// challenges missing from the loaded string survive.
					UserCompletedChallenges = TALNETRO.Encryption.Decrypt(KEY_1, KEY_2, pureData[28]);
				}
				
				// Pushes the loaded values into userInfoData, which must already be set, or the
				// unconditional writes in the refresh throw.
				RefreshUserInfoWithData();
			}
		}
	}
	
	/// <summary>
	/// Plain-text, labelled listing of the decrypted field values, in a different order from the
	/// combined string.
	/// </summary>
	public string GetSharedInformation()
	{
		string result = "AppID = " + AppID + ", AppToken " + AppToken + ", UserID " + UserID + ", AccessToken " + AccessToken + 
			", DrawTickets " + DrawTickets + ", BankTickets " + BankTickets + ", LastSaveTime " + LastSaveTime + ", FollowedTwitter " + FollowedTwitter + ", DailyViewed " + 
				DailyViewed + ", LikedFacebook " + LikedFacebook + ", BoosterType " + BoosterType + ", BoosterExpireTime " + BoosterExpireTime + ", UsedReferralCode " + UsedReferralCode + 
				", UserType " + UserType + ", UserEmail " + UserEmail + ", UserPass " + UserPass + ", LastDayBoostReceived " + LastDayBoostReceived + ", BoosterInfluence " + BoosterInfluence + ", CompletedFirstTimeTutorial " + 
				CompletedFirstTimeTutorial + ", QueuedTALNETROOffers " + QueuedTALNETROOffers + ", RewardedTALNETROOffers " + RewardedTALNETROOffers + 
				", LastLevel " + LastLevel + ", MinLevelXP " + MinLevelXP + ", MaxLevelXP " + MaxLevelXP;
				
		result+= (", LifeTimeCredit " + LifeTimeCredit + ", LastDayDrawServerRuledForDraw " + LastDayDrawServerRuledForDraw + ", ReceivedTicketsForGames " +
			ReceivedTicketsForGames + ", Name " + Name + ", UserCompletedChallenges " + UserCompletedChallenges + string.Empty);
		
		return result;
	}
	
	/// <summary>
	/// Both the private and the public field receive each argument: the private one keeps the
	/// server value for UseServerDataAsMaster, and the public one is what RefreshUserInfoWithData
	/// and other code write to.
	/// </summary>
	public void SetUserInfoWithServer(LanlaTix.UserInfo userInfo, LanlaTix.UserRefInfo userRefInfo, LanlaTix.UserDailyInfo userDailyInfo)
	{        
        _serverUserInfoData = userInfo;
		userInfoData = _serverUserInfoData;
		
		_serverUserRefInfoData = userRefInfo;
		userRefInfoData = _serverUserRefInfoData;
		
		_serverUserDailyInfoData = userDailyInfo;
		userDailyInfoData = _serverUserDailyInfoData;
	}
	
	/// <summary>
	/// Server values are set first and then local fields that are not at their unset markers are
	/// written over them, so local data wins wherever it has a value.
	/// </summary>
	public void MergeServerInfoWithSharedData(LanlaTix.UserInfo userInfo, LanlaTix.UserRefInfo userRefInfo, LanlaTix.UserDailyInfo userDailyInfo)
	{
		SetUserInfoWithServer(userInfo, userRefInfo, userDailyInfo);
		RefreshUserInfoWithData();
    }
	
	/// <summary>
	/// DailyViewed is copied even when false, so a local false replaces a server true. The other
	/// fields are copied only when they are not at their unset markers.
	/// </summary>
	private void RefreshUserInfoWithData()
	{
		if (DrawTickets != -1)
		{
			userInfoData.currentCredit = DrawTickets;
		}
		if (LastSaveTime != "null")
		{
			userInfoData.lastUpdate = LastSaveTime;
		}
		userInfoData.dailyDealViewed = DailyViewed;
		if (BoosterType != 0)
		{
			userInfoData.currentBooster = BoosterType;
		}
		if (BankTickets != -1)
		{
			userInfoData.bankCredit = BankTickets;
		}
		if (LifeTimeCredit != -1)
		{
			userInfoData.lifetimeCredit = LifeTimeCredit;
			// Level data applies only if lifetime credit falls in [MinLevelXP, MaxLevelXP): credit
			// 1500 with 1000 and 2000 copies min, max and level. Credit 2500 resets all three to
			// -1 locally, and the raise-only checks in UpdateData can then fill them again.
			if (LifeTimeCredit < MaxLevelXP && LifeTimeCredit >= MinLevelXP)
			{
				if (MinLevelXP != -1)
				{
					userInfoData.minLevel = MinLevelXP;
				}
				if (MaxLevelXP != -1)
				{
					userInfoData.maxLevel = MaxLevelXP;
				}
				if (LastLevel != -1)
				{
					userInfoData.level = LastLevel.ToString();
				}
			}
			else
			{
				MinLevelXP = -1;
				MaxLevelXP = -1;
				LastLevel = -1;
			}
		}
		// Name is "first|last" as built by UpdateData: "Ann|Lee" sets both, while "Ann" with no
		// separator sets only the first name.
		if (Name != "null")
		{
			string[] nameSplit = Name.Split('|');
			if (nameSplit.Length >= 1)
			{
				userInfoData.name = nameSplit[0];
			}
			if (nameSplit.Length >= 2)
			{
				userInfoData.lastName = nameSplit[1];
			}
		}
	}
	
	/// <summary>
	/// Copies another instance over this one. UserID is not taken. DrawTickets and LifeTimeCredit
	/// are taken only if the incoming lifetime credit is at least the current one: with current 800
	/// and incoming 600, both current values stay.
	/// </summary>
	public void updateDataFromResume(SharedAppData newLoadedData)
	{
		if (newLoadedData != null)
   		{
			AppID = newLoadedData.AppID;
			AppToken = newLoadedData.AppToken;
			AccessToken = newLoadedData.AccessToken;
			if (newLoadedData.LifeTimeCredit >= LifeTimeCredit)
			{
				DrawTickets = newLoadedData.DrawTickets;
			}
			LastSaveTime = newLoadedData.LastSaveTime;
			FollowedTwitter = newLoadedData.FollowedTwitter;
			DailyViewed = newLoadedData.DailyViewed;
			LikedFacebook = newLoadedData.LikedFacebook;
			BoosterType = newLoadedData.BoosterType;
			BoosterExpireTime = newLoadedData.BoosterExpireTime;
			UsedReferralCode = newLoadedData.UsedReferralCode;
			UserType = newLoadedData.UserType;
			UserEmail = newLoadedData.UserEmail;
			UserPass = newLoadedData.UserPass;
			LastDayBoostReceived = newLoadedData.LastDayBoostReceived;
			BoosterInfluence = newLoadedData.BoosterInfluence;
			BankTickets = newLoadedData.BankTickets;
			CompletedFirstTimeTutorial = newLoadedData.CompletedFirstTimeTutorial;
			QueuedTALNETROOffers = newLoadedData.QueuedTALNETROOffers;
			RewardedTALNETROOffers = newLoadedData.RewardedTALNETROOffers;
			LastLevel = newLoadedData.LastLevel;
			MinLevelXP = newLoadedData.MinLevelXP;
			MaxLevelXP = newLoadedData.MaxLevelXP;
			if (newLoadedData.LifeTimeCredit >= LifeTimeCredit)
			{
				LifeTimeCredit = newLoadedData.LifeTimeCredit;
			}
			LastDayDrawServerRuledForDraw = newLoadedData.LastDayDrawServerRuledForDraw;
			ReceivedTicketsForGames = newLoadedData.ReceivedTicketsForGames;
			// A "null" or missing incoming name keeps the current one instead of erasing it.
			if (newLoadedData.Name != null && newLoadedData.Name != "null")
			{
				Name = newLoadedData.Name;
			}
			
			// Goes through the merging setter, so challenge values can only rise here.
			if (newLoadedData.UserCompletedChallenges != null && newLoadedData.UserCompletedChallenges != "null")
			{
				UserCompletedChallenges = newLoadedData.UserCompletedChallenges;
			}
			
			RefreshUserInfoWithData();
   		}
	}
	
	/// <summary>
	/// At most once per UTC day, restores the last server info as the working copies and takes
	/// DrawTickets from the server currentCredit. It then stamps today's date, so later calls on
	/// the same day keep local ticket changes. SetUserInfoWithServer must have run first.
	/// </summary>
	public void UseServerDataAsMaster()
	{
		PlatformDebugConsole.Print("**** ROBIN last day server ruled data for drawing purpose was at " + LastDayDrawServerRuledForDraw, false);
		
		string timeDate = System.DateTime.UtcNow.ToString("yyyy-MM-dd");
		// Plain string comparison, so the stored date must use the same "yyyy-MM-dd" format
		// written below.
		if (LastDayDrawServerRuledForDraw == "null" || timeDate != LastDayDrawServerRuledForDraw)
		{
			userInfoData = _serverUserInfoData;
			userRefInfoData = _serverUserRefInfoData;
			userDailyInfoData = _serverUserDailyInfoData;
			DrawTickets = userInfoData.currentCredit;
			LastDayDrawServerRuledForDraw = System.DateTime.UtcNow.ToString("yyyy-MM-dd");
		}
	}
	
	/// <summary>
	/// Syncs fields from current game state and returns true if any changed, stamping LastSaveTime.
	/// Ticket counts and DailyViewed follow the game both ways. The follow, like, referral and
	/// tutorial flags only go from false to true. Level, XP bounds and challenges only rise, and
	/// booster data follows the active booster or is cleared.
	/// </summary>
	public bool UpdateData()
	{
		bool SaveSharedAppData = false;
		
		// PlayerProfile keeps these numbers encrypted with KEY_1 and a different second key, so
		// they are decrypted here before comparing.
		long DrawTicketsTemp = TALNETRO.Encryption.DecryptLong(KEY_1, "awesome-application", PlayerProfile.DrawPoints);
		if (DrawTickets != DrawTicketsTemp)
		{
			DrawTickets = DrawTicketsTemp;
			SaveSharedAppData = true;
		}
		
		long LifeTimeCreditTemp = TALNETRO.Encryption.DecryptLong(KEY_1, "awesome-application", PlayerProfile.LifeTimePoints);
		if (LifeTimeCredit != LifeTimeCreditTemp)
		{
			LifeTimeCredit = LifeTimeCreditTemp;
			SaveSharedAppData = true;
		}
		
		long BankTicketsTemp = TALNETRO.Encryption.DecryptLong(KEY_1, "awesome-application", PlayerProfile.BankTickets);
		if (BankTickets != BankTicketsTemp)
		{
			BankTickets = BankTicketsTemp;
			SaveSharedAppData = true;
		}
		
		// Checked only while false; once true, nothing in this method turns it back.
		if (FollowedTwitter == false)
		{
			string enc = TALNETRO.Encryption.Encrypt(KEY_1, "foll1Twit", 0);
			string foll = PlayerPrefs.GetString("btfut", enc);
			int followedTempInt = TALNETRO.Encryption.DecryptInt(KEY_1, "foll1Twit", foll);
			if (followedTempInt == 1)
			{
				FollowedTwitter = true;
				SaveSharedAppData = true;
			}
		}
		
		bool DailyViewedTemp = PlayerProfile.IsDailyViewed;
		if (DailyViewed != DailyViewedTemp)
		{
			DailyViewed = DailyViewedTemp;
			SaveSharedAppData = true;
		}
		
		// Inside this branch LikedFacebook is false, so the values can differ only when the
		// preference is 1, which is why true is assigned directly.
		if (LikedFacebook == false)
		{
			bool LikedFacebookTemp = PlayerPrefs.GetInt("BigTimePlayerLikedUsOnFacebook", 0) == 1 ? true : false;
			if (LikedFacebook != LikedFacebookTemp)
			{
				LikedFacebook = true;
				SaveSharedAppData = true;
			}
		}
		
		// With an active booster, type, influence and LastDayBoostReceived are rewritten on every
		// call, but only a changed expiration text marks the data for saving.
		if (BoosterManager.Instance.ActiveBooster != null)
		{
			Booster boost = BoosterManager.Instance.ActiveBooster;
			BoosterType = (int)boost.Type;
			BoosterInfluence = boost.Influence;
			LastDayBoostReceived = System.DateTime.UtcNow.ToString("yyyy-MM-dd");
			if (BoosterExpireTime != boost.ExpirationTime.ToString())
			{
				BoosterExpireTime = boost.ExpirationTime.ToString();
				SaveSharedAppData = true;
			}
		}
		else if (BoosterType != 0 || BoosterExpireTime != "null" || BoosterInfluence != 0)
		{
			// No active booster: stored booster values are cleared once, and later calls find them
			// already at their markers and report no change.
			BoosterType = 0;
			BoosterInfluence = 0; 
			BoosterExpireTime = "null";
			SaveSharedAppData = true;
		}
		
		if (UsedReferralCode == false)
		{
			// Referral use counts if either the int preference or the encrypted string preference
			// reads as 1.
			bool usedReferralTemp = PlayerPrefs.GetInt("urcc", 0) == 1 ? true : false;
			if (usedReferralTemp == false)
			{
				string enc = TALNETRO.Encryption.Encrypt(KEY_1, "awesome-application", 0);
				string encrptedReferralCode = PlayerPrefs.GetString("urccstr", enc);
				usedReferralTemp = (TALNETRO.Encryption.DecryptInt(KEY_1, "awesome-application", encrptedReferralCode) == 1);
			}
			if (UsedReferralCode != usedReferralTemp)
			{
				UsedReferralCode = true;
				SaveSharedAppData = true;
			}
		}
		if (CompletedFirstTimeTutorial == false)
		{
			int tutorialTemp = PlayerPrefs.GetInt("BigTimeFirstTimeTutorial", 0);
			if (tutorialTemp == 1)
			{
				CompletedFirstTimeTutorial = true;
				SaveSharedAppData = true;
			}
		}
		
		// Only a non-empty list replaces ReceivedTicketsForGames; an empty list keeps the previous
		// string.
		if (PlatformOfferRewardsManager.Instance.getReceivedTicketList() != null && PlatformOfferRewardsManager.Instance.getReceivedTicketList().Count > 0 &&
			PlatformOfferRewardsManager.Instance.getReceivedTicketListsString() != ReceivedTicketsForGames)
		{
			PlatformDebugConsole.Print("**** ROBIN saving ReceivedTicketsForGames =  " + PlatformOfferRewardsManager.Instance.getReceivedTicketListsString(), false);
			ReceivedTicketsForGames = PlatformOfferRewardsManager.Instance.getReceivedTicketListsString();
			SaveSharedAppData = true;
		}
		 
		// Always "first|last", so empty names still give "|", which differs from the initial
		// "null" and flags a save on the first call.
		string nameCombo = PlayerProfile.FirstName + "|" + PlayerProfile.LastName;
		if (nameCombo != Name)
		{
			Name = nameCombo;
			SaveSharedAppData = true;
		}
		 				
		// Raise-only: a stored level of 5 stays 5 when the profile reports 4. The three blocks
		// start from -1 again after RefreshUserInfoWithData resets them.
		long LastLevelTemp = TALNETRO.Encryption.DecryptLong(KEY_1, "awesome-application", PlayerProfile.Level.Number);
		{
			if (LastLevel < LastLevelTemp)
			{
				LastLevel = LastLevelTemp;
				SaveSharedAppData = true;
			}
		}
		
		long MinxpTemp = TALNETRO.Encryption.DecryptLong(KEY_1, "awesome-application", PlayerProfile.Level.StartXp);
		{
			if (MinLevelXP < MinxpTemp)
			{
				MinLevelXP = MinxpTemp;
				SaveSharedAppData = true;
			}
		}
		
		long MaxxpTemp = TALNETRO.Encryption.DecryptLong(KEY_1, "awesome-application", PlayerProfile.Level.EndXp);
		{
			if (MaxLevelXP < MaxxpTemp)
			{
				MaxLevelXP = MaxxpTemp;
				SaveSharedAppData = true;
			}
		}
		
		// The source table depends on SINGLE_GAME_PLATFORM.
		Dictionary<string, int> challenges = new Dictionary<string, int>();
		if (ExclusiveConstants.SINGLE_GAME_PLATFORM == true)
		{
			challenges = PlatformPanelManager.Instance.Challenges;
		}
		else
		{
			challenges = SceneManager.Instance.Challenges;
		}
		
		if (challenges != null && challenges.Count > 0)
		{
			foreach (KeyValuePair<string, int> challenge in challenges)
			{
				// Only keys containing "-Challenge" are kept, merged by the larger value like the
				// string setter.
				if (challenge.Key.IndexOf("-Challenge") != -1)
				{
					if (_userChallenges.ContainsKey(challenge.Key) == true)
					{
						if (_userChallenges[challenge.Key] < challenges[challenge.Key])
						{
							_userChallenges[challenge.Key] = challenges[challenge.Key];
							SaveSharedAppData = true;
						}
					}
					else
					{
						_userChallenges.Add(challenge.Key, challenge.Value);
						SaveSharedAppData = true;
					}
				}
			}
		}
		
		// LastSaveTime is UTC "yyyy-MM-dd HH:mm:ss" and changes only when some field changed.
		if (SaveSharedAppData == true)
		{
			PlatformDebugConsole.Print("**** ROBIN SHAREDAPPDATA NEEDS SAVING", false);
			string timeDate = System.DateTime.UtcNow.ToString("yyyy-MM-dd");
			string timeHourMin = System.DateTime.UtcNow.ToString("HH:mm:ss");
			LastSaveTime = "" + timeDate + " " + timeHourMin + "";
		}
		
		return SaveSharedAppData;
	}
}
