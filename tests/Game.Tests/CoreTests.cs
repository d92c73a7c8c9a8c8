using System;
using System.IO;
using System.Reflection;
using TALNETRO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The test process as the app's device for in-process tests: one data folder and one game-server stand-in
	// for the whole run, set before anything reads Application.persistentDataPath or NetworkCommunication.
	public static class InProcess
	{
		public static readonly string Data = Path.Combine(Path.GetTempPath(), "talnetro-inproc-" + Guid.NewGuid().ToString("N"));
		public static readonly GameServer.Server Server;

		// Runs when the test assembly loads, before any test class can touch the app.
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Setup()
		{
			// Forces the static constructor now; otherwise it runs only when a test first touches
			// InProcess, which may be after the app has read the environment.
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(InProcess).TypeHandle);
		}

		static InProcess()
		{
			// Both variables must be set before the app first reads its data path or its server
			// address.
			Environment.SetEnvironmentVariable("TALNETRO_DATA", Data);
			Server = GameServer.Server.Start();
			Environment.SetEnvironmentVariable("TALNETRO_SERVER", Server.Url);
		}

		// A clean engine (no objects, clock at 0) on the shared device.
		public static void Begin()
		{
			EngineLoop.Reset();
		}

		// Runs frames until done() holds (web replies arrive in real time); false if it never did.
		public static bool RunUntil(Func<bool> done, double seconds = 20)
		{
			DateTime end = DateTime.UtcNow.AddSeconds(seconds);
			// done() is checked before any frame, so a condition that already holds returns true
			// at once.
			while (!done())
			{
				if (DateTime.UtcNow > end)
					return false;
				EngineLoop.Frame();
				// A short sleep lets real-time web replies arrive between frames.
				System.Threading.Thread.Sleep(2);
			}
			return true;
		}
	}

	public class CoreTests : IDisposable
	{
		public CoreTests()
		{
			InProcess.Begin();
		}

		public void Dispose()
		{
			// Profile and engine are static; resetting after each test keeps one test's state out
			// of the next.
			PlayerProfile.ResetParams();
			EngineLoop.Reset();
		}

		[Fact]
		public void TicketsEncryptedByOneFileReadBackInAnother()
		{
			// StripPanel writes the ticket count, InviteStatusToggle reads it; Bank encrypts an int, BankDeposit reads a long.
			string tickets = Encryption.Encrypt(Constants.UNIQUE_CODE, Constants.PASSCODE, 12345L);
			Assert.Equal(12345L, Encryption.DecryptLong("ENCRYPTION_KEY_PLACEHOLDER", "awesome-application", tickets));
			string amount = Encryption.Encrypt("<encryption-key>", "<encryption-iv>", 40);
			Assert.Equal(40L, Encryption.DecryptLong("<ENCODE_KEY>", "<ENCODE_PASSWORD>", amount));
		}

		[Fact]
		public void OfflineCacheSavesAndReloadsTicketsAndBank()
		{
			PlayerProfile.Name = "Ann Lee";
			PlayerProfile.DrawPoints = Encryption.Encrypt(Constants.UNIQUE_CODE, Constants.PASSCODE, 120L);
			PlayerProfile.BankTickets = Encryption.Encrypt(Constants.UNIQUE_CODE, Constants.PASSCODE, 30L);
			OfflineCache.Instance.Save(Constants.FILENAME);
			Assert.True(File.Exists(Path.Combine(InProcess.Data, "bigtime-offline")));

			// the next start: the cache is read again from its file
			typeof(OfflineCache).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			// Instance loads again because the private field was cleared above; a renamed field
			// makes GetField give null and that line throw.
			OfflineData data = OfflineCache.Instance.Data;
			Assert.Equal(120L, Encryption.DecryptLong(Constants.SECURITY_NAME_KEY, Constants.SECURITY_KEY, data.DrawPoints));
			Assert.Equal(30L, Encryption.DecryptLong(Constants.SECURITY_NAME_KEY, Constants.SECURITY_KEY, data.BankTickets));
			OfflineCache.Instance.ClearData(Constants.FILENAME);
		}

		// The referral message of a player whose personal code the server has not set yet: the link without a code.
		[Fact]
		public void ReferralMessageWithoutAPersonalCode()
		{
			PlayerProfile.userRefInfo.personalRefCode = null;
			Assert.Contains(Constants.SHARE_CODE + " (code )", Constants.REFERRAL_MSG(2500, 1000, true));
			Assert.Contains("Join with my code  and get", Constants.REFERRAL_MSG(2500, 1000, false));
		}

		[Fact]
		public void EmailValidationAcceptsAndRefuses()
		{
			Assert.True(Utilities.IsEmailValid("ann.lee@mail.example"));
			Assert.False(Utilities.IsEmailValid("ann.lee@mail"));
			Assert.False(Utilities.IsEmailValid("ann lee@mail.example"));
			Assert.False(Utilities.IsEmailValid("mail.example"));
			Assert.False(Utilities.IsEmailValid(string.Empty));
		}
	}
}
