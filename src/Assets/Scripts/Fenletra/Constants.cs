/*
 * Holds the app's shared settings and mutable global state in one static class, and keeps money
 * amounts and character unlock levels as strings encrypted with fixed key pairs. The amount paid
 * per invite is cached in encrypted form and saved to PlayerPrefs. Each unlock level is decrypted
 * from its UnlockLV string on first read, with a built-in default until that string is set. Dialog
 * text is read once from a JSON resource with Newtonsoft.Json and looked up by key. The referral
 * link and message are built from PlayerProfile and localized templates. CashData keeps balances
 * encrypted and moves money between them, and the contact list classes flatten names and phones or
 * emails into delimited strings.
 */
using UnityEngine;
using TALNETRO;
using System;
using System.Linq;
using Newtonsoft.Json;

public static class Constants
{
    /// <summary>
    /// KEY_1 and KEY_2 are the key pair passed to Encryption for the per-invite dollar amount and
    /// for every amount stored in CashData; changing either makes values already encrypted with the
    /// old pair unreadable.
    /// </summary>
    public const string KEY_1 = "ENCRYPTION_KEY_1_PLACEHOLDER";
    public const string KEY_2 = "ENCRYPTION_KEY_2_PLACEHOLDER";
    public const string OFF_LINE_ENCRYPT = "OFFLINE_KEY_PLACEHOLDER";
    // Key pairs of the ticket values (StripPanel, NetworkCommunication) and the offline cache file.
    public const string UNIQUE_CODE = "UNIQUE_CODE_PLACEHOLDER";
    public const string PASSCODE = "PASSCODE_PLACEHOLDER";
    public const string SECURITY_NAME_KEY = "SECURITY_NAME_KEY_PLACEHOLDER";
    public const string SECURITY_KEY = "SECURITY_KEY_PLACEHOLDER";
    public const string FILENAME = "bigtime-offline";
    // Key for encrypting the levels on characters for unlocking.
    public const string CHARACTER_KEY_1 = "CHARACTER_SALT_PLACEHOLDER";
    public const string CHARACTER_KEY_2 = "ENCRYPTION_KEY_1_PLACEHOLDER";
    public static readonly bool IS_DRAGON = false;
    public static readonly bool HAS_CHARITY = false;

    public const bool DEBUG = false;
    public const string BIGTIME_PLATFORM_VERSION = "2.9.3";
    public const int BUNDLE_VERSION = 14;
    public const int ASSET_VERSION = 1;
    public const string BA_CHALLENGE = "eid_1969-Challenge";
    public const string BB_CHALLENGE = "CrazyCrane-Challenge";
    public const string DD_CHALLENGE = "DynamicDash-Challenge";
    public const string GG_CHALLENGE = "GustyGrove-Challenge";
    public const string KC_CHALLENGE = "PipeStripes-Challenge";
    public const string CC_CHALLENGE = "ChronoCombine-Challenge";
    public const string CS_CHALLENGE = "CreationStation-Challenge";
    public const string GAG_CHALLENGE = "GalacticGateways-Challenge";
    public const string RR_CHALLENGE = "RoverRanger-Challenge";
    public const string SS_CHALLENGE = "SimpleStrider-Challenge";
    public const string DED_CHALLENGE = "DepthDodge-Challenge";
    public const string OO_CHALLENGE = "OuterOrbit-Challenge";
    public const string TR_CHALLENGE = "TerraRova-Challenge";
    public const string TV_CHALLENGE = "ThrustVector-Challenge";
    public const string TOR_CHALLENGE = "TotalRecall-Challenge";

    public const string KIIP_WIN_0 = "ticket_0";
    public const string KIIP_WIN_1 = "ticket_1";
    public const string KIIP_WIN_1K = "ticket_1K";
    public const string KIIP_WIN_5K = "ticket_5K";
    public const string KIIP_WIN_10K = "ticket_10K";
    public const string KIIP_WIN_20K = "ticket_20K";
    public const string KIIP_WIN_50K = "ticket_50K";
    public const string KIIP_WIN_100K = "ticket_100K";
    public const string KIIP_LVL_1K = "level_1k";
    public const string COMBO = "combo";

    /// <summary>
    /// Nested so callers write Constants.SceneName.MAIN and so on; the values are plain scene name
    /// strings.
    /// </summary>
    public static class SceneName
    {
        public const string INTRO = "Intro";
        public const string MAIN = "Main";
        public const string GAME = "Game";
        public const string DAILY = "DailyBonus";
    }


    public static int COUNT_SOCIALTEXT = 0;
    public static int INVITE_LIMIT = 3;
    public static LanlaTix.TimeToDraw TIME_TO_DRAW = new LanlaTix.TimeToDraw(string.Empty, string.Empty, -1L, -1L);
    public const int MAX_NAME_CHAR = 27;

    public const string NORMAL = "Normal";
    public const string HIGHTLIGHTED = "Highlighted";
    public const string PRESSED = "Pressed";
    public const string DISABLED = "Disabled";

    public const string ALERT_TITLE = "Love Big Time?";
    public const string ALERT_TEXT = "Give us a great review in the app store!";

    /// <summary>
    /// The {0}, {1} and {2} markers are composite format slots, so callers must supply the
    /// arguments in that order.
    /// </summary>
    public const string ALERT_IN_TITLE = "Would you like {0} free tickets and ${1}?";
    public const string ALERT_IN_TEXT = "Invite {0} - For every friend who joins get {1} tickets and ${2}!";


    public const string LAST_SCHEDULED_DRAW_DATE_KEY = "lsdd";
    public const string TOLD_TO_UPDATE_APP = "ttup";
    public const string LAST_SUBMITTED_HIGH_SCORE_POST = "lssp";
    public const string FACEBOOK_USER_ID_KEY = "fbui";
    public const string BCLC_SURVEY_COMPLETE_KEY = "bclcsc3.0";
    public const string BigTimeOfferCountdownPre_KEY = "btcp";
    public const string SHARE_FB_KEY = "_fs";
    public const string TWEET_KEY = "_ts";

    public const string BIGTIME_APPLE_ID = "BIGTIME_APPLE_ID_PLACEHOLDER";
    public const string BIGTIME_ANDROID_ID = "BIGTIME_ANDROID_ID_PLACEHOLDER";

    public const string DOUBLEDOUBLE_APPLE_ID = "DOUBLEDOUBLE_APPLE_ID_PLACEHOLDER";
    public const string DOUBLEDOUBLE_ANDROID_ID = "DOUBLEDOUBLE_ANDROID_ID_PLACEHOLDER";

    public const string TOWERINGTILES_APPLE_ID = "TOWERINGTILES_APPLE_ID_PLACEHOLDER";
    public const string TOWERINGTILES_ANDROID_ID = "TOWERINGTILES_ANDROID_ID_PLACEHOLDER";

    public const string OCTAGLOW_APPLE_ID = "OCTAGLOW_APPLE_ID_PLACEHOLDER";
    public const string OCTAGLOW_ANDROID_ID = "OCTAGLOW_ANDROID_ID_PLACEHOLDER";

    public const string BLISSFULBLOBS_APPLE_ID = "BLISSFULBLOBS_APPLE_ID_PLACEHOLDER";
    public const string BLISSFULBLOBS_ANDROID_ID = "BLISSFULBLOBS_ANDROID_ID_PLACEHOLDER";

    public const string COUNTERQUEST_APPLE_ID = "COUNTERQUEST_APPLE_ID_PLACEHOLDER";
    public const string COUNTERQUEST_ANDROID_ID = "COUNTERQUEST_ANDROID_ID_PLACEHOLDER";

    public const string JAZZBALL_APPLE_ID = "JAZZBALL_APPLE_ID_PLACEHOLDER";
    public const string JAZZBALL_ANDROID_ID = "JAZZBALL_ANDROID_ID_PLACEHOLDER";

    public const string BRAINBATTLE_APPLE_ID = "BRAINBATTLE_APPLE_ID_PLACEHOLDER";
    public const string BRAINBATTLE_ANDROID_ID = "BRAINBATTLE_ANDROID_ID_PLACEHOLDER";

    public const string MANNEQUIN_APPLE_ID = "MANNEQUIN_APPLE_ID_PLACEHOLDER";
    public const string MANNEQUIN_ANDROID_ID = "MANNEQUIN_ANDROID_ID_PLACEHOLDER";

    public const string SUPERSLASH_APPLE_ID = "SUPERSLASH_APPLE_ID_PLACEHOLDER";
    public const string SUPERSLASH_ANDROID_ID = "SUPERSLASH_ANDROID_ID_PLACEHOLDER";

    public const string SOLITAIRE_APPLE_ID = "SOLITAIRE_APPLE_ID_PLACEHOLDER";
    public const string SOLITAIRE_ANDROID_ID = "SOLITAIRE_ANDROID_ID_PLACEHOLDER";

    public const string FREECELL_APPLE_ID = "FREECELL_APPLE_ID_PLACEHOLDER";
    public const string FREECELL_ANDROID_ID = "FREECELL_ANDROID_ID_PLACEHOLDER";

    public const string HEXAGLOW_APPLE_ID = "HEXAGLOW_APPLE_ID_PLACEHOLDER";
    public const string HEXAGLOW_ANDROID_ID = "HEXAGLOW_ANDROID_ID_PLACEHOLDER";

    public const string FANCYFLYER_APPLE_ID = "FANCYFLYER_APPLE_ID_PLACEHOLDER";
    public const string FANCYFLYER_ANDROID_ID = "FANCYFLYER_ANDROID_ID_PLACEHOLDER";

    public const int SECONDS_BTW_DRAW = 10;
    public const int MAX_TRIES = 5;
    public const string RULE = "/wgw/rules";
    public const string SHARE_FB_IMAGE = "https://www.gamesite.example/s/img/game_BT.jpg";
    /// <summary>
    /// Prefix that LINK_CODE appends the uppercased personal referral code to.
    /// </summary>
    public const string SHARE_CODE = "https://www.gamesite.example/wgw/ref?code=";

    public const string CONTEST_HEADER = "BigTimeContestHeader";
    public const string CONTEST_BODY = "BigTimeContestBody";

    public const string REVIEW_KEY = "BigTimeUserReview";
    public const string SAW_REVIEW_KEY = "BigTimeUserSawReviewPopup";
    public const string INVITE_POPUP_KEY = "BigTimeUserInvitePopup";
    public const string SAW_INVITE_POPUP_KEY = "BigTimeUserSawInvitePopup";
    public const string DAILY_BONUS_MULTIPLY = "BigTimeDailyBonusMultiply";
    public const string LIKE_TALNETRO = "BigTimeLikeTALNETRO";
    public const string OFFLINE_TIME_KEY = "BigTimeLikeTALNETRO";
    public const string BIG_TIME_GAME_UNLOCK = "BigTimeGameUnlock";
    public const string BIG_TIME_IN_GAME_TUT = "BigTimeInGameTutorial";
    public const string BIG_TIME_FB_INVITE = "BigTimeFacebookInvite";

    public const string BG_INVITE_LIMIT = "BigTimeFacebookInviteLimit";

    public const string DAILY_USED = "DAILY_USED";

    public const string REF_EVENT = "user_referral";
    public const string REF_GAME_NAME = "Referral";
    public const string REF_PR_EVENT = "user_bonus";
    public const string REF_PR_GAME_NAME = "Bonus";

    public const int LV_NUMBER = 2;
    public const int LV_INCREASE = 2;
    public const float LV_PERCENT = .5f;
    public const int LV_INVITE_NUM = 3;
    public const int MAX_CHALLENGE = 5;
    public const int UPDATE_SOCIALTEXT_LIMIT = 15;

    /// <summary>
    /// CashData is a struct, so mutating calls such as AddCashBalance change this static field only
    /// when made on Constants.CASH_DATA directly; calling them on a local copy leaves the field
    /// unchanged.
    /// </summary>
    public static CashData CASH_DATA;
    public static AdShowList AD_LISTS;
    public static Winner CURRENT_TALNETRO;
    /// <summary>
    /// Read once by the CHARITY_TICKET initializer, which runs after this field because static
    /// initializers run in textual order; changing MAX_CHARITY later does not resize that array.
    /// </summary>
    public static int MAX_CHARITY = 4;
    public static int VIDEO_TO_WATCH = 10;
    public static int INVITE_TICKET_AMOUNT = 2500;

    /// <summary>
    /// In-memory cache of the encrypted per-invite amount; empty means it has not yet been read
    /// from PlayerPrefs.
    /// </summary>
    private static string _dollarEncription = String.Empty;

    /// <summary>
    /// Encrypts the amount and stores it both in the cache and under the "BigTimeReferCashAmout"
    /// PlayerPrefs key, so the cache and the saved value stay identical.
    /// </summary>
    public static void SetDollarPerInvite(float dollar)
    {
        _dollarEncription = Encryption.Encrypt(KEY_1, KEY_2, dollar);
        PlayerPrefs.SetString("BigTimeReferCashAmout", _dollarEncription);
    }

    /// <summary>
    /// Reads the per-invite amount, loading the encrypted string from PlayerPrefs on first use and
    /// decrypting it again on every read; the cache is never cleared, so a value written straight
    /// to PlayerPrefs by other code is not seen once the cache is filled.
    /// </summary>
    public static float DOLLAR_PER_INVITE
    {
        get
        {
            // A non-empty cache skips PlayerPrefs entirely.
            if (String.IsNullOrEmpty(_dollarEncription))
            {
                _dollarEncription = PlayerPrefs.GetString("BigTimeReferCashAmout", String.Empty);
                if (String.IsNullOrEmpty(_dollarEncription))
                {
                    // With nothing saved, 0.10 is written as the default and returned directly, so
                    // the next read finds it in the cache and decrypts it.
                    Constants.SetDollarPerInvite(.10f);
                    return 0.1f;
                }
            }
            return Encryption.DecryptFloat(KEY_1, KEY_2, _dollarEncription);
        }
    }

    /// <summary>
    /// Each unlock-level property follows one pattern: return the cached int if it is above zero,
    /// otherwise decrypt the matching UnlockLV string with the character key pair and cache the
    /// result, or fall back to a fixed default while the string is null.
    /// </summary>
    public static int LV_FLORA
    {
        get
        {
            // Only positive values count as cached, so a decrypted value of zero or less is
            // decrypted again on every read.
            if (_unlockLVFloraInt > 0)
                return _unlockLVFloraInt;

            // The default is returned without being cached, so a string assigned after an early
            // read still takes effect; once a positive value is cached, later changes to the
            // string are ignored.
            if (UnlockLVFlora != null)
            {
                _unlockLVFloraInt = Encryption.DecryptInt(CHARACTER_KEY_1, CHARACTER_KEY_2, UnlockLVFlora);
                return _unlockLVFloraInt;
            }
            else
                return 5;
        }
    }

    /// <summary>
    /// Same pattern as LV_FLORA with a default of 15.
    /// </summary>
    public static int LV_BOADY
    {
        get
        {
            if (_unlockLVBoadyInt > 0)
                return _unlockLVBoadyInt;

            if (UnlockLVBoady != null)
            {
                _unlockLVBoadyInt = Encryption.DecryptInt(CHARACTER_KEY_1, CHARACTER_KEY_2, UnlockLVBoady);
                return _unlockLVBoadyInt;
            }
            else
                return 15;
        }
    }

    /// <summary>
    /// Same pattern as LV_FLORA with a default of 30.
    /// </summary>
    public static int LV_GEORGE
    {
        get
        {
            if (_unlockLVGeorgeInt > 0)
                return _unlockLVGeorgeInt;

            if (UnlockLVGeorge != null)
            {
                _unlockLVGeorgeInt = Encryption.DecryptInt(CHARACTER_KEY_1, CHARACTER_KEY_2, UnlockLVGeorge);
                return _unlockLVGeorgeInt;
            }
            else
                return 30;
        }
    }

    /// <summary>
    /// Same pattern as LV_FLORA with a default of 50.
    /// </summary>
    public static int LV_AYCE
    {
        get
        {
            if (_unlockLVAyceInt > 0)
                return _unlockLVAyceInt;

            if (UnlockLVAyce != null)
            {
                _unlockLVAyceInt = Encryption.DecryptInt(CHARACTER_KEY_1, CHARACTER_KEY_2, UnlockLVAyce);

                return _unlockLVAyceInt;
            }
            else
                return 50;
        }
    }


    /// <summary>
    /// Same pattern as LV_FLORA with a default of 75.
    /// </summary>
    public static int LV_LUNA
    {
        get
        {
            if (_unlockLVLunaInt > 0)
                return _unlockLVLunaInt;

            if (UnlockLVLuna != null)
            {
                _unlockLVLunaInt = Encryption.DecryptInt(CHARACTER_KEY_1, CHARACTER_KEY_2, UnlockLVLuna);
                return _unlockLVLunaInt;
            }
            else
                return 75;
        }

    }

    /// <summary>
    /// Same pattern as LV_FLORA with a default of 100.
    /// </summary>
    public static int LV_POPS
    {
        get
        {
            if (_unlockLVPopsInt > 0)
                return _unlockLVPopsInt;

            if (UnlockLVPops != null)
            {
                _unlockLVPopsInt = Encryption.DecryptInt(CHARACTER_KEY_1, CHARACTER_KEY_2, UnlockLVPops);
                return _unlockLVPopsInt;
            }
            else
                return 100;
        }

    }

    /// <summary>
    /// Same pattern as LV_FLORA with a default of 125.
    /// </summary>
    public static int LV_CELESTE
    {
        get
        {
            if (_unlockLVCelesteInt > 0)
                return _unlockLVCelesteInt;

            if (UnlockLVCeleste != null)
            {
                _unlockLVCelesteInt = Encryption.DecryptInt(CHARACTER_KEY_1, CHARACTER_KEY_2, UnlockLVCeleste);
                return _unlockLVCelesteInt;
            }
            else
                return 125;
        }

    }

    /// <summary>
    /// Same pattern as LV_FLORA with a default of 150.
    /// </summary>
    public static int LV_PHIL
    {
        get
        {
            if (_unlockLVPhilInt > 0)
                return _unlockLVPhilInt;

            if (UnlockLVPhil != null)
            {
                _unlockLVPhilInt = Encryption.DecryptInt(CHARACTER_KEY_1, CHARACTER_KEY_2, UnlockLVPhil);
                return _unlockLVPhilInt;
            }
            else
                return 150;
        }

    }

    /// <summary>
    /// Same pattern as LV_FLORA with a default of 175.
    /// </summary>
    public static int LV_NOLYC
    {
        get
        {
            if (_unlockLVNolycInt > 0)
                return _unlockLVNolycInt;

            if (UnlockLVNolyc != null)
            {
                _unlockLVNolycInt = Encryption.DecryptInt(CHARACTER_KEY_1, CHARACTER_KEY_2, UnlockLVNolyc);
                return _unlockLVNolycInt;
            }
            else
                return 175;
        }
    }

    /// <summary>
    /// Same pattern as LV_FLORA with a default of 200.
    /// </summary>
    public static int LV_DOGE
    {
        get
        {
            if (_unlockLVDogeInt > 0)
                return _unlockLVDogeInt;

            if (UnlockLVDoge != null)
            {
                _unlockLVDogeInt = Encryption.DecryptInt(CHARACTER_KEY_1, CHARACTER_KEY_2, UnlockLVDoge);
                return _unlockLVDogeInt;
            }
            else
                return 200;
        }
    }

    /// <summary>
    /// Always returns "Android", whatever device the code runs on.
    /// </summary>
    public static string OS
    {
        get { return "Android"; }
    }

    private static string _platform = string.Empty;
    /// <summary>
    /// Lazily set to the string "1" on first read; nothing here assigns _platform any other value,
    /// so every read after the first returns "1".
    /// </summary>
    public static string PLATFORM
    {
        get
        {
            if (_platform == string.Empty) { _platform = 1.ToString(); }
            return _platform;
        }
    }

    #region Ref link setup

    /// <summary>
    /// Null until LoadDialogData parses the resource; after that it is kept for the rest of the
    /// session.
    /// </summary>
    private static DialogData _dialogData;

    /// <summary>
    /// Loads and parses the dialog JSON only when nothing is cached, so repeated calls are cheap
    /// and a parse happens at most once unless it fails.
    /// </summary>
    public static void LoadDialogData()
    {
        if (_dialogData == null)
        {
            // The TextAsset must exist at this Resources path, because its text is read directly
            // on the next line.
            TextAsset data = Resources.Load("TALNETRO/Data/dialog") as TextAsset;
            _dialogData = JsonConvert.DeserializeObject<DialogData>(data.text);       
        }

        
    }


    /// <summary>
    /// Looks the key up in the simple table first and falls back to the special table; returns null
    /// when neither table has the key instead of throwing.
    /// </summary>
    public static DialogInfo GetInfo(string key)
    {
        if (_dialogData == null)
            LoadDialogData();

        // The default of a KeyValuePair has a null Value, so a missing key yields null here rather
        // than an exception.
        DialogInfo info = _dialogData.simple.Where(d => d.Key.ToString() == key).SingleOrDefault().Value;

        // A key found in simple with a null value also falls through to the special lookup.
        if (info == null)
        {
            info = _dialogData.special.Where(d => d.Key.ToString() == key).SingleOrDefault().Value;
        }

        return info;

    }

    /// <summary>
    /// Unlike GetInfo, this indexes the table directly, so a missing key throws
    /// KeyNotFoundException.
    /// </summary>
    public static DialogInfo GetSimpleInfo(string key)
    {
        if (_dialogData == null)
            LoadDialogData();

        return _dialogData.simple[key];
    }

    /// <summary>
    /// Indexes the special table directly; a missing key throws, and the simple table is never
    /// consulted.
    /// </summary>
    public static DialogInfo GetSpecialInfo(string key)
    {
        if (_dialogData == null)
            LoadDialogData();

        return _dialogData.special[key];

    }


    /// <summary>
    /// Builds the share link from SHARE_CODE plus the uppercased personal code; with no code it
    /// returns the bare prefix ending in "code=".
    /// </summary>
    public static string LINK_CODE
    {
        get
        {
            if (PlayerProfile.userRefInfo.personalRefCode != null)
            {
                return SHARE_CODE + PlayerProfile.userRefInfo.personalRefCode.ToUpper();
            }

            return SHARE_CODE;
        }
    }

    #endregion Ref link setup

    public static bool IsFirstLogin = false;

    /// <summary>
    /// Builds the localized referral text; amounts are run through Conversion.AddCommas first, and
    /// includeLink picks which template is used and how many arguments it receives.
    /// </summary>
    public static string REFERRAL_MSG(long ticketAmount, long drawAmount, bool includeLink = true)
    {
        string tickets = Conversion.AddCommas(ticketAmount);
        string cash = Conversion.AddCommas(drawAmount);
        string msg;
        // RefMsg1 receives five arguments (first name, tickets, cash, link, code) and RefMsg2
        // receives four with no link, so each template's slots must match these positions.
        if (includeLink)
        {
            string temp = SmartLocalization.LanguageManager.Instance.GetTextValue("TALNETRO.Msg.RefMsg1");

            // A null personal code becomes an empty string before ToUpper so the message still
            // builds; the link argument comes from LINK_CODE, which then falls back to the bare
            // prefix.
            msg = LocalizedObject.GetNewString(temp, new string[] {
            PlayerProfile.FirstName,
            tickets,
            cash,
            LINK_CODE,
            (PlayerProfile.userRefInfo.personalRefCode ?? string.Empty).ToUpper() }, null);
        }
        else
        {
            string temp = SmartLocalization.LanguageManager.Instance.GetTextValue("TALNETRO.Msg.RefMsg2");
            msg = LocalizedObject.GetNewString(temp, new string[] {
            PlayerProfile.FirstName,
            tickets,
            cash,
            (PlayerProfile.userRefInfo.personalRefCode ?? string.Empty).ToUpper() }, null);
        }

        return msg;
    }

    public static int CURRENT_CHARITY = 0;
    public static int SHOW_INVITE = 0;
    /// <summary>
    /// Sized from MAX_CHARITY when the type initializes, so it holds 4 entries with the shown
    /// value.
    /// </summary>
    public static int[] CHARITY_TICKET = new int[Constants.MAX_CHARITY];
    /// <summary>
    /// Starts at -1, a value no ticket count can have.
    /// </summary>
    public static float MAX_CHARITY_TICKETS = -1f;

    public static bool IS_REF_DEVICE_USED = false;
    public static bool IS_DRAWING = false;

    public static bool IS_ANNOUNCEMENT = false;

    public static bool IS_SET_CHALLENGE = false;

    public static bool IS_REGISTER = false;


    public static bool IS_POT_LOADED = false;

    public static bool NEED_PENDING_UPDATE = false;

    public static bool LAST_WORLD = false;

    public static bool IS_DAILY_COUNTDOWN = false;

    public static bool IS_FIRST_PLAY = true;

    public static bool IS_FIRST_TIME_TUTORIAL = false;

    public static TUTORIAL_MASK FIRST_TUTORIAL = TUTORIAL_MASK.NONE;

    public static bool IS_CLICK_DRAGON = false;

    public static bool IS_SEND_CACHE_DATA = false;

    public static bool NEED_SUBMIT_CREDIT = false;

    public static int CURRENT_TALNETRO_PAGE = 0;

    public static string FACEBOOK_TEXT = string.Empty;
    public static string TWITTER_TEXT = string.Empty;

    /// <summary>
    /// Nullable struct: stays null until assigned, so readers must check HasValue before using it.
    /// </summary>
    public static LanlaTix.DailyInfo? DAILY_INFO;

    public static LanlaTix.CharityInfoData[] CHARITY_DATA;

    /// <summary>
    /// Nullable like DAILY_INFO and null until assigned.
    /// </summary>
    public static LanlaTix.CharityStatus? CHARITY_STATUS;


    public static bool PLAYER_DATA_SET = false;

    public static DateTime TEST_TIME;

    public const string OPEN = "Open";
    public const string CLOSED = "Closed";
    public const string STAY = "Stay";
    public const string IDLE = "Idle";

    public const string FOREGROUND = "ForegroundCanvas";
    public const string MIDGROUND = "MidgroundCanvas";
    public const string BACKGROUND = "BackgroundCanvas";

    public const string TalnetroAdLastDBIDList = "waddblist";
    public const string TalnetroAdCurrentPriorityList = "wadcurlist";
    public const string TapResearchPendingRewardKey = "trpr";
    public const string UserVisitedTapResearchKey = "uvtr";

    public const string SLOTS_NO_CONNECTION =
    "Sorry we were unable to connect to the server. Please connect to the internet to play slots.";

    public const string DRAW_NO_BANK =
            "The bank is offline for 15 minutes around the draw time. All will be up and running again soon. Good luck tonight!";

    public const string DRAW_NO_WALLET =
"The wallet is offline for 15 minutes around the draw time. All will be up and running again soon. Good luck tonight!";

    public static DateTime SCHEDULED_DRAW_DATE;
    /// <summary>
    /// Year value kept as a constant for comparing against SCHEDULED_DRAW_DATE.
    /// </summary>
    public const int DEFAULT_DRAW_DATE_YEAR = 1970;

    public const string FB_GRAPH_LINK = "https://graph.facebook.com/";
    public const string FB_IMAGE_LINK = "/picture?type=";

    public const string FB_LARGE = "large";
    public const string FB_MEDIUM = "normal";
    public const string FB_SMALL = "small";

    /// <summary>
    /// Decrypted unlock levels cached by the LV_ properties; zero means nothing usable is cached
    /// yet.
    /// </summary>
    static int _unlockLVFloraInt;
    static int _unlockLVBoadyInt;
    static int _unlockLVGeorgeInt;
    static int _unlockLVAyceInt;
    static int _unlockLVLunaInt;
    static int _unlockLVPopsInt;
    static int _unlockLVCelesteInt;
    static int _unlockLVPhilInt;
    static int _unlockLVNolycInt;
    static int _unlockLVDogeInt;

    /// <summary>
    /// Encrypted unlock levels decrypted with CHARACTER_KEY_1 and CHARACTER_KEY_2; set these before
    /// the first read of the matching LV_ property, because a positive cached value is never
    /// refreshed.
    /// </summary>
    public static string UnlockLVFlora;
    public static string UnlockLVBoady;
    public static string UnlockLVGeorge;
    public static string UnlockLVAyce;
    public static string UnlockLVLuna;
    public static string UnlockLVPops;
    public static string UnlockLVCeleste;
    public static string UnlockLVPhil;
    public static string UnlockLVNolyc;
    public static string UnlockLVDoge;

    public const int MAX_LOCAL_LEVEL = 5000;

    #region Game Constants
    public const float TIME_SKIP_ADD_CREDIT = 300;
    public const float TIME_SKIP_ADD_CREDIT_ANNOUCEMENT = 900;
    #endregion
}

#region Cash out data

/// <summary>
/// Keeps cash figures as encrypted strings and decrypts them on each property read; a
/// default-constructed value has null strings, so every balance reads as 0 and CashConstantAmount
/// reads as 0.1.
/// </summary>
public struct CashData
{
    /// <summary>
    /// The email is the only field kept in plain text.
    /// </summary>
    string _cashEmail;
    string _cashBalance;
    string _cashedoutBalance;
    string _pendingBalance;

    string _cashConAmt;
    string _cashConTkt;
    string _cashWithDrawAmt;
    /// <summary>
    /// Encrypts every amount with the shared key pair; by default the conversion rate is 0.1 and
    /// the ticket constant is 10,000, since (long)1e4 is 10000.
    /// </summary>
    public CashData(float cashBalance = 0f, float cashedoutBalance = 0f, float pendingBalance = 0f, float cashConAmt = .1f, string cashEmail = "", float cashWithDraw = 0f, long cashConTkt = (long)1e4)
    {
        _cashBalance = Encryption.Encrypt(Constants.KEY_1, Constants.KEY_2, cashBalance);
        _cashedoutBalance = Encryption.Encrypt(Constants.KEY_1, Constants.KEY_2, cashedoutBalance);
        _pendingBalance = Encryption.Encrypt(Constants.KEY_1, Constants.KEY_2, pendingBalance);
        _cashConAmt = Encryption.Encrypt(Constants.KEY_1, Constants.KEY_2, cashConAmt);
        _cashWithDrawAmt = Encryption.Encrypt(Constants.KEY_1, Constants.KEY_2, cashWithDraw);
        _cashEmail = cashEmail;
        _cashConTkt = Encryption.Encrypt(Constants.KEY_1, Constants.KEY_2, cashConTkt);
    }

    /// <summary>
    /// Only records the amount to withdraw; balances move later, in UpdateCashData.
    /// </summary>
    public void SetCashWithDraw(float withDraw)
    {
        _cashWithDrawAmt = Encryption.Encrypt(Constants.KEY_1, Constants.KEY_2, withDraw);
    }

    /// <summary>
    /// Moves the recorded withdrawal from the cash balance to the pending balance, re-encrypting
    /// both; CashedOutBalance is left as it is.
    /// </summary>
    public void UpdateCashData()
    {
        // If no withdrawal has been recorded the amount is 0, so the call leaves both balances as
        // they were.
        float amountWithDraw = string.IsNullOrEmpty(_cashWithDrawAmt) ? 0f : Encryption.DecryptFloat(Constants.KEY_1, Constants.KEY_2, _cashWithDrawAmt);

        // For example, balance 5.00, pending 1.00 and withdrawal 2.00 give balance 3.00 and
        // pending 3.00; the withdrawal amount is not reset, so a second call moves another 2.00.
        float newBalance = CashBalance - amountWithDraw;
        float newPendingBalance = PendingBalance + amountWithDraw;

        _cashBalance = Encryption.Encrypt(Constants.KEY_1, Constants.KEY_2, newBalance);
        _pendingBalance = Encryption.Encrypt(Constants.KEY_1, Constants.KEY_2, newPendingBalance);
    }

    /// <summary>
    /// Adds to the decrypted balance and re-encrypts; a negative amount lowers it, and nothing here
    /// stops the result from going below zero.
    /// </summary>
    public void AddCashBalance(float amount)
    {
        float newBalance = CashBalance + amount;
        _cashBalance = Encryption.Encrypt(Constants.KEY_1, Constants.KEY_2, newBalance);
    }

    public string CashEmail
    {
        // Null is returned as an empty string, so callers never receive null.
        get { return string.IsNullOrEmpty(_cashEmail) ? string.Empty : _cashEmail; }
        set
        {
            _cashEmail = value;
        }
    }

    public float CashBalance
    {
        get
        {
            return string.IsNullOrEmpty(_cashBalance) ? 0 : Encryption.DecryptFloat(Constants.KEY_1, Constants.KEY_2, _cashBalance);
        }
    }

    public float CashedOutBalance
    {
        get
        {
            return string.IsNullOrEmpty(_cashedoutBalance) ? 0 : Encryption.DecryptFloat(Constants.KEY_1, Constants.KEY_2, _cashedoutBalance);
        }
    }

    public float PendingBalance
    {
        get
        {
            return string.IsNullOrEmpty(_pendingBalance) ? 0 : Encryption.DecryptFloat(Constants.KEY_1, Constants.KEY_2, _pendingBalance);
        }
    }

    /// <summary>
    /// The encrypted value goes through DecryptLong because the constructor encrypted a long; an
    /// empty field reads as 0.
    /// </summary>
    public long CashConstantTicket
    {
        get
        {
            return string.IsNullOrEmpty(_cashConTkt) ? 0 : Encryption.DecryptLong(Constants.KEY_1, Constants.KEY_2, _cashConTkt);
        }
    }

    public float CashConstantAmount
    {
        get
        {
            // Unlike the other amounts, an empty field here falls back to 0.1, matching the
            // constructor default.
            return string.IsNullOrEmpty(_cashConAmt) ? .1f : Encryption.DecryptFloat(Constants.KEY_1, Constants.KEY_2, _cashConAmt);
        }
    }
}
#endregion
#region Phone and Email contact list objects
/// <summary>
/// Holds one contact's names and phone numbers and flattens them into the delimited strings built
/// below.
/// </summary>
public class PhoneContactList
{
    public string fName;
    public string lName;
    public string[] phones;

    /// <summary>
    /// A name that is exactly one space is treated as blank, so "A" and " " give "A"; any other
    /// value, including an empty string, is joined with a space in between.
    /// </summary>
    public string name
    {
        get
        {
            string info = fName + " " + lName;
            if (fName == " ") { info = lName; }
            else if (lName == " ") { info = fName; }
            return info;
        }
    }

    /// <summary>
    /// Joins the names with "|" with no blank-name handling, so "A" and "B" give "A|B".
    /// </summary>
    public string nameAndLast
    {
        get
        {
            string info = fName + "|" + lName;
            return info;
        }

    }
    /// <summary>
    /// Appends the comma-joined phone list twice, each copy after "$&amp;$"; for example "A", "B"
    /// and phones {"1","2"} give "A|B$&amp;$1,2$&amp;$1,2".
    /// </summary>
    public string nameAndLastAndData
    {
        get
        {
            string info = fName + "|" + lName;
            // With an empty array the fixed suffix "$&$@$&$-" is used instead, so the result
            // always has two "$&$" sections.
            if (phones.Length > 0)
            {
                string phoneString = string.Empty;
                for (int i = 0; i < phones.Length; i++)
                {
                    // No comma is added after the last entry, so one phone gives just that number.
                    if (i == phones.Length - 1)
                    {
                        phoneString += phones[i];
                    }
                    else
                    {
                        phoneString += phones[i] + ",";
                    }
                }
                info += "$&$" + phoneString + "$&$" + phoneString;
            }
            else { info += "$&$@$&$-"; }
            return info;
        }

    }
}

/// <summary>
/// Mirrors PhoneContactList for email addresses, with the same name and delimiter rules.
/// </summary>
public class EmailContactList
{
    public string fName;
    public string lName;
    public string[] emails;

    public string name
    {
        get
        {
            string info = fName + " " + lName;
            if (fName == " ") { info = lName; }
            else if (lName == " ") { info = fName; }
            return info;
        }
    }
    public string nameAndLast
    {
        get
        {
            string info = fName + "|" + lName;
            return info;
        }

    }
    /// <summary>
    /// Differs from the phone version by listing the emails only once, followed by "$&amp;$-" in
    /// place of a second copy.
    /// </summary>
    public string nameAndLastAndData
    {
        get
        {
            string info = fName + "|" + lName;
            if (emails.Length > 0)
            {
                string emailString = string.Empty;
                for (int i = 0; i < emails.Length; i++)
                {
                    if (i == emails.Length - 1)
                    {
                        emailString += emails[i];
                    }
                    else
                    {
                        emailString += emails[i] + ",";
                    }
                }
                // For example "A", "B" and emails {"x","y"} give "A|B$&$x,y$&$-".
                info += "$&$" + emailString + "$&$-";
            }
            else { info += "$&$@$&$-"; }
            return info;
        }

    }
}



#endregion
