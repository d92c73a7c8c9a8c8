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
			Pair<InviteButtons>("InviteButtons"), Pair<DailyPanel>("DailyPanel")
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
				if (p.Value != typeof(DailyPanel))
					panel.AddComponent<Animator>();
				panel.AddComponent(p.Value);
			}
			GameObject foregroundPanel = new GameObject("MiniGameForegroundPanel");
			foregroundPanel.transform.SetParent(canvas.transform);
			Part<GameFadeAnimation>(foregroundPanel.transform, "GameForegroundFade");
			FillAppFields(canvas, 0);
			BuildMoneyPanels(canvas);
			BuildGameIcons(canvas);
			BuildLanguageButton(canvas.GetComponentInChildren<LanguagePanel>(true));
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
		}

		// The daily bonus scene's prefab (instantiated on SCENE.DAILY): the bonus control with its multiplier and collect button.
		static void BuildDailyBonusScene(PlatformPanelManager ppm)
		{
			GameObject prefab = ppm.DailyBonusScenePrefab;
			prefab.transform.SetParent(null);
			prefab.SetActive(false);
			prefab.AddComponent<dailyBonusControl>();
			Resources.Register("Prefab/DailyBonusScene", prefab);
			prefab.SetActive(true);
		}

		// LanguagePanel's ButtonLanguage is a prefab: a Button with an Image and a child Text.
		static void BuildLanguageButton(LanguagePanel panel)
		{
			GameObject prefab = panel.ButtonLanguage;
			prefab.transform.SetParent(null);
			prefab.SetActive(false);
			prefab.AddComponent<Image>();
			prefab.AddComponent<Button>();
			Part<Text>(prefab.transform, "Text");
			Resources.Register("Prefab/UI/ButtonLanguage", prefab);
			prefab.SetActive(true);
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

		// What the bank, wallet, invite and charity panels hold in the scene beyond their serialized fields.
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
			strip.transform.Find("OnlineRegular").gameObject.AddComponent<StripBtnOnline>();
			Part<InGameUI>(t, "InGameUI");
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
			Register<FingerContainer>("TALNETRO/UI/FingerTutorial");
			Register<InGameChallenge>("TALNETRO/UI/ChallengeBar");
			Register<InGameTutorialBar>("TALNETRO/UI/TutorialBar");
			Register<GameTitleUI>("Prefab/Title");
			Register<AutoActiveParticle>("TALNETRO/Particle/Booster_Glow");
		}

		static GameObject Register<T>(string path) where T : Component
		{
			GameObject prefab = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
			prefab.SetActive(false);
			prefab.AddComponent<T>();
			FillAppFields(prefab, 0);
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
