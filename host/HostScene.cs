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
				typeof(PlatformOfferRewardsManager), typeof(LoadManagers) })
				managers.AddComponent(t);
			managers.SetActive(true);

			BuildMidground().SetActive(true);
			BuildForeground().SetActive(true);

			GameObject platform = Root("PlatformPanelManager");
			PlatformPanelManager ppm = platform.AddComponent<PlatformPanelManager>();
			ppm.GameUIScene.AddComponent<GameUIController>();
			ppm.GameUIScene.SetActive(false);
			ppm.MainUIScene.SetActive(false);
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
			return canvas;
		}

		static GameObject BuildForeground()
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

		static void Register<T>(string path) where T : Component
		{
			GameObject prefab = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
			prefab.SetActive(false);
			prefab.AddComponent<T>();
			FillAppFields(prefab, 0);
			Resources.Register(path, prefab);
			prefab.SetActive(true);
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
