using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Issue 7: the home screen jobs (game selection and strip, daily bonus, settings, language, winners), run from the start.
	public class HomeTests
	{
		// A server of its own whose draw time these tests move.
		static readonly GameServer.Server DrawServer = GameServer.Server.Start();

		// A device that has shown the tutorials before (the tutorial's game path is issue 6/8's), so the guest login marks the
		// tutorial seen (TUTORIAL_SAW) and lands on game selection; the daily bonus is collected on the way.
		static HostRun Device(string server = null)
		{
			HostRun app = new HostRun();
			if (server != null)
				app.ServerUrl = server;
			return app.SeenTutorials();
		}


		[Fact]
		public void StripShowsServerDataAndEachButtonOpensItsPanel()
		{
			string output = Device().Run(HostRun.GuestToGameSelection("screen", "wait 5", "click freeButton", "click backButton", "click settingsButton",
				"click backButton", "click talnetroButton", "click backButton", "click walletButton"));
			string[] screens = output.Split(new[] { "\n== " }, StringSplitOptions.None);
			// Counting from the end of the nine commands: -9 screen, -8 wait 5, -7 free, -5
			// settings, -3 talnetro, -1 wallet.
			string home = screens[screens.Length - 9];
			Assert.Contains("panel: GAME_SELECTION", home);
			Assert.Contains("text potText: $1,000", home);
			// the draw countdown runs: five game-seconds later it shows at least four seconds less
			Func<string, TimeSpan> countdown = screen => TimeSpan.Parse(System.Text.RegularExpressions.Regex.Match(screen, @"text countdownText: (\d\d:\d\d:\d\d)").Groups[1].Value);
			// The 4 to 7 s range leaves slack around the 5 s wait.
			Assert.InRange((countdown(home) - countdown(screens[screens.Length - 8])).TotalSeconds, 4, 7);
			Assert.Contains("text levelText: 1", home);
			Assert.Contains("panel: FREE_STUFF", screens[screens.Length - 7]);
			Assert.Contains("panel: ACCOUNT", screens[screens.Length - 5]);
			Assert.Contains("panel: WINNERS", screens[screens.Length - 3]);
			Assert.Contains("panel: INVITE_STATUS", HostRun.Last(output));
		}

		[Fact]
		public void BankAndWalletRefuseNearTheDraw()
		{
			// DrawServer is shared across this class, and tests that move its draw time put it
			// back five hours ahead. Ten minutes before the draw, the bank refuses.
			DrawServer.SetDrawTime(DateTime.UtcNow.AddMinutes(10));
			HostRun app = Device(DrawServer.Url);
			string output = HostRun.Last(app.Run(HostRun.GuestToGameSelection("click bankButton")));
			Assert.Contains("panel: GAME_SELECTION", output);
			Assert.Contains("popup: open", output);
			Assert.Contains("bank is offline", output);
			DrawServer.SetDrawTime(DateTime.UtcNow.AddHours(5));
		}

		[Fact]
		public void DailyBonusOpensOnceAndReturnsToGameSelection()
		{
			HostRun app = Device();
			string output = app.Run(HostRun.GuestToGameSelection());
			Assert.Contains("text multiplierText: x1", output);
			Assert.Contains("panel: GAME_SELECTION", HostRun.Last(output));
			// 50 is the collected daily bonus at multiplier x1.
			Assert.Contains("text ticketText: 50", HostRun.Last(output));
			Assert.Contains("text potText: $1,000", HostRun.Last(output));
			// A further Run on the same HostRun is the app's next start on the same device.
			string again = HostRun.Last(app.Run("wait 3"));
			Assert.Contains("panel: GAME_SELECTION", again);
			Assert.DoesNotContain("collectButton", again);
		}

		// The daily bonus comes from a new copy of its prefab on each visit: a second player in the same run collects too.
		[Fact]
		public void TwoPlayersCollectTheirDailyBonusInOneRun()
		{
			// A fresh e-mail each time, so no sign-up meets an account already on the server.
			Func<string, string[]> register = name => new[] { "click registerEmailButton", "type firstName " + name, "type lastName Lee",
				"type email " + name + Guid.NewGuid().ToString("N").Substring(0, 8) + "@mail.example", "type password1 secret", "click signupButton",
				"type birthday 1990-01-01", "click acceptButton", "click collectButton" };
			string output = Device().Run(HostRun.Then(HostRun.Then(HostRun.Then(new[] { "wait 2" }, register("Ann")), "click settingsButton", "click logoutButton"), register("Bob")));
			string[] screens = output.Split(new[] { "\n== " }, StringSplitOptions.None);
			// -2 is Bob's accept click opening his bonus; -1 is his collect, back on game
			// selection with 50 tickets.
			Assert.Contains("panel: DAILY_BONUS", screens[screens.Length - 2]);
			Assert.Contains("panel: GAME_SELECTION", HostRun.Last(output));
			Assert.Contains("text ticketText: 50", HostRun.Last(output));
		}

		[Fact]
		public void SettingsVolumesAreKeptAcrossARestart()
		{
			HostRun app = Device();
			app.Run(HostRun.GuestToGameSelection("click settingsButton", "click settingsButton", "slide music 0.3", "slide sfx 0.6"));
			// The second Run restarts the app on the same device, so the volumes come back from
			// storage.
			string output = HostRun.Last(app.Run("wait 3", "click settingsButton", "click settingsButton",
				"click version", "click version", "click version", "click version", "click version", "click version"));
			Assert.Contains("panel: SETTINGS", output);
			Assert.Contains("slider music 0.3", output);
			Assert.Contains("slider sfx 0.6", output);
			Assert.Contains("text version: version 1.0.2", output);
			Assert.Contains("text build: Build 2.9.3", output);
		}

		[Fact]
		public void LanguagePanelListsTheLanguagesAndKeepsTheChoice()
		{
			HostRun app = Device();
			string output = HostRun.Last(app.Run(HostRun.GuestToGameSelection("click settingsButton", "click languageButton", "click ButtonLanguage(Clone)")));
			Assert.Contains("panel: LANGUAGE", output);
			Assert.Contains("text Text: English", output);
			Assert.Contains("text Text: Español", output);
			Assert.Contains("text CurrentLanguage: Español", output);
			string again = HostRun.Last(app.Run("wait 3", "click settingsButton", "click languageButton"));
			Assert.Contains("text CurrentLanguage: Español", again);
		}

		// DoubleClickButton (first commit) likes on the touch-up that comes within 1 s of its start, which is the panel's
		// Init and then each second touch-up: so three touches like once whenever the panel became ready.
		[Fact]
		public void WinnersListsThePastDrawsWinnersAndADoubleTapLikesOnce()
		{
			HostRun app = Device(DrawServer.Url);
			app.Run(HostRun.GuestToGameSelection());
			// A draw time just past makes the draw done; its winners then show as 0 days ago.
			DrawServer.SetDrawTime(DateTime.UtcNow.AddSeconds(-1));
			string output = app.Run("wait 3", "click talnetroButton", "click Winner1", "tap imageButton 3", "tap imageButton 3",
				"click backButton", "click Winner1");
			DrawServer.SetDrawTime(DateTime.UtcNow.AddHours(5));
			string[] screens = output.Split(new[] { "\n== " }, StringSplitOptions.None);
			// From the end: -6 talnetro, -5 Winner1, -4 and -3 the two triple taps, -1 Winner1
			// reopened; the likes stay at 1.
			Assert.Contains("panel: WINNERS", screens[screens.Length - 6]);
			Assert.Contains("button Winner1", screens[screens.Length - 6]);
			Assert.Matches(@"text Label: \w.* \$[\d,]+\n", screens[screens.Length - 6]);
			string winner = screens[screens.Length - 5];
			Assert.Contains("panel: WINNER\n", winner);
			Assert.Matches(@"text prize: \$[\d,]+", winner);
			Assert.Contains("text time: 0 days ago", winner);
			Assert.Contains("text like: 0", winner);
			Assert.Contains("text like: 1", screens[screens.Length - 4]);
			Assert.Contains("text like: 1", screens[screens.Length - 3]);
			Assert.Contains("text like: 1", HostRun.Last(output));
		}

		// The charity pages before the charity data has loaded (the scene built in-process, the pages opened as PanelManager
		// opens them): a charity button opens the pager, whose back button returns, and nothing throws.
		[Fact]
		public void CharityPagesWorkBeforeTheirDataLoads()
		{
			InProcess.Begin();
			// stderr is captured so that an exception the app logs fails the test; it is restored
			// in finally.
			TextWriter stderr = Console.Error;
			StringWriter log = new StringWriter();
			Console.SetError(log);
			try
			{
				// Null stands for charity data not yet loaded.
				Constants.CHARITY_DATA = null;
				Host.HostScene.Build();
				Host.Program.Settle(2f);
				PanelManager.Instance.OpenPanel(PANEL.CHARITY_PICK);
				Host.Program.Settle(1f);
				// Run answers null when a command went through.
				Assert.Null(Host.Program.Run("click charity1"));
				Host.Program.Settle(1f);
				Assert.Equal(PANEL.CHARTIY_SCROLL, PanelManager.Instance.type);
				Assert.Null(Host.Program.Run("click CharityScroll/backButton"));
				Host.Program.Settle(1f);
				Assert.Equal(PANEL.CHARITY_PICK, PanelManager.Instance.type);
				Assert.DoesNotContain("EXCEPTION", log.ToString());
			}
			finally
			{
				Console.SetError(stderr);
				EngineLoop.Reset();
			}
		}

		// The draw's top ticket holder (riley, 25,000 tickets) finds the server's messages (SOCIAL_TEXT) at the next start:
		// a plain one shows its popup; the reward one credits its tickets (ADD_CREDIT "rewards") and the strip shows them.
		[Fact]
		public void ServerMessagesShowTheirPopupsAndARewardIsCredited()
		{
			GameServer.Server server = GameServer.Server.Start();
			HostRun app = new HostRun { ServerUrl = server.Url };
			app.Run("wait 2", "click loginEmailButton", "type email riley@example.com", "type password riley", "click loginButton", "wait 3");
			server.SetDrawTime(DateTime.UtcNow.AddSeconds(-1));
			string output = app.Run("wait 3", "click positiveButton", "click positiveButton");
			server.Stop();
			string[] screens = output.Split(new[] { "\n== " }, StringSplitOptions.None);
			// From the end: -3 is the draw-won popup with 0 tickets, -2 the reward popup, -1
			// closed with 25,000 credited.
			Assert.Contains("text body: You won $1000 in the draw!", screens[screens.Length - 3]);
			Assert.Contains("text ticketText: 0", screens[screens.Length - 3]);
			Assert.Contains("text body: You earned 25,000 tickets", screens[screens.Length - 2]);
			Assert.DoesNotContain("popup: open", HostRun.Last(output));
			Assert.Contains("text ticketText: 25,000", HostRun.Last(output));
		}

		// A single credit counts toward the level as a round's does: sam, one ticket short of level 2, watches a video.
		[Fact]
		public void ACreditedVideoRaisesTheLevel()
		{
			GameServer.Server server = GameServer.Server.Start();
			string output = Device(server.Url).Run(HostRun.EmailLogin("sam@example.com", "sam", "screen", "click freeButton", "click videoButton", "wait 3"));
			server.Stop();
			string[] screens = output.Split(new[] { "\n== " }, StringSplitOptions.None);
			// -4 is the screen command, before the video's credit.
			Assert.Contains("text levelText: 1\n", screens[screens.Length - 4]);
			Assert.Contains("text levelText: 2\n", HostRun.Last(output));
		}

		// Free stuff for a guest: no Facebook invite/share/connect; a watched video credits its 100 tickets (ADD_CREDIT),
		// which the strip shows and the server keeps across a restart.
		[Fact]
		public void FreeStuffShowsTheGuestsOffersAndAVideoCreditsTickets()
		{
			HostRun app = Device();
			string output = app.Run(HostRun.GuestToGameSelection("click freeButton", "click videoButton", "wait 3", "click positiveButton"));
			string[] screens = output.Split(new[] { "\n== " }, StringSplitOptions.None);
			// -4 is the free click; -2 is the video's reward popup.
			string list = screens[screens.Length - 4];
			Assert.Contains("panel: FREE_STUFF", list);
			foreach (string shown in new[] { "followTwitterButton", "tweetButton", "likeFacebookButton", "inviteButton", "videoButton", "bigTimeRewardButton" })
				Assert.Contains("button " + shown + "\n", list);
			foreach (string hidden in new[] { "invite50Button", "shareFacebookButton", "connectFacebookButton", "surveyButton" })
				Assert.DoesNotContain(hidden, list);
			Assert.Contains("text ticketText: 50\n", list);
			Assert.Contains("text body: You earned 100 tickets!", screens[screens.Length - 2]);
			Assert.DoesNotContain("More Hints", output);
			// 150 = the daily bonus's 50 plus the video's 100.
			Assert.Contains("text ticketText: 150", HostRun.Last(output));
			// A new start still shows 150, as the server keeps it.
			Assert.Contains("text ticketText: 150", HostRun.Last(app.Run("wait 3")));
		}

		// Which free-stuff buttons show for which user state (FreePanelContent.RefreshLayout), and the app-offer rewards
		// (PlatformOfferRewardsManager): an offer already rewarded is not offered again.
		[Fact]
		public void FreeStuffOffersFollowTheUsersState()
		{
			// Cleared before and after, so prefs from other tests don't change which buttons show.
			string[] keys = { "BigTimeGuestID", "BigTimeFacebookUser", "BigTimePlayerLikedUsOnFacebook", "btfut", "pft", "BigTimePlayerFollowedUsOnTwitter", "BT_RGTickets" };
			InProcess.Begin();
			try
			{
				GameObject go = new GameObject("content");
				go.AddComponent<RectTransform>();
				FreePanelContent content = go.AddComponent<FreePanelContent>();
				FreeButton.TYPE[] types = { FreeButton.TYPE.INVITE_50, FreeButton.TYPE.FOLLOW_TWEET, FreeButton.TYPE.LIKE_FB, FreeButton.TYPE.SHARE_FB, FreeButton.TYPE.CONNECT_FB };
				content.freeButtons = new FreeButton[types.Length];
				for (int i = 0; i < types.Length; i++)
				{
					content.freeButtons[i] = new GameObject(types[i].ToString()).AddComponent<FreeButton>();
					content.freeButtons[i].ButtonType = types[i];
				}
				Func<string> shown = () =>
				{
					content.RefreshLayout();
					return string.Join(",", Array.FindAll(content.freeButtons, b => b.gameObject.activeSelf).Select(b => b.ButtonType.ToString()));
				};
				Array.ForEach(keys, PlayerPrefs.DeleteKey);
				// With no guest id and no Facebook user, connect shows, and invite and share
				// don't.
				Assert.Equal("FOLLOW_TWEET,LIKE_FB,CONNECT_FB", shown());
				PlayerPrefs.SetString("BigTimeGuestID", "guest");
				Assert.Equal("FOLLOW_TWEET,LIKE_FB", shown());
				PlayerPrefs.SetInt("BigTimeFacebookUser", 1);
				Assert.Equal("INVITE_50,FOLLOW_TWEET,LIKE_FB,SHARE_FB", shown());
				PlayerPrefs.SetInt("BigTimePlayerLikedUsOnFacebook", 1);
				// The encrypted btfut flag and the plain followed pref each hide the Twitter
				// follow button.
				PlayerPrefs.SetString("btfut", TALNETRO.Encryption.Encrypt("ENCRYPTION_KEY_PLACEHOLDER", "foll1Twit", 1));
				Assert.Equal("INVITE_50,SHARE_FB", shown());
				PlayerPrefs.DeleteKey("btfut");
				PlayerPrefs.SetInt("BigTimePlayerFollowedUsOnTwitter", 1);
				Assert.Equal("INVITE_50,SHARE_FB", shown());

				PlatformOfferRewardsManager offers = PlatformOfferRewardsManager.Instance;
				Assert.True(offers.IsRewardAvailable(PlatformOfferRewardsManager.REWARDTYPE.OPEN_BIGTIME));
				Assert.True(offers.updateReceivedTickets(((int)PlatformOfferRewardsManager.REWARDTYPE.OPEN_BIGTIME).ToString()));
				Assert.False(offers.IsRewardAvailable(PlatformOfferRewardsManager.REWARDTYPE.OPEN_BIGTIME));
				Assert.True(offers.IsRewardAvailable(PlatformOfferRewardsManager.REWARDTYPE.OPEN_MOREGAMES));
				Assert.False(offers.updateReceivedTickets(((int)PlatformOfferRewardsManager.REWARDTYPE.OPEN_MOREGAMES).ToString()));

				// An online tap on the Hexa Glow offer opens Hexa Glow's store page, not the more-games page.
				NetworkCommunication.Instance.isOnline = true;
				// Set online so the tap opens a store page; finally sets it back to offline.
				NewGameRewardButton hexa = new GameObject("hexaGlowRewardButton").AddComponent<NewGameRewardButton>();
				hexa.RewardType = PlatformOfferRewardsManager.REWARDTYPE.OPEN_HEXAGLOW;
				hexa.CallbackFenleTraOffers();
				Assert.Equal("market://details?id=" + Constants.HEXAGLOW_ANDROID_ID, Application.OpenedURLs.Last());
			}
			finally
			{
				Array.ForEach(keys, PlayerPrefs.DeleteKey);
				NetworkCommunication.Instance.isOnline = false;
				EngineLoop.Reset();
			}
		}
	}
}
