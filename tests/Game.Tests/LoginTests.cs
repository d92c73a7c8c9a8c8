/*
 * Drives the login and account screens by starting the host app with scripted commands and reading
 * the screens it prints, through HostRun. A new HostRun is a fresh device, while a second Run on
 * the same HostRun reuses its data folder and so restarts the same device. Every such run talks to
 * the one game server HostRun starts for all tests, so accounts made here stay there for later
 * tests. Two tests work differently: one keeps a single app running while a game server comes up
 * on its port, and one builds the scene inside the test process.
 */
using System;
using System.IO;
using Xunit;

namespace Game.Tests
{
	// Issue 6: the login and account jobs, run from the start against the game-server stand-in.
	public class LoginTests
	{
		/// <summary>
		/// Ten hex digits of a new Guid make each address unique, so sign-ups against the game
		/// server that all tests share never hit its duplicate check by chance.
		/// </summary>
		static string NewEmail()
		{
			return "u" + Guid.NewGuid().ToString("N").Substring(0, 10) + "@example.com";
		}

		/// <summary>
		/// Sign-up from the login choice, with no waits; the password goes into the field named
		/// password1.
		/// </summary>
		static string[] Register(string email, string password)
		{
			return new[] { "click registerEmailButton", "type firstName Ann", "type lastName Lee", "type email " + email,
				"type password1 " + password, "click signupButton" };
		}

		/// <summary>
		/// The same clicks and typing as HostRun.EmailLogin, without its waits.
		/// </summary>
		static string[] EmailLogin(string email, string password)
		{
			return new[] { "click loginEmailButton", "type email " + email, "type password " + password, "click loginButton" };
		}


		[Fact]
		public void GuestLoginOpensTheFirstTimeTutorial()
		{
			HostRun app = new HostRun();
			string screen = HostRun.Last(app.Run("click loginGuestButton", "click loginButton"));
			Assert.Contains("panel: FIRST_TUTORIAL", screen);
			Assert.Contains("popup: open", screen);
			Assert.Equal("1", app.Pref("BigTimeGuestUser"));
		}

		[Fact]
		public void EmailRegistrationLogsInAndTheSameEmailAgainIsADuplicate()
		{
			string email = NewEmail();
			// The first sign-up of a new address reaches the agreement panel; a second, fresh
			// device then signs up with the same address and the server refuses it.
			Assert.Contains("panel: AGREEMENT", HostRun.Last(new HostRun().Run(Register(email, "secret"))));
			string again = HostRun.Last(new HostRun().Run(Register(email, "secret")));
			Assert.Contains("An account with this e-mail address already exists", again);
		}

		[Fact]
		public void EmailRegistrationValidatesEveryFieldAndSendsNothing()
		{
			string email = NewEmail();
			string output = new HostRun().Run("click registerEmailButton", "click signupButton", "click positiveButton",
				"type firstName Ann", "type lastName Lee", "type email " + email.Replace("@", "."), "type password1 secret", "click signupButton", "click positiveButton",
				"type email " + email, "type password1 ab", "click signupButton");
			// Each screen starts with a "== " header, and with these indexes screens[1] is the
			// screen after the second command (the empty sign-up), screens[7] after the sign-up
			// with the dotted address and screens[11] after the sign-up with a two-letter
			// password.
			string[] screens = output.Split("\n== ");
			Assert.Contains("Please enter a valid e-mail address.", screens[1]);
			Assert.Contains("Please enter a valid e-mail address.", screens[7]);
			Assert.Contains("Your password must have at least 3 characters.", screens[11]);
			Assert.Contains("panel: REGISTER_EMAIL", screens[11]);
			// nothing was sent: the e-mail is still free
			Assert.Contains("panel: AGREEMENT", HostRun.Last(new HostRun().Run(Register(email, "secret"))));
		}

		[Fact]
		public void EmailLoginWithTheRightPasswordAndAWrongOne()
		{
			string email = NewEmail();
			// The account is registered from one device, and the wrong and right passwords are
			// then tried from fresh devices, so nothing saved by one run helps the next.
			new HostRun().Run(Register(email, "secret"));
			// positiveButton closes the error popup, so the last screen is the e-mail login panel
			// again.
			string wrong = new HostRun().Run(HostRun.Then(EmailLogin(email, "nope"), "click positiveButton"));
			Assert.Contains("The e-mail address or password is wrong.", wrong);
			Assert.Contains("panel: LOGIN_EMAIL", HostRun.Last(wrong));
			HostRun app = new HostRun();
			Assert.Contains("panel: AGREEMENT", HostRun.Last(app.Run(EmailLogin(email, "secret"))));
			Assert.Equal(email, app.Pref("BigTimeEmail"));
		}

		// The device keeps an e-mail player's password (for a later log-in) only as the MD5 the server checks: in the
		// preferences and in the shared file (written when the app pauses), never the password itself.
		[Fact]
		public void AnEmailLoginKeepsOnlyThePasswordsMd5()
		{
			HostRun app = new HostRun();
			// Logs in to an account the game server already holds, so no sign-up comes first.
			Assert.Contains("panel: GAME_SELECTION", HostRun.Last(app.Run(HostRun.Then(EmailLogin("pat@example.com", "pat"), "pause"))));
			Assert.Equal(TALNETRO.MD5Core.GetHashString("pat").ToLower(), app.Pref("BigTimePassword"));
			// The shared file is one comma-separated line; the test encrypts the address and the
			// password with the same arguments and looks for each among its fields, which can only
			// match if that encryption gives the same text for the same input.
			string[] shared = File.ReadAllText(Path.Combine(app.Data, "sharedkey.txt")).Trim().Split(',');
			Assert.Contains(TALNETRO.Encryption.Encrypt(null, null, "pat@example.com"), shared);
			Assert.DoesNotContain(TALNETRO.Encryption.Encrypt(null, null, "pat"), shared);
		}

		[Fact]
		public void ForgottenPasswordForAKnownAndAnUnknownEmail()
		{
			string email = NewEmail();
			new HostRun().Run(Register(email, "secret"));
			// screens[3] follows the first submit, screens[4] the closed popup back on the e-mail
			// login panel, and screens[7] the submit of an address that was never registered.
			string output = new HostRun().Run("click loginEmailButton", "click forgotButton", "type email " + email, "click submitButton",
				"click positiveButton", "click forgotButton", "type email " + NewEmail(), "click submitButton");
			string[] screens = output.Split("\n== ");
			Assert.Contains("We have sent you an e-mail to reset your password.", screens[3]);
			Assert.Contains("panel: LOGIN_EMAIL", screens[4]);
			Assert.Contains("We cannot find an account with this e-mail address.", screens[7]);
		}

		[Fact]
		public void FacebookLoginThroughTheStandIn()
		{
			HostRun app = new HostRun();
			Assert.Contains("panel: AGREEMENT", HostRun.Last(app.Run("click loginFacebookButton")));
			Assert.Equal("1", app.Pref("BigTimeFacebookUser"));
		}

		[Fact]
		public void AgreementRefusesAnUnderAgeBirthdayAndAcceptsAnAdult()
		{
			string email = NewEmail();
			HostRun app = new HostRun();
			// The birthday is typed on the agreement panel that the sign-up lands on; closing the
			// refusal popup returns to the login choice.
			string output = app.Run(HostRun.Then(Register(email, "secret"), "type birthday 2020-01-01", "click acceptButton", "click positiveButton"));
			Assert.Contains("you must be at least", output);
			Assert.Contains("panel: LOGIN_CHOICE", HostRun.Last(output));
			// the refusal is not remembered as an agreement: the next log-in asks again
			string again = app.Run(HostRun.Then(EmailLogin(email, "secret"), "type birthday 1990-01-01", "click acceptButton"));
			Assert.Contains("panel: AGREEMENT", again.Split("\n== ")[3]);
			Assert.Contains("panel: FIRST_TUTORIAL", HostRun.Last(again));
		}

		[Fact]
		public void FirstTimeTutorialShowsItsPopupThenTheGameIcon()
		{
			HostRun app = new HostRun();
			// then a first play (the tutorial round's eleven taps, its Gameover highlights), home and the game selection's tour
			string[] screens = app.Run("click loginGuestButton", "click loginButton", "click closeButton", "click playGameButton", "wait 3",
				"tap", "tap", "tap", "tap", "tap", "tap", "tap", "tap", "tap", "tap", "tap", "wait 8", "click firstTutorialButton",
				"click firstTutorialButton", "wait 2", "click homeButton", "click firstTutorialButton", "click firstTutorialButton").Split("\n== ");
			// screens[2] follows the third command, closeButton, which shuts the tutorial's popup
			// and leaves its play button showing.
			string screen = screens[2];
			Assert.Contains("panel: FIRST_TUTORIAL", screen);
			Assert.DoesNotContain("popup: open", screen);
			Assert.Contains("button playGameButton", screen);
			Assert.Equal("1", app.Pref("BigTimeShowedTutorials"));
			Assert.Contains("panel: GAME_SELECTION", screens[screens.Length - 1]);
			// the next start logs in past the tutorial panel, to game selection (its daily bonus on top)
			string again = app.Run("screen");
			Assert.DoesNotContain("FIRST_TUTORIAL", again);
			Assert.Contains("panel: DAILY_BONUS", again);
		}

		[Fact]
		public void AGuestStaysLoggedInAcrossARestart()
		{
			HostRun app = new HostRun();
			// The second Run restarts the app on the same data folder: the saved guest login skips
			// the login choice, and the tutorial panel shows again.
			app.Run("click loginGuestButton", "click loginButton");
			string screen = HostRun.Last(app.Run("screen"));
			Assert.DoesNotContain("LOGIN_CHOICE", screen);
			Assert.Contains("panel: FIRST_TUTORIAL", screen);
		}

		[Fact]
		public void AGuestUpgradesToAnEmailAccount()
		{
			string email = NewEmail();
			HostRun app = new HostRun();
			// The guest plays the tutorial round first and then registers from settings; the same
			// data folder then holds the new address and a guest flag of "0".
			string output = app.Run("click loginGuestButton", "click loginButton", "click closeButton", "click playGameButton", "wait 3",
				"tap", "tap", "tap", "tap", "tap", "tap", "tap", "tap", "tap", "tap", "tap", "wait 8", "click homeButton", "click settingsButton", "click registerButton", "click registerEmailButton",
				"type firstName Ann", "type lastName Lee", "type email " + email, "type password1 secret", "click signupButton");
			Assert.Equal(email, app.Pref("BigTimeEmail"));
			Assert.Equal("0", app.Pref("BigTimeGuestUser"));
			Assert.DoesNotContain("LOGIN_CHOICE", HostRun.Last(output));
		}

		[Fact]
		public void LoginWithoutTheServerShowsNoInternetAndALaterLoginWorks()
		{
			// A closed port makes the first login fail as if offline; Start and Do keep one app
			// running, so a game server can appear between two commands without a restart.
			HostRun app = new HostRun { ServerUrl = NetworkTests.ClosedPortUrl() };
			using (System.Diagnostics.Process p = app.Start())
			{
				HostRun.Do(p, "click loginGuestButton");
				Assert.Contains("You are not connected to the internet.", HostRun.Do(p, "click loginButton"));
				string choice = HostRun.Do(p, "click positiveButton");
				Assert.Contains("panel: LOGIN_CHOICE", choice);
				Assert.DoesNotContain("popup: open", choice);
				// Started on the very port the app was given, so its next request reaches this
				// server with no change of settings.
				GameServer.Server server = GameServer.Server.Start(new Uri(app.ServerUrl).Port);
				try
				{
					Assert.Contains("panel: LOGIN_GUEST", HostRun.Do(p, "click loginGuestButton"));
					Assert.Contains("panel: FIRST_TUTORIAL", HostRun.Do(p, "click loginButton"));
				}
				finally
				{
					// Done in finally so the port is freed even when an assertion fails; quit then
					// lets the app end before the using block disposes the process.
					server.Stop();
					p.StandardInput.WriteLine("quit");
					p.WaitForExit(60000);
				}
			}
		}

		// The login choice closed and opened again before its close has played (PanelManager.OpenPanel): it opens again.
		[Fact]
		public void APanelReopenedWhileClosingOpensAgain()
		{
			// Builds the scene inside the test process, sharing static state such as
			// PanelManager.Instance; the assembly-wide switch-off of parallel tests keeps this to
			// one test at a time.
			InProcess.Begin();
			try
			{
				Host.HostScene.Build();
				Host.Program.Settle(1f);
				UnityEngine.Animator choice = PanelManager.Instance.currentPanel.animator;
				PanelManager.Instance.CloseCurrentPanel();
				// Exactly one frame, so the close has started but has not finished when the same
				// panel is opened again.
				UnityEngine.EngineLoop.Frame();
				PanelManager.Instance.OpenPanel(choice);
				Host.Program.Settle(1f);
				// An alpha of 1 means the panel ended fully shown and was not left faded by the
				// earlier close.
				Assert.Equal(1f, PanelManager.Instance.currentPanel.canvasGroup.alpha);
			}
			finally
			{
				// Reset in finally so that a failed assertion leaves no engine state behind for
				// the next in-process test.
				UnityEngine.EngineLoop.Reset();
			}
		}
	}
}
