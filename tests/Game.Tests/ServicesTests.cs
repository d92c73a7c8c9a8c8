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
			HostRun app = new HostRun();
			Directory.CreateDirectory(app.Data);
			File.WriteAllText(Path.Combine(app.Data, "PlayerPrefs.json"),
				"{\"BigTimeShowedTutorials\":{\"type\":\"int\",\"value\":\"1\"}" + prefs + "}");
			return app;
		}

		static string[] GuestToGameSelection(params string[] more)
		{
			string[] login = { "wait 2", "click loginGuestButton", "click loginButton", "click collectButton" };
			string[] all = new string[login.Length + more.Length];
			login.CopyTo(all, 0);
			more.CopyTo(all, login.Length);
			return all;
		}

		static string Prefs(HostRun app)
		{
			return File.ReadAllText(Path.Combine(app.Data, "PlayerPrefs.json"));
		}

		static string Pref(string key, string value)
		{
			return ",\"" + key + "\":{\"type\":\"string\",\"value\":\"" + value + "\"}";
		}

		[Fact]
		public void PushPermissionIsAskedOnceWhenNotificationsAreOff()
		{
			HostRun app = new HostRun();
			Directory.CreateDirectory(app.Data);
			File.WriteAllText(Path.Combine(app.Data, "native.json"), "{\"notifications\":false}");
			string first = app.Run("screen", "click positiveButton");
			Assert.Contains("text body: Turn on notifications", first);
			Assert.Contains("BigTimePushPopup", Prefs(app));
			Assert.DoesNotContain("Turn on notifications", app.Run("screen"));

			HostRun enabled = new HostRun();
			Assert.DoesNotContain("Turn on notifications", enabled.Run("screen"));
			Assert.Contains("BigTimePushPopup", Prefs(enabled));
		}

		[Fact]
		public void HouseVideoAdIsDownloadedPlayedOnGameSelectionAndLosesPriority()
		{
			HostRun app = Device();
			app.Run("wait 2");
			Assert.Contains("\"1,2|2,1\"", Prefs(app));
			Assert.False(File.Exists(Path.Combine(app.Data, "cache", "ad2.mp4")));

			string output = app.Run(GuestToGameSelection());
			Assert.Contains("panel: GAME_SELECTION", HostRun.Last(output));
			Assert.True(File.Exists(Path.Combine(app.Data, "cache", "ad2.mp4")));
			Assert.Contains("\"1,2|2,0\"", Prefs(app));
		}

		[Fact]
		public void AdChoiceSkipsSpentAdsAndClearsTheListWhenAllAreSpent()
		{
			HostRun first = Device(Pref("waddblist", "1,2|2,1") + Pref("wadcurlist", "1,2|2,0"));
			first.Run(GuestToGameSelection());
			Assert.True(File.Exists(Path.Combine(first.Data, "cache", "ad1.mp4")));
			Assert.Contains("\"1,1|2,0\"", Prefs(first));

			HostRun last = Device(Pref("waddblist", "1,2|2,1") + Pref("wadcurlist", "1,0|2,1"));
			last.Run(GuestToGameSelection());
			Assert.False(File.Exists(Path.Combine(last.Data, "cache", "ad1.mp4")));
			Assert.DoesNotContain("\"1,0|2,0\"", Prefs(last));
			Assert.DoesNotContain("\"1,2|2,1\"", Prefs(last));
		}

		[Fact]
		public void TwitterFollowAndTweetCreditTheirTickets()
		{
			HostRun app = Device();
			string output = app.Run(GuestToGameSelection("click freeButton", "click followTwitterButton", "click tweetButton", "click backButton", "click walletButton"));
			Assert.DoesNotContain("button followTwitterButton", HostRun.Last(output.Substring(0, output.LastIndexOf("== click backButton"))));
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
		public void PauseAndResumeKeepTheAppOnItsPanelAndSaveTheOfflineCache()
		{
			HostRun app = Device();
			string output = app.Run(GuestToGameSelection("pause", "resume"));
			Assert.Contains("panel: GAME_SELECTION", HostRun.Last(output));
			Assert.True(File.Exists(Path.Combine(app.Data, "bigtime-offline")));
		}
	}
}
