using System;
using Xunit;

namespace Game.Tests
{
	// Issue 9: the mini-game (Let's Leap) played from the start: the first play's tutorial, landings, game over.
	public class GameTests
	{
		// Guest login, then the first-time tutorial panel's play button: the game starts with its tutorial bar.
		static string[] ToFirstPlay(params string[] then)
		{
			string[] login = { "wait 2", "click loginGuestButton", "click loginButton", "wait 2", "click closeButton", "click playGameButton", "wait 3" };
			string[] all = new string[login.Length + then.Length];
			login.CopyTo(all, 0);
			then.CopyTo(all, login.Length);
			return all;
		}

		// The tutorial's four steps: each waits for a tap once its block pauses; a tap a second later jumps.
		static readonly string[] TutorialTaps = { "tap", "tap", "tap", "tap", "tap", "tap", "tap", "tap", "tap", "tap", "tap" };

		[Fact]
		public void FirstPlayShowsTheTutorialAndLandingsRaiseTheScore()
		{
			string output = new HostRun().Run(ToFirstPlay("screen", "tap", "tap", "tap", "tap"));
			Assert.Contains("text GameText: Lets Leap", output);
			Assert.Contains("text InfoText: Tap to jump onto the moving block.", output);
			Assert.Contains("text ScoreText: 1", output);
			Assert.Contains("text InfoText: Land on the block to stack it.", HostRun.Last(output));
		}

		[Fact]
		public void TutorialIsRememberedAndAFallEndsTheRoundOnGameover()
		{
			HostRun app = new HostRun();
			string[] play = ToFirstPlay(TutorialTaps);
			string output = app.Run(Concat(play, "wait 8"));
			string gameover = HostRun.Last(output);
			Assert.Contains("panel: GAMEOVER", gameover);
			Assert.Contains("text scoreText: 3", gameover);
			Assert.Contains("text totalTicket: 3", gameover);
			Assert.Contains("button homeButton", gameover);
			Assert.Contains("text InfoText: Keep stacking to climb higher.", output);
		}

		// The tutorial round's Gameover: the first-time tutorial's two highlights (tickets, pot) are clicked, then the score's
		// tickets are credited (ADD_CREDIT) and the strip shows them.
		static string[] ToCreditedGameover(params string[] then)
		{
			return Concat(ToFirstPlay(Concat(TutorialTaps, "wait 8", "click firstTutorialButton", "click firstTutorialButton", "wait 2")), then);
		}

		[Fact]
		public void GameoverCreditsTheRoundsTicketsAndTheStripShowsThem()
		{
			string[] screens = new HostRun().Run(ToCreditedGameover("click homeButton")).Split("\n== ");
			string gameover = screens[screens.Length - 2];
			Assert.Contains("panel: GAMEOVER", gameover);
			Assert.Contains("text totalTicket: 3", gameover);
			Assert.Contains("text ticketText: 3", gameover);
			Assert.Contains("text ticketText: 0", screens[screens.Length - 5]);
			Assert.Contains("panel: GAME_SELECTION", screens[screens.Length - 1]);
			Assert.Contains("text ticketText: 3", screens[screens.Length - 1]);
		}

		[Fact]
		public void RestartPauseResumeAndHomeOnASecondRound()
		{
			string[] screens = new HostRun().Run(ToCreditedGameover("click restartButton", "wait 0.3", "tap", "click pauseButton", "wait 3",
				"click resumeButton", "wait 8", "click homeButton", "click firstTutorialButton", "click firstTutorialButton", "click playGameButton",
				"wait 3", "click pauseButton", "click homeButton")).Split("\n== ");
			int n = screens.Length;
			Assert.Contains("text ScoreText: 0", screens[n - 14]);
			Assert.Contains("text ScoreText: 1", screens[n - 12]);
			Assert.Contains("panel: PAUSE", screens[n - 11]);
			Assert.Contains("button homeButton (off)", screens[n - 11]);
			Assert.Contains("panel: PAUSE", screens[n - 10]);
			Assert.Contains("panel: NONE", screens[n - 9]);
			Assert.Contains("text ScoreText: 1", screens[n - 9]);
			Assert.Contains("panel: GAMEOVER", screens[n - 8]);
			Assert.Contains("text scoreText: 1", screens[n - 8]);
			Assert.Contains("panel: PAUSE", screens[n - 2]);
			Assert.Contains("button homeButton\n", screens[n - 2]);
			Assert.DoesNotContain("panel: PAUSE", screens[n - 1]);
			Assert.DoesNotContain("panel: NONE", screens[n - 1]);
			Assert.DoesNotContain("ScoreText", screens[n - 1]);
		}

		[Fact]
		public void ScoreEventsTurnIntoTicketsByTheEventList()
		{
			ScoreManager scores = ScoreManager.Instance;
			scores.ResetQueueCredit();
			for (int i = 0; i < 3; i++)
				scores.QueueCredit("GameLetsLeap", "eid_1969_v1_2");
			scores.QueueCredit("GameLetsLeap", "eid_1969_v1_1");
			Assert.Equal(3L, scores.GetQueuedScore("GameLetsLeap", "eid_1969_v1_2"));
			Assert.Equal(5L, scores.GetQueuedScore("GameLetsLeap", "eid_1969_v1_1"));
			Assert.Equal(0L, scores.GetQueuedScore("GameLetsLeap", "GameLetsLeap-Ticket"));
			Assert.Equal(10L, ExclusiveTicketEvent.Events["GameLetsLeap-Ticket"]);
			scores.ResetQueueCredit();
			Assert.Equal(0L, scores.GetQueuedScore("GameLetsLeap", "eid_1969_v1_2"));
		}

		static string[] Concat(string[] a, params string[] b)
		{
			string[] all = new string[a.Length + b.Length];
			a.CopyTo(all, 0);
			b.CopyTo(all, a.Length);
			return all;
		}
	}
}
