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
	}
}
