// The single scene of the app, as Unity would load it: the engine scene is not a file here, so this builds its
// root objects in code (managers, the midground panels, the foreground, PlatformPanelManager) and registers
// the prefabs the code loads. Each object is built inactive and switched on last, so it wakes as in a loaded scene.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
	public static class HostScene
	{
		// The panels under "MidgroundCanvas"; the _MiniGame names are the ones PanelManager looks for.
		static readonly KeyValuePair<string, Type>[] PanelTypes =
		{
			Pair<Agreement>("Agreement_MiniGame"), Pair<EmailLogin>("EmailLogin_MiniGame"), Pair<EmailRegister>("EmailRegister_MiniGame"),
			Pair<FreeStuff>("FreeStuff"), Pair<FTTutorialPanel>("FTTutorialPanel_MiniGame"), Pair<GameSelection>("GameSelection_MiniGame"),
			Pair<GuestLogin>("GuestLogin_MiniGame"), Pair<LoginChoice>("LoginChoice_MiniGame"), Pair<Account>("Account"),
			Pair<Winners>("Winners"), Pair<WinnerPanel>("WinnerPanel"), Pair<Bank>("Bank"), Pair<CharityPick>("CharityPick"),
			Pair<CharityScroll>("CharityScroll"), Pair<CharityInfo>("CharityInfo"), Pair<Gameover>("Gameover"), Pair<Settings>("Settings"),
			Pair<Pause>("Pause"), Pair<RegisterChoice>("RegisterChoice"), Pair<ContactLists>("ContactLists"),
			Pair<ForgotPassword>("ForgotPassword"), Pair<GameTitle>("GameTitle"), Pair<GuestEmailRegister>("GuestEmailRegister"),
			Pair<LanguagePanel>("LanguagePanel"), Pair<InviteStatus>("InviteStatus"), Pair<InviteFriends>("InviteFriends"),
			Pair<InviteButtons>("InviteButtons")
		};

		public static void Build()
		{
			MiniGamePrefab.Build();
			RegisterUIPrefabs();

			GameObject events = new GameObject("EventSystem");
			events.AddComponent<EventSystem>();
			events.AddComponent<StandaloneInputModule>();
			new GameObject("Midground");
			Part<Camera>(GameObject.Find("Midground").transform, "MidgroundCamera");
			new GameObject("ParticleCamera").AddComponent<Camera>();

			GameObject managers = Root("Managers");
			foreach (Type t in new[] { typeof(AudioManager), typeof(TimeManager), typeof(PlatformSharedDataManager), typeof(PushManager),
				typeof(OneSignalManager), typeof(TalnetroAdsManager), typeof(FacebookManager), typeof(SoomlaManager), typeof(TapResearchManager),
				typeof(PlatformOfferRewardsManager), typeof(LoadManagers), typeof(TwitterManager) })
				managers.AddComponent(t);
			managers.SetActive(true);
			new GameObject("TalnetroGameConnector").AddComponent<TalnetroGameConnector>();

			BuildMidground().SetActive(true);
			BuildForeground().SetActive(true);

			GameObject platform = Root("PlatformPanelManager");
			PlatformPanelManager ppm = platform.AddComponent<PlatformPanelManager>();
			ppm.GameUIScene.AddComponent<GameUIController>();
			ppm.GameUIScene.SetActive(false);
			ppm.MainUIScene.SetActive(false);
			BuildDailyBonusScene(ppm);
			ppm.gameToLoad = new GameInfo { Id = GameId.MiniGame, IdAsString = "GameLetsLeap", GameName = "LetsLeap",
				ScoreEventID = "eid_1969_v1_2", CharacterBonusEvent = "eid_1969_v1_1" };
			platform.SetActive(true);
		}

		static GameObject BuildMidground()
		{
			GameObject canvas = Root("MidgroundCanvas");
			foreach (KeyValuePair<string, Type> p in PanelTypes)
			{
				GameObject panel = new GameObject(p.Key);
				panel.transform.SetParent(canvas.transform);
				panel.SetActive(false);
				panel.AddComponent<Animator>();
				panel.AddComponent(p.Value);
			}
			GameObject foregroundPanel = new GameObject("MiniGameForegroundPanel");
			foregroundPanel.transform.SetParent(canvas.transform);
			Part<GameFadeAnimation>(foregroundPanel.transform, "GameForegroundFade");
			BuildCharityPanels(canvas);
			FillAppFields(canvas, 0);
			BuildMoneyPanels(canvas);
			BuildGameIcons(canvas);
			BuildGameoverLeaderboard(canvas.GetComponentInChildren<Gameover>(true));
			BuildLevelUpPopup(canvas.GetComponentInChildren<Gameover>(true));
			BuildChallengePopup(canvas.GetComponentInChildren<Gameover>(true));
			BuildLanguageButton(canvas.GetComponentInChildren<LanguagePanel>(true));
			BuildSettingsBuild(canvas.GetComponentInChildren<Settings>(true));
			BuildWinnerTexts(canvas.GetComponentInChildren<WinnerPanel>(true));
			BuildWinnersList(canvas.GetComponentInChildren<Winners>(true));
			BuildFreeStuff(canvas);
			return canvas;
		}

		// The free-stuff list: one button per way to earn tickets (Facebook invite/share/like/connect, Twitter follow/tweet).
		static void BuildFreeStuff(GameObject canvas)
		{
			FreePanelContent content = Part<FreePanelContent>(canvas.GetComponentInChildren<FreeStuff>(true).transform, "FreePanelContent");
			content.gameObject.AddComponent<RectTransform>();
			string[] names = { "invite50Button", "followTwitterButton", "tweetButton", "likeFacebookButton", "shareFacebookButton", "connectFacebookButton" };
			FreeButton.TYPE[] types = { FreeButton.TYPE.INVITE_50, FreeButton.TYPE.FOLLOW_TWEET, FreeButton.TYPE.TWEET, FreeButton.TYPE.LIKE_FB,
				FreeButton.TYPE.SHARE_FB, FreeButton.TYPE.CONNECT_FB };
			content.freeButtons = new FreeButton[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				GameObject item = new GameObject(names[i]);
				item.transform.SetParent(content.transform);
				item.AddComponent<Button>();
				content.freeButtons[i] = item.AddComponent<FreeButton>();
				content.freeButtons[i].ButtonType = types[i];
			}

			// The offers below it: invite friends, a rewarded video, a cross-app reward (try the original Big Time), surveys.
			OffersPanelContent offers = Part<OffersPanelContent>(content.transform.parent, "OffersPanelContent");
			offers.gameObject.AddComponent<RectTransform>();
			string[] offerNames = { "inviteButton", "videoButton", "bigTimeRewardButton", "surveyButton" };
			FreeButton.TYPE[] offerTypes = { FreeButton.TYPE.INVITE, FreeButton.TYPE.VIDEO, FreeButton.TYPE.GAME_REWARD, FreeButton.TYPE.TAPRESEARCH_SURVEY };
			offers.freeButtons = new FreeButton[offerNames.Length];
			for (int i = 0; i < offerNames.Length; i++)
			{
				GameObject item = new GameObject(offerNames[i]);
				item.transform.SetParent(offers.transform);
				Button button = item.AddComponent<Button>();
				if (offerTypes[i] == FreeButton.TYPE.GAME_REWARD)
				{
					NewGameRewardButton reward = item.AddComponent<NewGameRewardButton>();
					reward.RewardType = PlatformOfferRewardsManager.REWARDTYPE.OPEN_BIGTIME;
					button.onClick.AddListener(reward.CallbackFenleTraOffers);
					offers.freeButtons[i] = reward;
				}
				else
					offers.freeButtons[i] = item.AddComponent<FreeButton>();
				offers.freeButtons[i].ButtonType = offerTypes[i];
			}
		}

		// The daily bonus scene's prefab (instantiated on each SCENE.DAILY): the daily panel (no Animator) with the bonus control,
		// its multiplier and collect button.
		static void BuildDailyBonusScene(PlatformPanelManager ppm)
		{
			AsPrefab(ppm.DailyBonusScenePrefab, "Prefab/DailyBonusScene", go =>
			{
				go.AddComponent<DailyPanel>();
				go.AddComponent<dailyBonusControl>();
			});
		}

		// Settings' version text takes taps: its Button calls ShowBuild, which shows the build number from the sixth tap.
		static void BuildSettingsBuild(Settings settings)
		{
			settings.version.gameObject.AddComponent<Button>().onClick.AddListener(settings.ShowBuild);
		}

		// The winner page's likes, tickets and time texts are localized texts that the page fills with numbers.
		static void BuildWinnerTexts(WinnerPanel panel)
		{
			foreach (Text text in new[] { panel.like, panel.ticketEntered, panel.time })
				text.gameObject.AddComponent<LocalizedTextUI>();
		}

		// The winners list's row template: a button with its label (name and prize); the line the list shows when it is empty.
		static void BuildWinnersList(Winners winners)
		{
			Part<Text>(winners.winnerButton.transform, "Label");
			winners.emptyText.gameObject.AddComponent<LocalizedTextUI>().localizedKey = "TALNETRO.Main.WINNERS.Empty";
		}

		// LanguagePanel's ButtonLanguage is a prefab: a Button with an Image and a child Text; its content lays the buttons out in a column.
		static void BuildLanguageButton(LanguagePanel panel)
		{
			AsPrefab(panel.ButtonLanguage, "Prefab/UI/ButtonLanguage", go =>
			{
				go.AddComponent<Image>();
				go.AddComponent<Button>();
				Part<Text>(go.transform, "Text");
			});
			panel.content.gameObject.AddComponent<VerticalLayoutGroup>();
		}

		// The game's play button under the game icons of the first-tutorial and game-selection panels.
		static void BuildGameIcons(GameObject canvas)
		{
			foreach (SpriteFade icons in new[] { canvas.GetComponentInChildren<FTTutorialPanel>(true).GameIcons, canvas.GetComponentInChildren<GameSelection>(true).GameIcons })
			{
				PlayGameButton play = Part<PlayGameButton>(icons.transform, "playGameButton");
				play.GameName = GameId.MiniGame;
				play.gameObject.AddComponent<Button>().onClick.AddListener(play.ClickButton);
			}
		}

		// The game over panel's leaderboard: its rows sit in a list that the panel hides and shows, made from a row prefab; the pro tip.
		static void BuildGameoverLeaderboard(Gameover gameover)
		{
			gameover.proTip.AddComponent<ProTip>();
			LeaderboardContent leaders = gameover.leaderContent;
			leaders.transform.SetParent(Part<CanvasRenderer>(leaders.transform.parent, "Leaderboard").transform);
			// Each row's picture sits in a frame (shown once it has loaded) beside its default image.
			GameObject row = Register<LeaderInfo>("TALNETRO/UI/LeaderInfo");
			row.GetComponent<LeaderInfo>().userImage.transform.SetParent(Part<Transform>(row.transform, "Picture"));
			MiniGamePrefab.Replace(leaders, "leaderInfoPrefab", row);
		}

		// The game over panel's level-up popup (the prefab it clones) shows the new level in a TextMesh.
		static void BuildLevelUpPopup(Gameover gameover)
		{
			Part<TextMesh>(gameover.levelup.popupPrefab.transform, "levelUpText");
		}

		// The game over panel's challenge popup shows three lines ("Next Bonus", "@", the next challenge number).
		static void BuildChallengePopup(Gameover gameover)
		{
			for (int i = 1; i <= 3; i++)
				Part<TextMesh>(gameover.challenge.popupPrefab.transform, "challengeText" + i);
		}

		// The charity pages: the pick page's charity buttons and the pager's cards (in its scroll view), one per charity shown;
		// the pager shows the pick page's logos. Each logo sits in a frame that is shown once it has loaded.
		static void BuildCharityPanels(GameObject canvas)
		{
			CharityPick pick = canvas.GetComponentInChildren<CharityPick>(true);
			CharityScroll scroll = canvas.GetComponentInChildren<CharityScroll>(true);
			scroll.charityPickPage = pick;
			scroll.scrollRectSnap = Part<ScrollRectSnap>(scroll.transform, "scrollRectSnap");
			scroll.horizontalGroup.transform.SetParent(scroll.scrollRectSnap.scrollRect.transform);
			scroll.horizontalGroup.gameObject.AddComponent<RectTransform>();
			scroll.charities = new CharityInfoObject[Constants.MAX_CHARITY];
			for (int i = 0; i < Constants.MAX_CHARITY; i++)
			{
				CharityObject charity = Part<CharityObject>(pick.transform, "charity" + (i + 1));
				charity.index = i;
				charity.userImage.transform.SetParent(Part<Transform>(charity.transform, "Logo"));
				scroll.charities[i] = Part<CharityInfoObject>(scroll.horizontalGroup.transform, "charityInfo" + (i + 1));
				scroll.charities[i].index = i;
				scroll.charities[i].userImage.transform.SetParent(Part<Transform>(scroll.charities[i].transform, "Logo"));
				scroll.charities[i].scrollRect = Part<TALNETRO.ScrollRectNested>(scroll.charities[i].transform, "scrollRect");
				scroll.charities[i].scrollRect.gameObject.AddComponent<RectTransform>();
				scroll.charities[i].infoText.transform.SetParent(scroll.charities[i].scrollRect.transform);
			}
		}

		// What the bank, wallet and invite panels hold in the scene beyond their serialized fields.
		static void BuildMoneyPanels(GameObject canvas)
		{
			Bank bank = canvas.GetComponentInChildren<Bank>(true);
			foreach (Button b in new[] { bank.N100, bank.N1K, bank.N10K })
				b.gameObject.AddComponent<Image>();
			Transform tiers = Part<Transform>(bank.BankContent.transform, "Tickets");
			for (int i = 1; i <= 7; i++)
				Part<Transform>(tiers, "Tickets" + i);

			// Each wallet toggle shows its tab (wired in the inspector); the two toggles are a group.
			InviteStatus wallet = canvas.GetComponentInChildren<InviteStatus>(true);
			ToggleGroup group = wallet.gameObject.AddComponent<ToggleGroup>();
			GameObject referralItem = Register<ReferralItem>("Prefab/ReferralItem");
			ReferralItem row = referralItem.GetComponent<ReferralItem>();
			row.userImage.transform.SetParent(Part<Transform>(referralItem.transform, "Picture"));
			foreach (KeyValuePair<Toggle, INVITE_STATUS> tab in new[] { new KeyValuePair<Toggle, INVITE_STATUS>(wallet.earnedButton, INVITE_STATUS.EARN),
				new KeyValuePair<Toggle, INVITE_STATUS>(wallet.pendingButton, INVITE_STATUS.PENDING) })
			{
				InviteStatusToggle list = Part<InviteStatusToggle>(wallet.transform, tab.Value == INVITE_STATUS.EARN ? "EarnedTab" : "PendingTab");
				list.type = tab.Value;
				list.gameObject.SetActive(false);
				list.gameObject.AddComponent<VerticalLayoutGroup>();
				FillAppFields(list.gameObject, 0);
				list.content.referralItemPrefab = referralItem;
				tab.Key.onValueChanged.AddListener(list.gameObject.SetActive);
				tab.Key.group = group;
			}

			ContactLists contacts = canvas.GetComponentInChildren<ContactLists>(true);
			contacts.content.gameObject.AddComponent<VerticalLayoutGroup>();
			GameObject contactButton = Register<ButtonContactName>("Prefab/ContactButton");
			contactButton.AddComponent<Button>().image = contactButton.AddComponent<Image>();
			Part<Text>(contactButton.transform, "Name");
			contacts.contactBtnPrefab = contactButton;
			// the invite panel's line about the reward for each friend who joins
			canvas.GetComponentInChildren<InviteFriends>(true).infoText.localizedKey = "TALNETRO.Text.InviteInfo";
			InviteButtons invite = canvas.GetComponentInChildren<InviteButtons>(true);
			invite.layoutGroup.gameObject.AddComponent<VerticalLayoutGroup>();
		}

		public static GameObject BuildForeground()
		{
			GameObject canvas = Root(Constants.FOREGROUND);
			Transform t = canvas.transform;
			canvas.AddComponent<ForegroundManager>();
			FillAppFields(canvas, 0);
			ProgressLoader progress = Part<ProgressLoader>(Part<Transform>(t, "Loading"), "ProgressLoader");
			progress.transform.parent.gameObject.AddComponent<Loading>().progressLoader = progress;
			StripPanel strip = Part<StripPanel>(t, "StripPanel");
			strip.gameObject.SetActive(false);
			strip.gameObject.AddComponent<CanvasGroup>();
			StripBtnOnline online = strip.transform.Find("OnlineRegular").gameObject.AddComponent<StripBtnOnline>();
			// the level bar's animation (LevelSlider, which raises the level up) drives the strip's own bar and level text
			online.levelSlider = online.levelBar.gameObject.AddComponent<LevelSlider>();
			UnityEngine.Object.Destroy(online.levelSlider.baseSlider.gameObject);
			UnityEngine.Object.Destroy(online.levelSlider.levelText.gameObject);
			online.levelSlider.baseSlider = online.levelBar;
			online.levelSlider.levelText = online.levelText;
			// the in-game HUD (tickets, pause button) is hidden until a round shows it (TalnetroMiniGameManager, PlatformPanelManager.Resume)
			Part<InGameUI>(t, "InGameUI").gameObject.SetActive(false);
			Part<TalnetroAdForeground>(t, "TalnetroAdForeground");
			for (int i = 0; i < 3; i++)
			{
				FlyingTicket ticket = Part<FlyingTicket>(t, "FlyingTicket" + i);
				ticket.gameObject.AddComponent<SpriteRenderer>();
				ticket.gameObject.AddComponent<ParticleSystem>();
			}
			Part<PopupDialog>(t, "Popup");
			Part<StaticPopup>(t, "NewTutorialPopup").type = POPUP.NEW_TUTORIAL;
			Part<StaticPopup>(t, "CharacterInfoPopup").type = POPUP.CHARACTER_INFO;
			Part<PopupInvite>(t, "PopupInvite");
			FillAppFields(canvas, 0);
			return canvas;
		}

		// The in-game bars and titles that PlatformGameScene instantiates.
		static void RegisterUIPrefabs()
		{
			GameObject finger = Register<FingerContainer>("TALNETRO/UI/Finger", go =>
			{
				go.AddComponent<AnimatedImageUI>().sprites = new[] { MiniGamePrefab.NewSprite("Finger0", 100, 100), MiniGamePrefab.NewSprite("Finger1", 100, 100) };
				go.AddComponent<MovementImageUI>();
				Part<TapEffect>(go.transform, "TapEffect");
			});
			Register<FingerTutorial>("TALNETRO/UI/FingerTutorial", go =>
			{
				Part<LocalizedTextUI>(go.transform, "InfoText");
				MiniGamePrefab.Replace(go.GetComponent<FingerTutorial>(), "FingerPrefab", finger);
			});
			Register<InGameChallenge>("TALNETRO/UI/ChallengeBar", go => Part<LocalizedTextUI>(go.transform, "InfoText"));
			Register<InGameTutorialBar>("TALNETRO/UI/TutorialBar", go => Part<LocalizedTextUI>(go.transform, "InfoText"));
			Register<GameTitleUI>("Prefab/Title");
			Register<AutoActiveParticle>("TALNETRO/Particle/Booster_Glow");
		}

		static GameObject Register<T>(string path, Action<GameObject> parts = null) where T : Component
		{
			return AsPrefab(new GameObject(path.Substring(path.LastIndexOf('/') + 1)), path, go =>
			{
				go.AddComponent<T>();
				if (parts != null)
					parts(go);
				FillAppFields(go, 0);
			});
		}

		// Makes an object a registered prefab (out of the scene): its parts are added while it is inactive, so nothing wakes.
		static GameObject AsPrefab(GameObject prefab, string path, Action<GameObject> parts)
		{
			prefab.transform.SetParent(null);
			prefab.SetActive(false);
			parts(prefab);
			Resources.Register(path, prefab);
			prefab.SetActive(true);
			return prefab;
		}

		// Fields of the app's own component types that the scene would point at a child: each null one gets a child
		// named after the field with that component, as the engine stand-in does for the engine's own view types.
		static void FillAppFields(GameObject root, int depth)
		{
			if (depth > 3)
				return;
			foreach (MonoBehaviour c in root.GetComponentsInChildren<MonoBehaviour>(true))
			{
				for (Type type = c.GetType(); type != null && type.Assembly == typeof(Panel).Assembly; type = type.BaseType)
				{
					foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
						if (!serialized || f.FieldType.Assembly != typeof(Panel).Assembly || !typeof(Component).IsAssignableFrom(f.FieldType)
							|| f.FieldType.IsAbstract || f.GetValue(c) as UnityEngine.Object != null)
							continue;
						GameObject child = new GameObject(f.Name);
						child.transform.SetParent(c.transform);
						f.SetValue(c, child.AddComponent(f.FieldType));
						FillAppFields(child, depth + 1);
					}
				}
			}
		}

		static GameObject Root(string name)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			return go;
		}

		static T Part<T>(Transform parent, string name) where T : Component
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent);
			return typeof(T) == typeof(Transform) ? go.transform as T : go.AddComponent<T>();
		}

		static KeyValuePair<string, Type> Pair<T>(string name)
		{
			return new KeyValuePair<string, Type>(name, typeof(T));
		}
	}
}
