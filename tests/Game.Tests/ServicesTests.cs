using System.IO;
using Xunit;

namespace Game.Tests
{
	// Issue 10: outside services (push, house video ads, Facebook invites, Twitter, app pause) through their stand-ins.
	public class ServicesTests
	{
		// A device that has seen the tutorials before, so a login lands on game selection.
		static HostRun Device(string prefs = "")
		{
			return new HostRun().SeenTutorials(prefs);
		}

		static string Prefs(HostRun app)
		{
			return File.ReadAllText(Path.Combine(app.Data, "PlayerPrefs.json"));
		}


		static string Pref(string key, string value)
		{
			// Builds one string pref as a JSON fragment with a leading comma, so several can be
			// joined and added after the entries SeenTutorials already writes. For example,
			// Pref("k", "v") gives ,"k":{"type":"string","value":"v"}.
			return ",\"" + key + "\":{\"type\":\"string\",\"value\":\"" + value + "\"}";
		}

		// A round from game selection: the game's tutorial (eleven taps), then the fall that ends it on Gameover.
		static readonly string[] Round = { "click playGameButton", "wait 3", "tap", "tap", "tap", "tap", "tap", "tap", "tap", "tap", "tap", "tap", "tap", "wait 8" };


		[Fact]
		public void PushPermissionIsAskedOnceWhenNotificationsAreOff()
		{
			HostRun app = new HostRun();
			Directory.CreateDirectory(app.Data);
			File.WriteAllText(Path.Combine(app.Data, "native.json"), "{\"notifications\":false}");
			string first = app.Run("screen", "click positiveButton");
			Assert.Contains("text body: Turn on notifications", first);
			Assert.Contains("BigTimePushPopup", Prefs(app));
			// A second run on the same data dir must not ask again, because the saved
			// BigTimePushPopup pref marks the question as asked.
			Assert.DoesNotContain("Turn on notifications", app.Run("screen"));

			// Without native.json, notifications count as on, so there is no popup, but the pref
			// is still saved.
			HostRun enabled = new HostRun();
			Assert.DoesNotContain("Turn on notifications", enabled.Run("screen"));
			Assert.Contains("BigTimePushPopup", Prefs(enabled));
		}

		[Fact]
		public void HouseVideoAdIsDownloadedPlayedOnGameSelectionAndLosesPriority()
		{
			HostRun app = Device();
			app.Run("wait 2");
			// The ad list is saved on start, but nothing is downloaded until game selection is
			// reached.
			Assert.Contains("\"1,2|2,1\"", Prefs(app));
			Assert.False(File.Exists(Path.Combine(app.Data, "cache", "ad2.mp4")));

			string output = app.Run(HostRun.GuestToGameSelection());
			Assert.Contains("panel: GAME_SELECTION", HostRun.Last(output));
			Assert.True(File.Exists(Path.Combine(app.Data, "cache", "ad2.mp4")));
			// Playing ad 2 drops its trailing count from 1 to 0.
			Assert.Contains("\"1,2|2,0\"", Prefs(app));
		}

		[Fact]
		public void AdChoiceSkipsSpentAdsAndClearsTheListWhenAllAreSpent()
		{
			// Ad 1 is already at 0 here, so it must not be downloaded. Afterwards, neither the
			// all-spent list nor the server's list may stay saved.
			HostRun last = Device(Pref("waddblist", "1,2|2,1") + Pref("wadcurlist", "1,0|2,1"));
			last.Run(HostRun.GuestToGameSelection());
			Assert.False(File.Exists(Path.Combine(last.Data, "cache", "ad1.mp4")));
			Assert.DoesNotContain("\"1,0|2,0\"", Prefs(last));
			Assert.DoesNotContain("\"1,2|2,1\"", Prefs(last));

			// the saved list in another order than the server's ads: the chosen id's ad plays
			HostRun swapped = Device(Pref("waddblist", "1,2|2,1") + Pref("wadcurlist", "2,1|1,0"));
			swapped.Run(HostRun.GuestToGameSelection());
			Assert.True(File.Exists(Path.Combine(swapped.Data, "cache", "ad2.mp4")));
			Assert.False(File.Exists(Path.Combine(swapped.Data, "cache", "ad1.mp4")));
		}

		[Fact]
		public void TwitterFollowAndTweetCreditTheirTickets()
		{
			HostRun app = Device();
			string output = app.Run(HostRun.GuestToGameSelection("click freeButton", "click followTwitterButton", "click tweetButton", "click backButton", "click walletButton"));
			// Cutting the output at the back step checks the screen right after the tweet, where
			// the follow button must be gone.
			Assert.DoesNotContain("button followTwitterButton", HostRun.Last(output.Substring(0, output.LastIndexOf("== click backButton"))));
			// Following and tweeting give 800 here; following alone gives 550 in the pause test.
			Assert.Contains("text ticketText: 800", HostRun.Last(output));
		}

		[Fact]
		public void FacebookInviteSendsAppRequestsAndRecordsPendingReferrals()
		{
			HostRun app = Device();
			string output = app.Run("wait 2", "click loginFacebookButton", "type birthday 1990-01-01", "click acceptButton", "click collectButton",
				"click freeButton", "click invite50Button", "click negativeButton", "click pendingButton");
			string last = HostRun.Last(output);
			Assert.Contains("panel: INVITE_STATUS", last);
			Assert.Contains("text userName: Test Friend", last);
		}

		[Fact]
		public void FacebookUserSharesFreeStuffTheReferralCodeAndAScoreToTheFeed()
		{
			HostRun app = Device();
			string[] facebook = { "wait 2", "click loginFacebookButton", "type birthday 1990-01-01", "click acceptButton", "click collectButton",
				"click freeButton", "click shareFacebookButton", "click backButton" };
			string output = app.Run(HostRun.Then(HostRun.Then(facebook, "click settingsButton", "click inviteFriendsButton", "click shareCode", "click backButton", "click backButton"),
				HostRun.Then(Round, "click shareButton")));
			// The free-stuff share is checked on the screen just before the settings steps.
			Assert.Contains("text ticketText: 300", HostRun.Last(output.Substring(0, output.IndexOf("== click settingsButton"))));
			Assert.Contains("panel: GAMEOVER", HostRun.Last(output));
			// The referral code is read from the screen, so the feed texts can be matched against
			// it.
			string code = System.Text.RegularExpressions.Regex.Match(output, "text codeText: (TT[0-9A-F]{6})").Groups[1].Value;
			Newtonsoft.Json.Linq.JArray feed = Newtonsoft.Json.Linq.JArray.Parse(File.ReadAllText(Path.Combine(app.Data, "Facebook", "feed.json")));
			// Three feed posts, in order: the free-stuff share, the referral code share, then the
			// score share.
			Assert.Equal(3, feed.Count);
			Assert.Equal("I'm playing Let's Leap on Big Time for real prizes! Use my code " + code + ".", (string)feed[0]["name"]);
			Assert.StartsWith("Test invites you to Big Time! Join with my code " + code, (string)feed[1]["name"]);
			Assert.EndsWith(code, (string)feed[1]["link"]);
			Assert.StartsWith("I just scored 3 in Lets Leap", (string)feed[2]["name"]);
		}

		[Fact]
		public void GuestSharingAScoreIsAskedToConnectFacebook()
		{
			HostRun app = Device();
			string last = HostRun.Last(app.Run(HostRun.Then(HostRun.GuestToGameSelection(Round), "click shareButton")));
			Assert.Contains("text title: Connect to Facebook", last);
			Assert.False(Directory.Exists(Path.Combine(app.Data, "Facebook")));
		}

		[Fact]
		public void NativeAlertsAtLevelThreeAskToRateThenToInviteAndTheAnswersAreFollowed()
		{
			GameServer.Server server = GameServer.Server.Start();
			// Going into settings and back twice gives the two native alerts in turn.
			string[] twice = HostRun.EmailLogin("riley@example.com", "riley", "click settingsButton", "click backButton", "click settingsButton", "click backButton");

			HostRun yes = Device();
			yes.ServerUrl = server.Url;
			// With an alert entry in native.json the alerts are accepted; the second device has
			// none, so its alerts are dismissed.
			File.WriteAllText(Path.Combine(yes.Data, "native.json"), "{\"alert\":\"1\"}");
			string accepted = yes.Run(twice);
			Assert.Contains("panel: INVITE_FRIENDS", HostRun.Last(accepted));
			Assert.Contains("url market://details?id=", accepted);
			Assert.Equal("1", yes.Pref("BigTimeUserReview"));
			Assert.Equal("1", yes.Pref("BigTimeUserInvitePopup"));

			HostRun no = Device();
			no.ServerUrl = server.Url;
			string dismissed = no.Run(twice);
			Assert.Contains("panel: GAME_SELECTION", HostRun.Last(dismissed));
			Assert.Equal("3", no.Pref("BigTimeUserSawReviewPopup"));
			Assert.DoesNotContain("url market://", dismissed);
			Assert.Equal("0", no.Pref("BigTimeUserReview"));
			Assert.Equal("0", no.Pref("BigTimeUserInvitePopup"));
			server.Stop();
		}

		[Fact]
		public void LevelUpSavesTheKiipMomentAndItsRewardIsCredited()
		{
			GameServer.Server server = GameServer.Server.Start();
			HostRun app = Device();
			app.ServerUrl = server.Url;
			string output = app.Run(HostRun.EmailLogin("sam@example.com", "sam", HostRun.Then(Round, "wait 8", "tap", "click positiveButton")));
			// The screen before the final tap is the level-up one.
			string levelUp = HostRun.Last(output.Substring(0, output.LastIndexOf("== tap")));
			Assert.Contains("text levelText: 2", levelUp);
			Assert.Contains("text levelUpText: 2", levelUp);
			string reward = HostRun.Last(output.Substring(0, output.LastIndexOf("== click positiveButton")));
			Assert.Contains("text body: You earned 1,000 tickets", reward);
			Assert.Contains("text ticketText: 11,002", HostRun.Last(output));
			server.Stop();
		}

		[Fact]
		public void PausingSavesTheTicketsToTheOfflineCacheAndPausesARunningRound()
		{
			HostRun app = Device();
			string output = app.Run(HostRun.GuestToGameSelection("click freeButton", "click followTwitterButton", "click backButton",
				"click playGameButton", "wait 3", "tap", "pause", "resume"));
			Assert.Contains("panel: PAUSE", HostRun.Last(output));
			Assert.Contains("text ticketText: 550", HostRun.Last(output));
			Newtonsoft.Json.Linq.JObject cache = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(app.Data, "bigtime-offline")));
			// DrawPoints is stored encrypted in the offline cache, so it is decrypted before
			// comparing.
			Assert.Equal(550L, TALNETRO.Encryption.DecryptLong(Constants.UNIQUE_CODE, Constants.PASSCODE, (string)cache["DrawPoints"]));
		}

		// Coming back to the app asks the server for its messages (SOCIAL_TEXT): one that arrived while the app was
		// in the background (a draw won) shows its popup.
		[Fact]
		public void ResumingShowsAServerMessageThatArrivedInTheBackground()
		{
			GameServer.Server server = GameServer.Server.Start();
			HostRun app = new HostRun { ServerUrl = server.Url };
			// The process is kept running so the pause and resume happen in the same session.
			using (System.Diagnostics.Process running = app.Start())
			{
				foreach (string c in new[] { "wait 2", "click loginEmailButton", "type email riley@example.com", "type password riley", "click loginButton", "wait 3", "pause" })
					HostRun.Do(running, c);
				// The draw time is moved into the past while paused, so the server has a won draw
				// to report on resume.
				server.SetDrawTime(System.DateTime.UtcNow.AddSeconds(-1));
				string screen = HostRun.Do(running, "resume");
				HostRun.Do(running, "quit");
				Assert.Contains("panel: GAME_SELECTION", screen);
				Assert.Contains("text body: You won $1000 in the draw!", screen);
			}
			server.Stop();
		}
	}
}
