using System;
using System.IO;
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
			Directory.CreateDirectory(app.Data);
			File.WriteAllText(Path.Combine(app.Data, "PlayerPrefs.json"), "{\"BigTimeShowedTutorials\":{\"type\":\"int\",\"value\":\"1\"}}");
			return app;
		}

		static string[] ToGameSelection(params string[] then)
		{
			string[] login = { "wait 2", "click loginGuestButton", "click loginButton", "click collectButton" };
			string[] all = new string[login.Length + then.Length];
			login.CopyTo(all, 0);
			then.CopyTo(all, login.Length);
			return all;
		}

		[Fact]
		public void StripShowsServerDataAndEachButtonOpensItsPanel()
		{
			string output = Device().Run(ToGameSelection("screen", "click freeButton", "click backButton", "click settingsButton",
				"click backButton", "click talnetroButton", "click backButton", "click walletButton"));
			string[] screens = output.Split(new[] { "\n== " }, StringSplitOptions.None);
			string home = screens[screens.Length - 8];
			Assert.Contains("panel: GAME_SELECTION", home);
			Assert.Contains("text potText: $1,000", home);
			Assert.Matches(@"text countdownText: \d\d:\d\d:\d\d", home);
			Assert.Contains("text levelText: 1", home);
			Assert.Contains("panel: FREE_STUFF", screens[screens.Length - 7]);
			Assert.Contains("panel: ACCOUNT", screens[screens.Length - 5]);
			Assert.Contains("panel: WINNERS", screens[screens.Length - 3]);
			Assert.Contains("panel: INVITE_STATUS", HostRun.Last(output));
		}

		[Fact]
		public void BankAndWalletRefuseNearTheDraw()
		{
			DrawServer.SetDrawTime(DateTime.UtcNow.AddMinutes(10));
			HostRun app = Device(DrawServer.Url);
			string output = HostRun.Last(app.Run(ToGameSelection("click bankButton")));
			Assert.Contains("panel: GAME_SELECTION", output);
			Assert.Contains("popup: open", output);
			Assert.Contains("bank is offline", output);
			DrawServer.SetDrawTime(DateTime.UtcNow.AddHours(5));
		}

		[Fact]
		public void DailyBonusOpensOnceAndReturnsToGameSelection()
		{
			HostRun app = Device();
			string output = app.Run(ToGameSelection());
			Assert.Contains("text multiplierText: x1", output);
			Assert.Contains("panel: GAME_SELECTION", HostRun.Last(output));
			Assert.Contains("text ticketText: 50", HostRun.Last(output));
			Assert.Contains("text potText: $1,000", HostRun.Last(output));
			string again = HostRun.Last(app.Run("wait 3"));
			Assert.Contains("panel: GAME_SELECTION", again);
			Assert.DoesNotContain("collectButton", again);
		}

		[Fact]
		public void SettingsVolumesAreKeptAcrossARestart()
		{
			HostRun app = Device();
			app.Run(ToGameSelection("click settingsButton", "click settingsButton", "slide music 0.3", "slide sfx 0.6"));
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
			string output = HostRun.Last(app.Run(ToGameSelection("click settingsButton", "click languageButton", "click ButtonLanguage(Clone)")));
			Assert.Contains("panel: LANGUAGE", output);
			Assert.Contains("text Text: English", output);
			Assert.Contains("text Text: Español", output);
			Assert.Contains("text CurrentLanguage: Español", output);
			string again = HostRun.Last(app.Run("wait 3", "click settingsButton", "click languageButton"));
			Assert.Contains("text CurrentLanguage: Español", again);
		}

		[Fact]
		public void WinnersListsThePastDrawsWinners()
		{
			HostRun app = Device(DrawServer.Url);
			app.Run(ToGameSelection());
			DrawServer.SetDrawTime(DateTime.UtcNow.AddSeconds(-1));
			string output = app.Run("wait 3", "click talnetroButton", "click Winner1");
			DrawServer.SetDrawTime(DateTime.UtcNow.AddHours(5));
			string[] screens = output.Split(new[] { "\n== " }, StringSplitOptions.None);
			Assert.Contains("panel: WINNERS", screens[screens.Length - 2]);
			Assert.Contains("button Winner1", screens[screens.Length - 2]);
			string winner = HostRun.Last(output);
			Assert.Contains("panel: WINNER\n", winner);
			Assert.Matches(@"text prize: \$[\d,]+", winner);
			Assert.Contains("text like: 0", winner);
		}

		// The draw-time window: bank and wallet are closed 15 minutes either side of the scheduled draw.
		[Fact]
		public void TransactionsAreSkippedWithinFifteenMinutesOfTheDraw()
		{
			GameObject go = new GameObject("fm");
			go.SetActive(false);
			ForegroundManager fm = go.AddComponent<ForegroundManager>();
			DateTime saved = Constants.SCHEDULED_DRAW_DATE;
			try
			{
				Constants.SCHEDULED_DRAW_DATE = DateTime.UtcNow.AddMinutes(14);
				Assert.True(fm.SkipTransactions());
				Constants.SCHEDULED_DRAW_DATE = DateTime.UtcNow.AddMinutes(-14);
				Assert.True(fm.SkipTransactions());
				Constants.SCHEDULED_DRAW_DATE = DateTime.UtcNow.AddMinutes(16);
				Assert.False(fm.SkipTransactions());
				Constants.SCHEDULED_DRAW_DATE = DateTime.UtcNow.AddMinutes(-16);
				Assert.False(fm.SkipTransactions());
			}
			finally
			{
				Constants.SCHEDULED_DRAW_DATE = saved;
				EngineLoop.Reset();
			}
		}
	}
}
