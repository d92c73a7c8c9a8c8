using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Issue 9: the mini-game (Let's Leap) played from the start: the first play's tutorial, landings, game over.
	public class GameTests
	{
		// Guest login, then the first-time tutorial panel's play button: the game starts with its tutorial bar.
		static string[] ToFirstPlay(params string[] then)
		{
			// ToFirstPlay puts the guest login ahead of the given commands, so they run from the
			// first round's start.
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

		// The tutorial round's Gameover: the first-time tutorial's two highlights (tickets, pot) are clicked, then the score's
		// tickets are credited (ADD_CREDIT) and the strip shows them.
		static string[] ToCreditedGameover(params string[] then)
		{
			// Eleven tutorial taps end that round with a score of 3; wait 8 lets it reach
			// Gameover, and wait 2 lets the ADD_CREDIT reply reach the strip.
			return HostRun.Then(ToFirstPlay(HostRun.Then(TutorialTaps, "wait 8", "click firstTutorialButton", "click firstTutorialButton", "wait 2")), then);
		}

		[Fact]
		public void GameoverCreditsTheRoundsTicketsAndTheStripShowsThem()
		{
			string output = new HostRun().Run(ToCreditedGameover("click homeButton"));
			// Each command's output starts with "== ". Counting from the end, -1 is the home
			// click, -2 the wait 2 after crediting, and -5 the wait 8 before it.
			string[] screens = output.Split("\n== ");
			string gameover = screens[screens.Length - 2];
			Assert.Contains("text InfoText: Keep stacking to climb higher.", output);
			Assert.Contains("panel: GAMEOVER", gameover);
			Assert.Contains("text scoreText: 3", gameover);
			Assert.Contains("text totalTicket: 3", gameover);
			Assert.Contains("text ticketText: 3", gameover);
			Assert.Contains("text ticketText: 0", screens[screens.Length - 5]);
			Assert.Contains("panel: GAME_SELECTION", screens[screens.Length - 1]);
			Assert.Contains("text ticketText: 3", screens[screens.Length - 1]);
			// a new guest's first session: the strip shows the pot and the countdown; the round's HUD has gone with the round
			Assert.Contains("text potText: $1,000", screens[screens.Length - 1]);
			Assert.Contains("text countdownText: ", screens[screens.Length - 1]);
			Assert.DoesNotContain("pauseButton", screens[screens.Length - 1]);
		}

		[Fact]
		public void RestartPauseResumeAndHomeOnASecondRound()
		{
			string[] screens = new HostRun().Run(ToCreditedGameover("click restartButton", "wait 0.3", "tap", "click pauseButton", "wait 3",
				"click resumeButton", "wait 8", "click homeButton", "click firstTutorialButton", "click firstTutorialButton", "click playGameButton",
				"wait 3", "click pauseButton", "click homeButton")).Split("\n== ");
			// Counted back over the 14 added commands: n-14 is the restart, n-11 the first pause
			// (home off), and n-2 the later pause (home on).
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
			// ScoreManager is a shared singleton; clearing it first keeps other tests' queued
			// credits out.
			scores.ResetQueueCredit();
			for (int i = 0; i < 3; i++)
				scores.QueueCredit("GameLetsLeap", "eid_1969_v1_2");
			scores.QueueCredit("GameLetsLeap", "eid_1969_v1_1");
			Assert.Equal(3L, scores.GetQueuedScore("GameLetsLeap", "eid_1969_v1_2"));
			// Three queues of v1_2 give 3 and one of v1_1 gives 5: each queue adds that event's
			// own value.
			Assert.Equal(5L, scores.GetQueuedScore("GameLetsLeap", "eid_1969_v1_1"));
			// An event never queued reads 0, whatever its list value.
			Assert.Equal(0L, scores.GetQueuedScore("GameLetsLeap", "GameLetsLeap-Ticket"));
			Assert.Equal(10L, ExclusiveTicketEvent.Events["GameLetsLeap-Ticket"]);
			scores.ResetQueueCredit();
			Assert.Equal(0L, scores.GetQueuedScore("GameLetsLeap", "eid_1969_v1_2"));
		}

		// A round after the tutorial: the restart's first block comes 1.5 s after the click; "tap" then "wait 0" lands one
		// block every 2 s. The engine's random numbers are seeded, so a round that ends at once, then a restart, makes the
		// first thing to slide in a ticket pickup (10 % a block); the first tap catches it. Its own server: what the shared
		// one holds from other tests changes how many random numbers the app draws before the round.
		[Fact]
		public void ATicketPickupAddsToTheInGameTickets()
		{
			GameServer.Server server = GameServer.Server.Start();
			string[] screens = new HostRun { ServerUrl = server.Url }.Run(ToCreditedGameover("click restartButton", "wait 10", "click restartButton",
				"wait 0.4", "tap", "wait 0", "tap", "wait 8")).Split("\n== ");
			// The server is stopped before the asserts, so a failing assert still leaves no server
			// running.
			server.Stop();
			int n = screens.Length;
			Assert.Contains("text ticketText: 0\n", screens[n - 5]);
			// n-3 is the wait after the first tap: the pickup's 10 tickets show, and no block has
			// landed.
			Assert.Contains("text ticketText: 10\n", screens[n - 3]);
			Assert.Contains("text ScoreText: 0", screens[n - 3]);
			Assert.Contains("panel: GAMEOVER", screens[n - 1]);
			// 11 is the pickup's 10 plus 1 for the second tap's landing. Score turns 1:1 into
			// tickets, as in the tutorial round, where a score of 3 gave 3 tickets.
			Assert.Contains("text totalTicket: 11", screens[n - 1]);
		}

		// The in-game HUD (enabled during a round): added tickets show in its counter, which pops open, and the ticket particle plays.
		[Fact]
		public void InGameTicketsPopTheCounterAndPlayTheParticle()
		{
			InProcess.Begin();
			try
			{
				new GameObject("ParticleCamera").AddComponent<Camera>();
				Host.HostScene.BuildForeground().SetActive(true);
				InGameUI ui = ForegroundManager.Instance.ingameUI;
				ui.gameObject.SetActive(true);
				ui.AddVisualTicketDisplay(10, true);
				Assert.Equal("10", ui.ticketText.text);
				Assert.True(ui.ticketAnimator.GetCurrentAnimatorStateInfo(0).IsName("Open"));
				Assert.True(ForegroundManager.Instance.ticketParticleTop.gameObject.activeSelf);
			}
			finally
			{
				EngineLoop.Reset();
			}
		}

		// The level bar set up at the start of a level (no XP yet), then XP gained on the same level: no level-up is raised.
		[Fact]
		public void TheLevelBarRaisesNoLevelUpWithinALevel()
		{
			InProcess.Begin();
			LevelInfo level = PlayerProfile.Level;
			string points = PlayerProfile.LifeTimePoints;
			List<bool> raised = new List<bool>();
			LevelSlider.OnLevelUp listener = up => raised.Add(up);
			try
			{
				Func<long, string> enc = v => TALNETRO.Encryption.Encrypt("k", "s", v);
				PlayerProfile.Level = new LevelInfo { Number = enc(1), StartXp = enc(0), EndXp = enc(1000) };
				PlayerProfile.LifeTimePoints = enc(0);
				LevelSlider slider = new GameObject("LevelSlider").AddComponent<LevelSlider>();
				slider.Init();
				// Subscribed after Init, so only the update's raise is recorded.
				LevelSlider.onLevelUp += listener;
				// 300 XP stays inside level 1's span of 0 to 1000, so the one raise carries false.
				PlayerProfile.LifeTimePoints = enc(300);
				slider.UpdateLevelBar();
				Assert.True(InProcess.RunUntil(() => raised.Count > 0));
				Assert.Equal(new[] { false }, raised);
			}
			finally
			{
				// onLevelUp is static; if left subscribed, this listener would hear later tests.
				LevelSlider.onLevelUp -= listener;
				PlayerProfile.Level = level;
				PlayerProfile.LifeTimePoints = points;
				EngineLoop.Reset();
			}
		}

		static string[] EmailLogin(string email, string password, params string[] then)
		{
			return HostRun.EmailLogin(email, password, HostRun.Then(new[] { "click playGameButton", "wait 3" }, then));
		}

		// An e-mail player (sam, 9,999 tickets) on the test's own server: the tutorial round's 3 tickets are credited; the
		// second round lands 20 blocks (the restack pickup at the 9th delays the next block: one pair becomes "wait 0.3"),
		// past the first challenge (15): the game over panel shows the next one (40); a tap closes it, then the score's
		// and the challenge's tickets (2,500) are credited (shown a second after their reply).
		[Fact]
		public void AChallengeRoundEarnsTheBonus()
		{
			GameServer.Server server = GameServer.Server.Start();
			List<string> round = new List<string> { "click restartButton", "wait 0.4" };
			// There are 21 slots, and slot 9 is a plain wait: that gives 20 taps, one landing
			// each.
			for (int i = 0; i < 21; i++)
				round.AddRange(i == 9 ? new[] { "wait 0.3" } : new[] { "tap", "wait 0" });
			round.AddRange(new[] { "wait 8", "tap", "wait 1" });
			string[] screens = new HostRun { ServerUrl = server.Url }.Run(EmailLogin("sam@example.com", "sam",
				HostRun.Then(HostRun.Then(TutorialTaps, "wait 8"), round.ToArray()))).Split("\n== ");
			server.Stop();
			int n = screens.Length;
			// n-3 is the wait 8 that reaches Gameover, n-2 the tap that closes the challenge, and
			// n-1 the last wait.
			string challenge = screens[n - 3];
			Assert.Contains("text scoreText: 20", challenge);
			Assert.Contains("text challengeText1: Next Bonus", challenge);
			Assert.Contains("text challengeText3: 40", challenge);
			Assert.Contains("text ticketText: 10,002", challenge);
			string closed = screens[n - 1];
			// 12,522 = 10,002 + 20 for the score + 2,500 for the challenge; 10,002 is 9,999 plus
			// the tutorial's 3.
			Assert.Contains("text ticketText: 12,522", closed);
		}

		// The score goes to the leaderboard (ADD_USER_SCORE_PA_LB), whose answer is the game's board: alone on its own server,
		// riley gets the pro tip; then sam's Gameover shows both rows, ranked, each with its best.
		[Fact]
		public void GameoverShowsTheLeaderboardRows()
		{
			GameServer.Server server = GameServer.Server.Start();
			string[] round = HostRun.Then(TutorialTaps, "wait 8");
			// Both runs use one server, so sam's board holds riley's earlier score.
			string alone = HostRun.Last(new HostRun { ServerUrl = server.Url }.Run(EmailLogin("riley@example.com", "riley", round)));
			string both = HostRun.Last(new HostRun { ServerUrl = server.Url }.Run(EmailLogin("sam@example.com", "sam", round)));
			server.Stop();
			Assert.Contains("text tipText: Pro tip", alone);
			// At equal scores of 3, riley is asserted above sam.
			Assert.Contains("text rankText: 1\ntext scoreText: 3\ntext userName: Riley Rich\ntext rankText: 2\ntext scoreText: 3\ntext userName: Sam Close\n", both);
			Assert.DoesNotContain("tipText", both);
		}

		// The round's sounds (AudioManager, clips of 1 s): a replay reports to its own callback, and stopping the music
		// leaves it going; pitch and a plain play after a loop hold; a sound added through PlayAndAddSound counts as
		// playing (and, once done, leaves no dead source before a later play); clearing one type of the queue plays the next
		// sound; a music volume set before the play stays after an update.
		[Fact]
		public void SoundsKeepTheirCallbacksPitchLoopAndQueue()
		{
			InProcess.Begin();
			try
			{
				// 44100 samples at 44100 Hz: each clip lasts 1 s.
				foreach (string clip in new[] { "a", "b", "c", "d", "m" })
					AudioManager.Instance.loadedSounds.Add(AudioClip.Create(clip, 44100, 1, 44100, false));
				List<string> done = new List<string>();
				AudioManager.Play("SFX/a", SoundType.SFX, 1f, () => done.Add("a1"));
				AudioManager.PlayLoop("c", SoundType.SFX);
				EngineLoop.RunFor(1.1f);
				AudioManager.Play("SFX/a", SoundType.SFX, 1f, () => done.Add("a2"));
				AudioManager.Play("SFX/b", SoundType.SFX, pitch: 2f);
				AudioManager.Play("c", SoundType.SFX);
				AudioManager.PlayAndAddSound("d", SoundType.SFX);
				Assert.True(AudioManager.IsPlaying("d", SoundType.SFX));
				AudioManager.MusicVolume = 0.5f;
				AudioManager.PlayLoop("m", SoundType.MUSIC, 0.5f);
				AudioManager.UpdateVolumes();
				// 0.25 is the music volume 0.5 times the play's 0.5.
				Assert.Equal(0.25f, Array.Find(AudioManager.Instance.gameObject.GetComponents<AudioSource>(), s => s.clip != null && s.clip.name == "m").volume);
				AudioManager.StopSoundOfType(SoundType.MUSIC);
				// After 0.6 s, the pitch-2 b, 0.5 s long, has ended; 0.5 s more passes a2's 1 s
				// end.
				EngineLoop.RunFor(0.6f);
				Assert.False(AudioManager.IsPlaying("b", SoundType.SFX));
				EngineLoop.RunFor(0.5f);
				Assert.Equal(new[] { "a1", "a2" }, done);
				Assert.False(AudioManager.IsPlaying("c", SoundType.SFX));
				Assert.Equal(1f, AudioManager.Play("m", SoundType.SFX));

				AudioManager.Enqueue("a", SoundType.SFX);
				AudioManager.Enqueue("b", SoundType.VO, 1f, () => done.Add("b"));
				AudioManager.PlayQueuedSounds();
				// Clearing SFX must leave the VO sound b playing.
				AudioManager.StopAndClearQueueByType(SoundType.SFX);
				Assert.True(AudioManager.IsPlaying("b", SoundType.VO));
				EngineLoop.RunFor(1.1f);
				Assert.Equal("b", done[done.Count - 1]);
			}
			finally
			{
				// MusicVolume outlives the test, so it is put back to full for later ones.
				AudioManager.MusicVolume = 1f;
				EngineLoop.Reset();
			}
		}

		// PlatformPanelManager's challenge number: Let's Leap's first at 15, then every 25 more; none after five;
		// the times done count up to 5 per game.
		[Fact]
		public void ChallengeNumberPerGame()
		{
			EngineLoop.Reset();
			GameObject go = new GameObject("PlatformPanelManager");
			go.SetActive(false);
			PlatformPanelManager ppm = go.AddComponent<PlatformPanelManager>();
			Dictionary<string, int> challenges = new Dictionary<string, int> { { "GameLetsLeap-Challenge", 0 }, { "GustyGrove-Challenge", 1 } };
			BindingFlags priv = BindingFlags.NonPublic | BindingFlags.Instance;
			typeof(PlatformPanelManager).GetField("_challenges", priv).SetValue(ppm, challenges);
			FieldInfo current = typeof(PlatformPanelManager).GetField("_currentGameInfo", priv);
			current.SetValue(ppm, new GameInfo { Id = GameId.MiniGame });
			// Worked: 0 done gives 15; 2 done gives 15 + 2 × 25 = 65; 7, past five, gives
			// int.MaxValue and counts as 5.
			Assert.Equal(15, ppm.GetChallengeNum());
			challenges["GameLetsLeap-Challenge"] = 2;
			Assert.Equal(65, ppm.GetChallengeNum());
			Assert.Equal(2, ppm.GetChallengeTimes(GameId.MiniGame));
			challenges["GameLetsLeap-Challenge"] = 7;
			Assert.Equal(int.MaxValue, ppm.GetChallengeNum());
			Assert.Equal(5, ppm.GetChallengeTimes(GameId.MiniGame));
			Assert.Equal(1, ppm.GetChallengeTimes(GameId.GustyGrove));
			current.SetValue(ppm, new GameInfo { Id = GameId.GustyGrove });
			Assert.Equal(50, ppm.GetChallengeNum());
			EngineLoop.Reset();
		}

		// The game's foreground fade ends on its target, and its panel counts as hidden, though child images sit there already.
		[Fact]
		public void ForegroundFadeEndsWhenChildImagesAreAlreadyAtTheTarget()
		{
			InProcess.Begin();
			try
			{
				GameObject fade = new GameObject("GameForegroundFade");
				fade.AddComponent<UnityEngine.UI.Image>();
				foreach (float alpha in new[] { 1f, 0f, 0f })
				{
					GameObject child = new GameObject("Shade");
					child.transform.SetParent(fade.transform);
					child.AddComponent<UnityEngine.UI.Image>().SetAlpha(alpha);
				}
				GameFadeAnimation animation = fade.AddComponent<GameFadeAnimation>();
				animation.FadeOut();
				EngineLoop.RunFor(2f);
				Assert.True(animation.IsHidden());
			}
			finally
			{
				EngineLoop.Reset();
			}
		}

		// Blocks lose 0.1 of their 3.5 width per difficulty, down to 1 (the collider is 0.01 smaller); tall (1.44) and thin (0.48)
		// blocks, and ticket pickups in place of blocks, come only once the tutorial is complete.
		[Fact]
		public void BlocksNarrowWithDifficultyAndOddShapesComeOnlyAfterTheTutorial()
		{
			InProcess.Begin();
			try
			{
				typeof(PlatformPanelManager).GetField("_currentGameInfo", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(PlatformPanelManager.Instance, new GameInfo { Id = GameId.MiniGame, IdAsString = "GameLetsLeap" });
				UnityEngine.Object.Instantiate(Host.MiniGamePrefab.Build());
				BlockSpawner spawner = Singleton<BlockSpawner>.Instance;
				BlockController block = spawner.BlockPool.Spawn(spawner.transform);
				Func<int, Vector2> set = d => { block.Set(d, spawner.startPlatform.gameObject); return block.Collider2D.size; };
				Func<string> shapes = () =>   // the sizes 300 difficulty-0 blocks take, in hundredths: "width:height"
				{
					SortedSet<string> seen = new SortedSet<string>();
					for (int i = 0; i < 300; i++)
						seen.Add(Math.Round(set(0).x * 100) + ":" + Math.Round(block.Collider2D.size.y * 100));
					return string.Join(" ", seen);
				};
				// Width is 3.5 − 0.1 × difficulty, at least 1, less 0.01 for the collider: 0 →
				// 3.49, 10 → 2.49, 25 and 40 → 0.99.
				Assert.Equal(new[] { 3.49f, 2.49f, 0.99f, 0.99f }, new[] { set(0).x, set(10).x, set(25).x, set(40).x }, (a, b) => Math.Abs(a - b) < 0.001f);
				Assert.Equal("349:95", shapes());
				// With seeded random numbers and 10 % of blocks as pickups, 100 spawns with none
				// asserted show pickups are barred before the tutorial is done.
				for (int i = 0; i < 100; i++)
					spawner.Spawn();
				Assert.Empty(spawner.TicketPool.Active);
				PlayerPrefs.SetInt("BigTimeInGameTutorialGameLetsLeap", 1);   // as the tutorial's last step leaves it
				Singleton<LLManager>.Instance.talnetroManager.CompletedTutorial();
				// As collider sizes, each 0.01 under its shape: tall 2.00 × 1.44, regular 3.50 ×
				// 0.96, thin 5.50 × 0.48.
				Assert.Equal("199:143 349:95 549:47", shapes());
				for (int i = 0; i < 100; i++)
					spawner.Spawn();
				Assert.NotEmpty(spawner.TicketPool.Active);
			}
			finally
			{
				// Deleted so later tests start with the tutorial not done.
				PlayerPrefs.DeleteKey("BigTimeInGameTutorialGameLetsLeap");
				EngineLoop.Reset();
			}
		}
	}
}
