using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	// Runs the app from its start (the host program) with commands on stdin, against one game-server
	// stand-in on loopback shared by every test; each session has its own data folder (a fresh device).
	public sealed class HostRun
	{
		/// <summary>
		/// Started once and shared by every test in this run. A test that needs seed balances
		/// nobody else has changed starts its own server and points ServerUrl at it.
		/// </summary>
		static readonly GameServer.Server Server = GameServer.Server.Start();

		// Where the app finds its game server (a test may point it at a closed port).
		public string ServerUrl = Server.Url;

		/// <summary>
		/// A new folder for each instance makes each HostRun a new device. Two Runs on the same
		/// instance share the folder, so the second one is a restart of the same device.
		/// </summary>
		public readonly string Data = Path.Combine(Path.GetTempPath(), "talnetro-test-" + Guid.NewGuid().ToString("N"));

		// Starts the app, sends the commands and "quit", and returns what it printed.
		public string Run(params string[] commands)
		{
			using (Process p = Start())
			{
				foreach (string c in commands)
					p.StandardInput.WriteLine(c);
				// Without "quit" the app keeps reading stdin and ReadToEnd below never returns.
				p.StandardInput.WriteLine("quit");
				// Read everything before waiting for exit, so a full stdout pipe cannot keep the
				// app from ending.
				string output = p.StandardOutput.ReadToEnd();
				Assert.True(p.WaitForExit(120000), "the app did not end");
				return output;
			}
		}

		// Starts the app and leaves it running, for a test that acts between its commands (see Do).
		public Process Start()
		{
			ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\"")
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false
			};
			start.Environment["TALNETRO_DATA"] = Data;
			start.Environment["TALNETRO_SERVER"] = ServerUrl;
			Process p = Process.Start(start);
			// Stderr is drained and dropped, so a full stderr pipe cannot block the app.
			p.ErrorDataReceived += (s, e) => { };
			p.BeginErrorReadLine();
			return p;
		}

		// Sends one command to a running app and returns the screen it printed (a blank line ends it).
		public static string Do(Process app, string command)
		{
			app.StandardInput.WriteLine(command);
			System.Text.StringBuilder screen = new System.Text.StringBuilder();
			string line;
			// A blank line ends the screen; end of stream (the app has quit) ends it too.
			while ((line = app.StandardOutput.ReadLine()) != null && line.Length > 0)
				screen.AppendLine(line);
			return screen.ToString();
		}

		// A device that has shown the tutorials before (a login lands on game selection), with more PlayerPrefs entries if given.
		public HostRun SeenTutorials(string prefs = "")
		{
			Directory.CreateDirectory(Data);
			// Any extra prefs must begin with a comma, e.g.
			// ",\"K\":{\"type\":\"int\",\"value\":\"2\"}". The default "" leaves only the tutorial
			// flag.
			File.WriteAllText(Path.Combine(Data, "PlayerPrefs.json"), "{\"BigTimeShowedTutorials\":{\"type\":\"int\",\"value\":\"1\"}" + prefs + "}");
			return this;
		}

		// A saved PlayerPrefs value of this device, or null.
		public string Pref(string key)
		{
			// Null when the key is absent. File.ReadAllText throws if the device has not written
			// its preferences yet.
			return (string)Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(Data, "PlayerPrefs.json")))[key]?["value"];
		}

		/// <summary>
		/// Joins the lists in order: {a, b} then c, d gives {a, b, c, d}.
		/// </summary>
		public static string[] Then(string[] first, params string[] more)
		{
			string[] all = new string[first.Length + more.Length];
			first.CopyTo(all, 0);
			more.CopyTo(all, first.Length);
			return all;
		}

		// On a device that has seen the tutorials: guest login, the daily bonus collected, game selection.
		public static string[] GuestToGameSelection(params string[] then)
		{
			return Then(new[] { "wait 2", "click loginGuestButton", "click loginButton", "click collectButton" }, then);
		}

		// An e-mail login from the login choice.
		public static string[] EmailLogin(string email, string password, params string[] then)
		{
			return Then(new[] { "wait 2", "click loginEmailButton", "type email " + email, "type password " + password, "click loginButton", "wait 3" }, then);
		}

		// The screen printed after the last command.
		public static string Last(string output)
		{
			// Every screen starts on a line beginning "== ". The returned text keeps that "== "
			// and drops the newline before it. Output with no such line comes back whole.
			int i = output.LastIndexOf("\n== ", StringComparison.Ordinal);
			return i < 0 ? output : output.Substring(i + 1);
		}
	}
}
