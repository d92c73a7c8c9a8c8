/*
 * Main hub panel: it wires the free, charity, bank, settings, talnetro and wallet buttons to their
 * panels, and on becoming ready it runs a chain of prompts. OnPanelReady may show a review or
 * invite alert, then waits for first-play setup before running either the first-time tutorial
 * chain or WaitForStripBar, which requests the daily bonus and refreshes social text every few
 * visits. Network replies arrive through static events that are subscribed in OnEnable or
 * ClickCharity and dropped in OnDisable, and OnDaily routes a new bonus to the daily scene.
 * OnEnable also keeps the charity exclamation in sync and may show a one-time survey popup. Levels
 * are stored encrypted and are decrypted with the class constants before each comparison.
 */
using System.Collections;
using System.Collections.Generic;
using System.Net.Mime;
using System.Text;
using DG.Tweening;
using LanlaTix;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using TALNETRO;

public class GameSelection : Panel
{
    const string MOVE_IN_TOP = "MovePlanetInTop";
    const string MOVE_IN = "MovePlanetIn";
    const string MOVE_IN_BOTTOM = "MovePlanetInBottom";
    const string MOVE_IN_BOTTOM2 = "MovePlanetInBottom2";
    const string MOVE_OUT_TOP = "MovePlanetOutTop";
    const string MOVE_OUT = "MovePlanetOut";
    const string MOVE_OUT_BOTTOM = "MovePlanetOutBottom";
    const string MOVE_OUT_BOTTOM2 = "MovePlanetOutBottom2";

    /// <summary>
    /// Password and salt handed to Encryption for each level decrypt and for the encrypted survey
    /// flag kept in PlayerPrefs.
    /// </summary>
    const string ENCRYPT_PASS = "ENCRYPTION_PASSWORD_PLACEHOLDER";
    const string ENCRYPT_SALT = "ENCRYPTION_SALT_PLACEHOLDER";

    public SpriteFade GameIcons;
    public SpriteFade SlotIcons;

    public Button freeButton;
    public Button settingsButton;
    public Button talnetroButton;
    public Button charityButton;
    public Button bankButton;
    public Button walletButton;

    /// <summary>
    /// Shown while the profile has no charity set (IsCharity false); within this class only
    /// OnUpdateCharityButton changes it, and _isCharity records the value it last applied.
    /// </summary>
    public Image exclamation; 
    bool _isCharity;

    private void Awake()
    {
        // Visibility is fixed once here from HAS_CHARITY; AddListeners and RemoveListeners test
        // the same flag, so a hidden button never gets a handler.
        if (Constants.HAS_CHARITY)
        {
            charityButton.gameObject.SetActive(true);
        }
        else
        {
            charityButton.gameObject.SetActive(false);
        }
    }

    private void OnEnable()
    {
        base.OnEnabled();
        if (!Constants.LAST_WORLD)
        {
            Constants.LAST_WORLD = true;
        }

        StripPanel.onUpdateCharityButton += OnUpdateCharityButton;

        // Refreshes the exclamation when the cached charity state differs from the profile, or
        // when the profile has loaded and the exclamation is out of step with it (active while
        // IsCharity is true, or inactive while it is false).
        if (_isCharity != PlayerProfile.IsCharity)
        {
            OnUpdateCharityButton();
        }
        else if (StripPanel.firstUpdateProfile && exclamation.gameObject.activeSelf == PlayerProfile.IsCharity)
        {
            OnUpdateCharityButton();
        }

        // Subscribed on each enable and removed in OnDisable, so daily replies only reach this
        // panel while it is active.
        NetworkCommunication.OnDaily += OnDaily;

        ShowALROTROSurvey();       
    }

    private void OnDisable()
    {
        StripPanel.onUpdateCharityButton -= OnUpdateCharityButton;
        // OnCharityDone is also removed here in case the panel is disabled while a charity request
        // from ClickCharity is still pending; removing a handler that is not attached does
        // nothing.
        NetworkCommunication.OnCharityDone -= OnCharityDone;
        NetworkCommunication.OnDaily -= OnDaily;
    }

    /// <summary>
    /// Handles the daily bonus reply. An empty string means the request failed, and "DAILY_USED"
    /// means the bonus was already claimed, which also marks the daily as viewed. Both of these
    /// cases clear DAILY_INFO and refresh the challenge icons. Any other text is parsed as
    /// DailyInfo JSON, but only when no bonus was recorded today; otherwise the reply is dropped
    /// after the loader is hidden.
    /// </summary>
    void OnDaily(string data)
    {
        ForegroundManager.Instance.HideLoader();

        if (data == string.Empty)
        {
            Debug.Log("FAILED");
            Constants.DAILY_INFO = null;

            if (GameIcons != null)
            {
                GameIcons.UpdateChallenge();
            }
        }
        else if (data == "DAILY_USED")
        {
            Debug.Log("ALREADY USED");

            PlayerProfile.IsDailyViewed = true;
            Constants.DAILY_INFO = null;

            if (GameIcons != null)
            {
                GameIcons.UpdateChallenge();
            }
        }
        else if (PlatformSharedDataManager.Instance.ReceivedDailyToday() == false)
        {
            PlatformDebugConsole.Print("Daily Bonus");
            PlayerProfile.IsDailyViewed = true;

            // The parsed multiplier is also written to PlayerPrefs before control leaves for the
            // daily scene.
            Constants.DAILY_INFO = JsonConvert.DeserializeObject<DailyInfo>(data);

            PlatformDebugConsole.Print("Constants.DAILY_INFO.multiplier = " + Constants.DAILY_INFO.Value.multiplier);

            PlayerPrefs.SetInt("BigTimeDailyBonusMultiply", Constants.DAILY_INFO.Value.multiplier);

            if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
            {
                PlatformPanelManager.Instance.SwitchScene(SCENE.DAILY, PANEL.NONE);
            }
            else
            {
                SceneManager.Instance.SwitchScene(SCENE.DAILY, PANEL.NONE);
            }     
        }
    }

    void OnUpdateCharityButton()
    {
        _isCharity = PlayerProfile.IsCharity;

        exclamation.gameObject.SetActive(PlayerProfile.IsCharity == false);
    }

    void ContinueInUserInfo(string data)
    {
        ForegroundManager.Instance.stripPanel.ShowReferralTicket(PlayerProfile.userRefInfo);
    }

    public override void Init()
    {
        base.Init();

        _panelType = PANEL.GAME_SELECTION;
        _isShowStripPanel = true;
    }

    /// <summary>
    /// Either sprite group may be unassigned, so each one is faded only when it is present; FadeOut
    /// follows the same rule.
    /// </summary>
    public override void FadeIn()
    {
        if (GameIcons != null)
        {
            GameIcons.FadeIn();
        }

        if (SlotIcons != null)
        {
            SlotIcons.FadeIn();
        }
    }

    public override void FadeOut()
    {
        if (GameIcons != null)
        {
            GameIcons.FadeOut();
        }

        if (SlotIcons != null)
        {
            SlotIcons.FadeOut();
        }
    }

    public override void OnPanelReady()
    {
        base.OnPanelReady();

        // Neither alert is tried before the profile has a name. The invite prompt is checked only
        // when no review alert was shown, so at most one alert appears per call.
        if (PlayerProfile.Name != null)
        {
            if (CheckLevelRate() == false)
            {
                CheckInviteFriend();
            }
        }        

        // On first play the loader stays up until setup finishes; otherwise the tutorial or daily
        // checks start at once.
        if (Constants.IS_FIRST_PLAY)
        {
            ForegroundManager.Instance.ShowLoader(true);
            StartCoroutine(WaitForUserGet());
        }
        else
        {
            CheckFirstTutorial();
        }
    }

    IEnumerator WaitForUserGet()
    {
        while (Constants.IS_FIRST_PLAY || ForegroundManager.Instance.isLoading)
        {
            yield return new WaitForEndOfFrame();
        }

        CheckFirstTutorial();
    }

    /// <summary>
    /// Runs the first-time tutorial as nested callbacks, each OpenFirstTutorial receiving the call
    /// that opens the next step. With charity enabled the steps are CHARITY, CHARITY_BTN, BANK_BTN
    /// and WINRS_BTN; otherwise only BANK_BTN and WINRS_BTN run. The last step clears
    /// IS_FIRST_TIME_TUTORIAL and writes 1 to PlayerPrefs so the flag persists, then removes the
    /// tutorial particles and hides the loader. Once the tutorial is done, WaitForStripBar handles
    /// the daily and social text requests instead.
    /// </summary>
    void CheckFirstTutorial()
    {
        if (Constants.IS_FIRST_TIME_TUTORIAL)
        {
            // Offset is passed only to the BANK_BTN step.
            Vector3 offset = new Vector3(0f, 40f, 0f);

            if (Constants.HAS_CHARITY)
            {
                ForegroundManager.Instance.OpenFirstTutorial(TUTORIAL_MASK.CHARITY, ROBOT_POS.BOTTOM_LEFT,
                    () =>
                    {
                        ForegroundManager.Instance.OpenFirstTutorial(TUTORIAL_MASK.CHARITY_BTN, ROBOT_POS.BOTTOM_LEFT,
                            () =>
                            {
                                ForegroundManager.Instance.OpenFirstTutorial(TUTORIAL_MASK.BANK_BTN, ROBOT_POS.BOTTOM_LEFT, () =>
                                {
                                    ForegroundManager.Instance.OpenFirstTutorial(TUTORIAL_MASK.WINRS_BTN, ROBOT_POS.BOTTOM_LEFT, () =>
                                    {
                                        Constants.IS_FIRST_TIME_TUTORIAL = false;
                                        PlayerPrefs.SetInt("BigTimeFirstTimeTutorial", 1);
                                        ForegroundManager.Instance.CleanupFirstTutorialParticle();
                                        if (GameIcons != null)
                                        {
                                            GameIcons.UpdateChallenge();
                                        }
                                        ForegroundManager.Instance.HideLoader();
                                    });
                                }, offset);
                            });
                    });
            }
            else
            {
                ForegroundManager.Instance.OpenFirstTutorial(TUTORIAL_MASK.BANK_BTN, ROBOT_POS.BOTTOM_LEFT, () =>
                {
                    ForegroundManager.Instance.OpenFirstTutorial(TUTORIAL_MASK.WINRS_BTN, ROBOT_POS.BOTTOM_LEFT, () =>
                    {
                        Constants.IS_FIRST_TIME_TUTORIAL = false;
                        PlayerPrefs.SetInt("BigTimeFirstTimeTutorial", 1);
                        ForegroundManager.Instance.CleanupFirstTutorialParticle();
                        if (GameIcons != null)
                        {
                            GameIcons.UpdateChallenge();
                        }
                        ForegroundManager.Instance.HideLoader();
                    });
                }, offset);
            }
        }
        else
        {
            StartCoroutine(WaitForStripBar());
        }
    }

    /// <summary>
    /// Waits frame by frame until the strip panel reports ready, and only then hides the loader.
    /// </summary>
    IEnumerator WaitForStripBar()
    {
        while (ForegroundManager.Instance.stripPanel.isReady == false)
        {
            yield return new WaitForEndOfFrame();
        }

        ForegroundManager.Instance.HideLoader();

        // The daily bonus is requested only after the draw has been viewed, while the daily is
        // still unviewed and no drawing is running; the loader stays up until OnDaily answers.
        if (PlayerProfile.IsDailyViewed == false && PlayerProfile.IsDrawViewed == true && Constants.IS_DRAWING == false)
        {
            ForegroundManager.Instance.ShowLoader(true);
            NetworkCommunication.Instance.GetDailyBonus();
        }

        // COUNT_SOCIALTEXT cycles from 0 up to LIMIT-1 and fetches social text only on 0. With
        // UPDATE_SOCIALTEXT_LIMIT 3, call 1 fetches and sets 1, call 2 sets 2, and call 3 reaches
        // 3 and resets to 0. Call 4 then fetches again, giving one fetch per three calls.
        if (Constants.COUNT_SOCIALTEXT == 0)
        {
            Constants.COUNT_SOCIALTEXT++;
            NetworkCommunication.Instance.GetSocialText();
        }
        else
        {
            Constants.COUNT_SOCIALTEXT++;
            if (Constants.COUNT_SOCIALTEXT >= Constants.UPDATE_SOCIALTEXT_LIMIT)
            {
                Constants.COUNT_SOCIALTEXT = 0;
            }
        }
    }

    public override void AddListeners()
    {
        base.AddListeners();

        freeButton.onClick.AddListener(ClickFree);

        if (Constants.HAS_CHARITY)
        {
            charityButton.onClick.AddListener(ClickCharity);
        }
        bankButton.onClick.AddListener(ClickBank);
        settingsButton.onClick.AddListener(ClickSettings);
        talnetroButton.onClick.AddListener(ClickTalnetro);
        walletButton.onClick.AddListener(ClickWallet);
    }

    public override void RemoveListeners()
    {
        freeButton.onClick.RemoveAllListeners();

        if (Constants.HAS_CHARITY)
        {
            charityButton.onClick.RemoveAllListeners();
        }
        bankButton.onClick.RemoveAllListeners();
        settingsButton.onClick.RemoveAllListeners();
        talnetroButton.onClick.RemoveAllListeners();
        walletButton.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// During the window that SkipTransactions reports, the wallet shows an offline notice instead.
    /// Otherwise it opens INVITE_STATUS through the panel's own OpenPanel and, unlike the other
    /// buttons, keeps its listeners.
    /// </summary>
    void ClickWallet()
    {
        if (ForegroundManager.Instance.SkipTransactions())
        {
            ForegroundManager.Instance.OpenPopup1Btn(POPUP.TICKET_EARNED, "The wallet is offline for 15 minutes around the draw time. All will be up and running again soon. Good luck tonight!", "Info", "Ok", null, TextAnchor.UpperCenter);
        }
        else if (ForegroundManager.Instance.isPopupShow == false)
        {
            ForegroundManager.Instance.PlayTouchEffectForwardSound();
            OpenPanel(PANEL.INVITE_STATUS);
        }
    }

    void ClickBank()
    {
        if (ForegroundManager.Instance.SkipTransactions())
        {
            ForegroundManager.Instance.OpenPopup1Btn(POPUP.TICKET_EARNED, "The bank is offline for 15 minutes around the draw time. All will be up and running again soon. Good luck tonight!", "Info", "Ok", null, TextAnchor.UpperCenter);
        }
        else
        {
            // Any credits queued while offline are submitted before the bank opens, even when an
            // open popup then stops the panel switch.
            if (OfflineCache.Instance.Data.QueueCredits != null && OfflineCache.Instance.Data.QueueCredits.Count > 0)
            {
                ScoreManager.Instance.SubmitLastQueue(true);
            }

            if (ForegroundManager.Instance.isPopupShow == false)
            {
                ForegroundManager.Instance.PlayTouchEffectForwardSound();
                // Removing listeners first means further taps on this panel's buttons do nothing
                // while the next panel opens; the other buttons follow the same order.
                RemoveListeners();
                PanelManager.Instance.OpenPanel(PANEL.BANK);
            }
        }
    }

    void ClickFree()
    {
        if (ForegroundManager.Instance.isPopupShow == false)
        {
            ForegroundManager.Instance.PlayTouchEffectForwardSound();
            RemoveListeners();
            PanelManager.Instance.OpenPanel(PANEL.FREE_STUFF);
        }
    }

    void ClickCharity()
    {
        if (ForegroundManager.Instance.isPopupShow == false)
        {
            // Uses the cached CHARITY_STATUS when it is present; otherwise it fetches the status
            // and opens the panel from OnCharityDone.
            if (Constants.CHARITY_STATUS != null)
            {
                ForegroundManager.Instance.PlayTouchEffectForwardSound();
                RemoveListeners();
                PanelManager.Instance.OpenPanel(PANEL.CHARITY_INFO);
            }
            else
            {
                ForegroundManager.Instance.ShowLoader(true);
                // Subscribed just before the request is sent; OnCharityDone unsubscribes itself,
                // so each tap gets a single reply handler.
                NetworkCommunication.OnCharityDone += OnCharityDone;
                NetworkCommunication.Instance.GetCharity();
            }
        }
    }

    void OnCharityDone()
    {
        NetworkCommunication.OnCharityDone -= OnCharityDone;
        ForegroundManager.Instance.HideLoader();

        // A status that is still null after the reply means the fetch failed, and the err_problem
        // message is shown.
        if (Constants.CHARITY_STATUS != null)
        {
            ForegroundManager.Instance.PlayTouchEffectForwardSound();
            RemoveListeners();
            PanelManager.Instance.OpenPanel(PANEL.CHARITY_INFO);
        }
        else
        {
            ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo("err_problem"));
        }
    }

    void ClickSettings()
    {
        if (ForegroundManager.Instance.isPopupShow == false)
        {
            ForegroundManager.Instance.PlayTouchEffectForwardSound();
            RemoveListeners();
            PanelManager.Instance.OpenPanel(PANEL.ACCOUNT);
        }
    }

    void ClickTalnetro()
    {
        if (ForegroundManager.Instance.isPopupShow == false)
        {
            ForegroundManager.Instance.PlayTouchEffectForwardSound();
            RemoveListeners();
            PanelManager.Instance.OpenPanel(PANEL.WINNERS);
        }
    }

    /// <summary>
    /// Shows the review alert at most once per level band and returns whether it did; nothing
    /// happens once the user review PlayerPrefs flag is nonzero. Before any showing, it fires at
    /// LV_NUMBER with XP percent at LV_PERCENT or more, or at any higher level. After that, the
    /// saved level plus LV_INCREASE must be reached with enough XP. Example: if it was last shown
    /// at level 12 and LV_INCREASE is 5, it fires again from level 17.
    /// </summary>
    bool CheckLevelRate()
    {
        if (PlayerPrefs.GetInt("BigTimeUserReview", 0) == 0)
        {
            var currLevel = Encryption.DecryptLong(ENCRYPT_PASS, ENCRYPT_SALT, PlayerProfile.Level.Number);
            var xpPercent = PlayerProfile.GetXpPercent();

            var lastSawPopup = PlayerPrefs.GetInt("BigTimeUserSawReviewPopup", 0);

            if (lastSawPopup == 0)
            {
                if (currLevel == Constants.LV_NUMBER && xpPercent >= Constants.LV_PERCENT)
                {
                    // The saved level both marks the alert as seen and sets the base for the next
                    // band.
                    PlayerPrefs.SetInt("BigTimeUserSawReviewPopup", (int)currLevel);
                    NativeManager.Instance.AlertMessage("Love Big Time?", "Give us a great review in the app store!", 0);
                    return true;
                }
                else if (currLevel > Constants.LV_NUMBER)
                {
                    PlayerPrefs.SetInt("BigTimeUserSawReviewPopup", (int)currLevel);
                    NativeManager.Instance.AlertMessage("Love Big Time?", "Give us a great review in the app store!", 0);
                    return true;
                }
            }
            else
            {
                var currRange = lastSawPopup + Constants.LV_INCREASE;
                if (currLevel >= currRange && xpPercent >= Constants.LV_PERCENT)
                {
                    PlayerPrefs.SetInt("BigTimeUserSawReviewPopup", (int)currLevel);
                    NativeManager.Instance.AlertMessage("Love Big Time?", "Give us a great review in the app store!", 0);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Uses the same gating as CheckLevelRate, with LV_INVITE_NUM and its own PlayerPrefs keys. The
    /// alert text is built first from a fixed count of 50 friends, with a ticket total of
    /// INVITE_TICKET_AMOUNT times 50 and cash of CashConstantAmount times 50. Example: 100 tickets
    /// and 0.5 cash per friend give a header offering 5000 tickets, passed through AddCommas, and
    /// $25.
    /// </summary>
    bool CheckInviteFriend()
    {
        int friendCount = 50;
        int numOfTickets = Constants.INVITE_TICKET_AMOUNT * friendCount;
        float amount = Constants.CASH_DATA.CashConstantAmount * friendCount;

        string headerStr = "Would you like {0} free tickets and ${1}?".Replace("{0}", Conversion.AddCommas(numOfTickets));
        headerStr = headerStr.Replace("{1}", amount.ToString());

        string numFriends = friendCount == 1 ? friendCount + " friend" : friendCount + " friends";
        string phrase = "Invite {0} - For every friend who joins get {1} tickets and ${2}!".Replace("{0}", numFriends);
        phrase = phrase.Replace("{1}", Conversion.AddCommas(Constants.INVITE_TICKET_AMOUNT));
        // Per-friend cash is formatted with two decimals, so 0.5 becomes "0.50", while the header
        // total uses the float's default ToString.
        string amountStr = string.Format("{0:0.00}", Constants.CASH_DATA.CashConstantAmount);
        phrase = phrase.Replace("{2}", amountStr);

        if (PlayerPrefs.GetInt("BigTimeUserInvitePopup", 0) == 0)
        {
            var currLevel = Encryption.DecryptLong(ENCRYPT_PASS, ENCRYPT_SALT, PlayerProfile.Level.Number);
            var xpPercent = PlayerProfile.GetXpPercent();

            var lastSawPopup = PlayerPrefs.GetInt("BigTimeUserSawInvitePopup", 0);

            if (lastSawPopup == 0)
            {
                if (currLevel == Constants.LV_INVITE_NUM && xpPercent >= Constants.LV_PERCENT)
                {
                    PlayerPrefs.SetInt("BigTimeUserSawInvitePopup", (int)currLevel);
                    NativeManager.Instance.AlertMessage(headerStr, phrase, 1);
                    return true;
                }
                else if (currLevel > Constants.LV_INVITE_NUM)
                {
                    PlayerPrefs.SetInt("BigTimeUserSawInvitePopup", (int)currLevel);
                    NativeManager.Instance.AlertMessage(headerStr, phrase, 1);
                    return true;
                }
            }
            else
            {
                var currRange = lastSawPopup + Constants.LV_INCREASE;
                if (currLevel >= currRange && xpPercent >= Constants.LV_PERCENT)
                {
                    PlayerPrefs.SetInt("BigTimeUserSawInvitePopup", (int)currLevel);
                    NativeManager.Instance.AlertMessage(headerStr, phrase, 1);
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Shows a one-time survey popup to English-language players at level 5 or above. It appears
    /// only after the daily and the draw have been viewed, outside a drawing, off the single-game
    /// platform and with no popup already open. A randomly chosen question is shown, and either
    /// answer stores an encrypted 1 so the popup never shows again. Each answer also records an
    /// analytics event with the question index, the response and the level band, then shows a
    /// thank-you note.
    /// </summary>
    private void ShowALROTROSurvey()
    {
        if (PlayerProfile.IsDailyViewed == false || PlayerProfile.IsDrawViewed == false || Constants.IS_DRAWING == true)
            return;

        if (ExclusiveConstants.SINGLE_GAME_PLATFORM == true)
            return;

        if (LocalizationManager.Instance.LanguageCode == "en")
        {
            var currLevel = Encryption.DecryptLong(ENCRYPT_PASS, ENCRYPT_SALT, PlayerProfile.Level.Number);

            if (currLevel >= 5)
            {
                // With no stored value, the default is an encrypted 0, so a fresh install decrypts
                // to 0 and qualifies.
                var dataEncrypted = PlayerPrefs.GetString("bclcsc3.0", Encryption.Encrypt(ENCRYPT_PASS, ENCRYPT_SALT, 0));
                var data = Encryption.DecryptInt(ENCRYPT_PASS, ENCRYPT_SALT, dataEncrypted);

                if (data == 0)
                {
                    if (ForegroundManager.Instance.isPopupShow == false)
                    {
                        string header = "Would you like to spend <color=#ffcc00>$3.00</color> to participate in a special <color=#ffcc00>$10,000 draw</color>? The app will be <color=#ffcc00>ad-free</color> while you are participating in the special draw.";
                        // Random.Range with int arguments excludes the maximum, so rand is 0, 1 or
                        // 2 with equal chance; 0 keeps the first header.
                        var rand = Random.Range(0, 3);

                        if (rand == 1)
                        {
                            header = "Would you like to spend <color=#ffcc00>$3.00</color> to receive <color=#ffcc00>100,000 bonus tickets</color> for the next draw? The app would be <color=#ffcc00>ad-free</color> until the next draw.";
                        }
                        else if (rand == 2)
                        {
                            header = "Would you like to spend <color=#ffcc00>$5.00</color> to participate in a special <color=#ffcc00>$10,000 draw</color> and receive <color=#ffcc00>100,000 bonus tickets</color> for the next draw? The app will be <color=#ffcc00>ad-free</color> while you are participating in the special draw.";
                        }
                        else
                        {
                            rand = 0;
                        }

                        // Buckets the level for analytics. Example: level 70 fails the 105 and 85
                        // tests and lands in "65-84".
                        string lvlRange = "5-24";

                        if(currLevel >= 105)
                        {
                            lvlRange = "105+";
                        }
                        else if (currLevel >= 85)
                        {
                            lvlRange = "85-104";
                        }
                        else if (currLevel >= 65)
                        {
                            lvlRange = "65-84";
                        }
                        else if(currLevel >= 45)
                        {
                            lvlRange = "45-64";
                        }
                        else if(currLevel >= 25)
                        {
                            lvlRange = "25-44";
                        }
                        else
                        {
                            lvlRange = "5-24";
                        }

                        ForegroundManager.Instance.OpenPopup2Btn(POPUP.SIMPLE_DIALOG, header, "Message", "Yes", "No",
                        (obj) =>
                        {
                            // Both handlers write the same flag, so the survey is finished
                            // whichever answer is chosen; rand and lvlRange are captured from this
                            // call.
                            PlayerPrefs.SetString("bclcsc3.0", Encryption.Encrypt(ENCRYPT_PASS, ENCRYPT_SALT, 1));

                            Analytics.CustomEvent("Survey ALROTRO 4.0", new Dictionary<string, object>
                            {
                                { "SurveyQ", "Question"+rand },
                                { "Response", "Yes" },
                                { "Level", lvlRange }
                            });

                            ForegroundManager.Instance.OpenPopup1Btn(POPUP.SIMPLE_DIALOG, "Thank you for responding to our survey, <color=#ffcc00>NO money has been charged</color>.  We value your input as we work on creating exciting new features!", "Thank You", "Ok");
                        },
                        (obj) =>
                        {
                            PlayerPrefs.SetString("bclcsc3.0", Encryption.Encrypt(ENCRYPT_PASS, ENCRYPT_SALT, 1));

                            Analytics.CustomEvent("Survey ALROTRO 4.0", new Dictionary<string, object>
                            {
                                    { "SurveyQ", "Question"+rand },
                                    { "Response", "No" },
                                    { "Level", lvlRange }
                            });

                            ForegroundManager.Instance.OpenPopup1Btn(POPUP.SIMPLE_DIALOG, "Thank you for responding to our survey, <color=#ffcc00>NO money has been charged</color>.  We value your input as we work on creating exciting new features!", "Thank You", "Ok");
                        });
                    }
                }
            }
        }
    }
}
