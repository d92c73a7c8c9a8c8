/*
 * Tracks which reward ids the player has already received, keeps them in PlayerPrefs and grants a
 * one-time app bonus credit. Ids enter _receivedTicketList only through updateReceivedTickets,
 * which skips duplicates and OPEN_MOREGAMES and rewrites the encrypted comma-separated copy;
 * loadReceivedTicketsForGames feeds the saved ids back through that same method.
 * CallForCurrentAppRewardCredit either asks NetworkCommunication for the credit, whose success
 * event leads to CallForCurrentAppRewardCreditSuccess, or records the NONE ticket directly. The
 * instance is found or created on first access and kept across scene loads.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using GameSparks.Api.Responses;
using TALNETRO;
public class PlatformOfferRewardsManager : MonoBehaviour
{
    #region Singleton

    private static PlatformOfferRewardsManager _instance;

    #endregion

    // Reward Block Types
    public enum REWARDTYPE
    {
        /// <summary>
        /// NONE (0) doubles as the ticket id of the one-time app bonus credit; the other values are
        /// reward ids checked by IsRewardAvailable, and TOTAL equals the count of values before it.
        /// </summary>
        NONE = 0,
        OPEN_BIGTIME = 1,
        OPEN_DOUBLEDOUBLE = 2,
        OPEN_TOWERINGTILES = 3,
        OPEN_OCTAGLOW = 4,
        OPEN_MOREGAMES = 5,
        OPEN_BLISSFUL = 6,
        OPEN_COUNTERQUEST = 7,
        OPEN_JAZZBALL = 8,
        OPEN_BRAINBATTLE = 9,
        OPEN_MANNEQUIN = 10,
        OPEN_SABERSLASH = 11,
        OPEN_SOLITAIRE = 12,
        OPEN_HEXAGLOW = 13,
        OPEN_FREECELL = 14,
        TOTAL = 15
    };

    /// <summary>
    /// Ids of rewards already granted, in the order received and without duplicates, since
    /// updateReceivedTickets checks Contains before adding.
    /// </summary>
    private List<int> _receivedTicketList = new List<int>();

    public static PlatformOfferRewardsManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(PlatformOfferRewardsManager)) as PlatformOfferRewardsManager;
                if (_instance == null)
                {
                    _instance = new GameObject("PlatformOfferRewardsManager").AddComponent<PlatformOfferRewardsManager>();
                }
            }

            return _instance;
        }
    }

    void Awake()
    {
        // The ticket list and event subscriptions last across scene loads because this object is
        // never destroyed on load.
        DontDestroyOnLoad(gameObject);

        PlayerPrefs.DeleteKey("BT_RewardedR");

        // Network results arrive through these static events; OnDisable removes the handlers
        // again.
        NetworkCommunication.OnAddedAppBonusCreditSucceed += OnAddedAppBonusCreditSucceed;
        NetworkCommunication.OnAddedAppBonusCreditFailed += OnAddedAppBonusCreditFailed;
    }

    private void OnDisable()
    {
        NetworkCommunication.OnAddedAppBonusCreditSucceed -= OnAddedAppBonusCreditSucceed;
        NetworkCommunication.OnAddedAppBonusCreditFailed -= OnAddedAppBonusCreditFailed;
    }

    public List<int> getReceivedTicketList()
    {
        // Returns the list itself, so a caller that changes it changes this manager's state
        // without saving it.
        return _receivedTicketList;
    }

    public string getReceivedTicketListsString()
    {
        // Joins ids with commas and no trailing separator, e.g. the list [0, 3, 12] gives
        // "0,3,12".
        string ticketstring = string.Empty;
        for (int i = 0; i < _receivedTicketList.Count; i++)
        {
            if (i == 0)
            {
                ticketstring += "" + _receivedTicketList[i] + "";
            }
            else
            {
                ticketstring += "," + _receivedTicketList[i] + "";
            }
        }
        return ticketstring;
    }

    public bool updateReceivedTickets(string appReward)
    {
        bool rewarded = false;
        // int.Parse throws FormatException on text that is not an integer, so loaded or passed
        // values must be plain numbers.
        int currentEventIndex = int.Parse(appReward);
        // OPEN_MOREGAMES is never recorded, so IsRewardAvailable keeps returning true for it.
        if (currentEventIndex == (int)REWARDTYPE.OPEN_MOREGAMES) return false;

        if (!_receivedTicketList.Contains(currentEventIndex))
        {
            _receivedTicketList.Add(currentEventIndex);

            rewarded = true;
        }

        // Saves even when the id was already present, so every accepted call rewrites the
        // PlayerPrefs entry.
        saveReceivedTicketsForGames();
        return rewarded;
    }

    void saveReceivedTicketsForGames()
    {
        string ticketstring = getReceivedTicketListsString();
        string encryted = Encryption.Encrypt("ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_IV_PLACEHOLDER", ticketstring);
        PlayerPrefs.SetString("BT_RGTickets", encryted);
    }

    public void loadReceivedTicketsForGames()
    {
        string encryted = PlayerPrefs.GetString("BT_RGTickets", string.Empty);

        if (encryted != string.Empty)
        {
            string decryted = Encryption.Decrypt("ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_IV_PLACEHOLDER", encryted);

            // Each comma-separated id goes back through updateReceivedTickets, which skips
            // duplicates and rewrites the saved entry once per id.
            string[] ticklist = decryted.Split(',');
            if (ticklist.Length > 0)
            {
                for (int t = 0; t < ticklist.Length; t++)
                {
                    updateReceivedTickets(ticklist[t]);
                }
            }

        }
    }

    //Connect to APP
    public long GetReward()
    {
        // Returns -1 once the NONE ticket is recorded or while offline, otherwise the configured
        // APP_BONUS_CREDIT.
        int eventIndex = (int)REWARDTYPE.NONE;

        if (_receivedTicketList.Contains(eventIndex))
        {
            return -1;
        }

        if (NetworkCommunication.Instance.isOnline == false)
        {
            return -1;
        }

        return ExclusiveConstants.APP_BONUS_CREDIT;
    }

    // Check if the bonus should be available
    public bool IsRewardAvailable(REWARDTYPE rewardType)
    {
        // Get the event id 
        int eventIndex = (int)rewardType;
        // Already-received ids are unavailable; outside the single-game platform OPEN_BIGTIME is
        // too, and every other case, including the platform check below, returns true.
        if (_receivedTicketList.Contains(eventIndex))
        {
            return false;
        }
        if (ExclusiveConstants.SINGLE_GAME_PLATFORM == false && rewardType == REWARDTYPE.OPEN_BIGTIME)
        {
            return false;
        }
        if(ExclusiveConstants.SINGLE_GAME_PLATFORM)
        {
            if(rewardType == REWARDTYPE.OPEN_BIGTIME || rewardType == REWARDTYPE.OPEN_MOREGAMES)
            {
                return true;
            }
        }

        return true;
    }

    public void CallForCurrentAppRewardCredit()
    {
        if (NetworkCommunication.Instance.isOnline == false)
        {
            return;
        }

        // GetBonusEventID returns string.Empty on both of its branches as written, so this call
        // goes to AddRewardToUserData.
        string eventId = GetBonusEventID();

        if (eventId != string.Empty)
        {
            // A success reported for "Bonus" comes back through OnAddedAppBonusCreditSucceed,
            // which awards the credit.
            NetworkCommunication.Instance.AddAppBonusCredit("Bonus", eventId, 1, GetBonusEventCode());
        }
        else
        {
            AddRewardToUserData();
        }
    }

    public string GetBonusEventID()
    {
        int eventIndex = (int)REWARDTYPE.NONE;

        if (_receivedTicketList.Contains(eventIndex) || NetworkCommunication.Instance.isOnline == false)
        {
            return string.Empty;
        }

        return string.Empty;
    }

    public string GetBonusEventCode()
    {
        int eventIndex = (int)REWARDTYPE.NONE;

        if (_receivedTicketList.Contains(eventIndex) || NetworkCommunication.Instance.isOnline == false)
        {
            return string.Empty;
        }

        return string.Empty;
    }

    private void CallForCurrentAppRewardCreditSuccess()
    {
        bool result = false;
        // Nothing is granted when APP_BONUS_CREDIT is zero or negative; otherwise recording the
        // NONE ticket returns true only the first time, so the credit is added once.
        if (ExclusiveConstants.APP_BONUS_CREDIT > 0)
        {
            result = updateReceivedTickets(((int)REWARDTYPE.NONE).ToString());
            if(result)
            {
                // DrawPoints is stored encrypted, so it is decrypted, increased and encrypted
                // again; e.g. 100 stored points and a credit of 50 leave 150.
                long drawPoints = Encryption.DecryptLong("ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_IV_PLACEHOLDER", PlayerProfile.DrawPoints) + ExclusiveConstants.APP_BONUS_CREDIT;
                PlayerProfile.DrawPoints = Encryption.Encrypt("ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_IV_PLACEHOLDER", drawPoints);

                ForegroundManager.Instance.stripPanel.UpdateTicketOnly(true);
                ForegroundManager.Instance.stripPanel.UpdateLevelBar();

                // The analytics event names the current platform game, or "Big Time" outside the
                // single-game platform.
                if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
                {
                    Analytics.CustomEvent("Ads Completed Per User", new Dictionary<string, object>
                    {
                        { "Game Name", PlatformPanelManager.Instance.gameInfo.GameName }
                    });
                }
                else
                {
                    Analytics.CustomEvent("Ads Completed Per User", new Dictionary<string, object>
                    {
                        { "Game Name", "Big Time" }
                    });

                }
            }
        }
    }

    // Added App Bonus Credit Callbacks
    private void OnAddedAppBonusCreditSucceed(string gameName)
    {
        PlatformDebugConsole.Print("*** OnAddedAppBonusCreditSucceed gameName " + gameName);

        // Only the "Bonus" name that CallForCurrentAppRewardCredit sends triggers the award, which
        // goes through the singleton Instance.
        if (gameName == "Bonus")
        {
            Instance.AwardAddedAppBonusCredit();   
        }
    }

    private void OnAddedAppBonusCreditFailed()
    {
        PlatformDebugConsole.Print("*** OnAddedAppBonusCreditFailed ");
    }

    public void AwardAddedAppBonusCredit()
    {
        CallForCurrentAppRewardCreditSuccess();
    }

    /// <summary>
    /// Records the NONE ticket without adding DrawPoints, so afterwards GetReward returns -1 and
    /// CallForCurrentAppRewardCreditSuccess grants nothing.
    /// </summary>
    public void AddRewardToUserData()
    {
        updateReceivedTickets(((int)REWARDTYPE.NONE).ToString());
    }
}
