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
