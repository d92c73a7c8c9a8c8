/*
 * Drives the app as a device through HostRun command lists and checks the text of what it prints:
 * a new device boots to the login choice and saves its PlayerPrefs file, and a command with a
 * mistyped number answers an error line while the later commands still run.
 */
using Xunit;

namespace Game.Tests
{
	public class BootTests
	{
		[Fact]
		public void NewDeviceBootsToLoginChoiceWithTheAppRegistered()
		{
			HostRun app = new HostRun();
			string screen = app.Run("screen");
			Assert.Contains("panel: LOGIN_CHOICE", screen);
			Assert.Contains("button loginGuestButton", screen);
			Assert.Contains("BigTimeAppID", System.IO.File.ReadAllText(System.IO.Path.Combine(app.Data, "PlayerPrefs.json")));
		}

		// A mistyped number to wait, slide or tap answers an error text, and the session goes on.
		[Fact]
		public void AMistypedNumberAnswersAnErrorAndTheNextCommandRuns()
		{
			GameServer.Server server = GameServer.Server.Start();
			HostRun app = new HostRun { ServerUrl = server.Url }.SeenTutorials();
			string output = app.Run(HostRun.GuestToGameSelection("wait x", "click settingsButton", "click settingsButton", "slide music loud", "slide music 0.3"));
			// Set between the two runs, so the second run's "click Winner1" finds a past draw's
			// winner.
			server.SetDrawTime(System.DateTime.UtcNow.AddSeconds(-1));
			string winner = app.Run("wait 3", "click talnetroButton", "click Winner1", "tap imageButton twice", "screen");
			server.Stop();
			// Each command's output follows a "== " line naming it; the error text comes right
			// after, and the later "slide music 0.3" still takes effect.
			Assert.Contains("== wait x\nnot a number of seconds: x\n", output);
			Assert.Contains("== slide music loud\nnot a number: loud\n", output);
			Assert.Contains("slider music 0.3", HostRun.Last(output));
			Assert.Contains("== tap imageButton twice\nnot a count: twice\n", winner);
			Assert.Contains("panel: WINNER\n", HostRun.Last(winner));
		}
	}
}
