using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Issue 7: the home screen jobs (game selection and strip, daily bonus, settings, language, winners), run from the start.
	public class HomeTests
	{
		// A server of its own whose draw time these tests move.
		static readonly GameServer.Server DrawServer = GameServer.Server.Start();

		// Guest login, the first-time tutorial's game and back home, then the daily bonus collected: game selection.
		static string[] ToGameSelection(params string[] then)
		{
			string[] login = { "wait 2", "click loginGuestButton", "click loginButton", "wait 2", "click closeButton",
				"click playGameButton", "wait 2", "click pauseButton", "click homeButton", "wait 2", "click collectButton" };
			string[] all = new string[login.Length + then.Length];
			login.CopyTo(all, 0);
			then.CopyTo(all, login.Length);
			return all;
		}

		[Fact]
		public void StripShowsServerDataAndEachButtonOpensItsPanel()
		{
			string output = new HostRun().Run(ToGameSelection("screen", "click freeButton", "click backButton", "click settingsButton",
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
			HostRun app = new HostRun { ServerUrl = DrawServer.Url };
			string output = HostRun.Last(app.Run(ToGameSelection("click bankButton")));
			Assert.Contains("panel: GAME_SELECTION", output);
			Assert.Contains("popup: open", output);
			Assert.Contains("bank is offline", output);
			DrawServer.SetDrawTime(DateTime.UtcNow.AddHours(5));
		}

		[Fact]
		public void DailyBonusOpensOnceAndReturnsToGameSelection()
		{
			HostRun app = new HostRun();
			string output = app.Run(ToGameSelection());
			Assert.Contains("text multiplierText: x1", output);
			Assert.Contains("panel: GAME_SELECTION", HostRun.Last(output));
			string again = HostRun.Last(app.Run("wait 3"));
			Assert.Contains("panel: GAME_SELECTION", again);
			Assert.DoesNotContain("collectButton", again);
		}

		[Fact]
		public void SettingsVolumesAreKeptAcrossARestart()
		{
			HostRun app = new HostRun();
			app.Run(ToGameSelection("click settingsButton", "click settingsButton", "slide music 0.3", "slide sfx 0.6"));
			string output = HostRun.Last(app.Run("wait 3", "click settingsButton", "click settingsButton"));
			Assert.Contains("panel: SETTINGS", output);
			Assert.Contains("slider music 0.3", output);
			Assert.Contains("slider sfx 0.6", output);
			Assert.Contains("text version: version 1.0.2", output);
		}

		[Fact]
		public void LanguagePanelListsTheLanguagesAndKeepsTheChoice()
		{
			HostRun app = new HostRun();
			string output = HostRun.Last(app.Run(ToGameSelection("click settingsButton", "click languageButton", "click ButtonLanguage(Clone)")));
			Assert.Contains("panel: LANGUAGE", output);
			Assert.Contains("button ButtonLanguage(Clone)", output);
			Assert.Contains("English", output);
			string again = HostRun.Last(app.Run("wait 3", "click settingsButton", "click languageButton"));
			Assert.Contains("text CurrentLanguage: English", again);
		}

		[Fact]
		public void WinnersListsThePastDrawsWinners()
		{
			HostRun app = new HostRun { ServerUrl = DrawServer.Url };
			app.Run(ToGameSelection());
			DrawServer.SetDrawTime(DateTime.UtcNow.AddSeconds(-1));
			string output = HostRun.Last(app.Run("wait 3", "click talnetroButton"));
			DrawServer.SetDrawTime(DateTime.UtcNow.AddHours(5));
			Assert.Contains("panel: WINNERS", output);
			Assert.Contains("button moreButton", output);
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
