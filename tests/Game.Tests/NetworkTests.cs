using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using LanlaTix;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The network layer in-process: NetworkCommunication and the request classes against the game-server stand-in.
	public class NetworkTests : IDisposable
	{
		static NetworkCommunication Net { get { return NetworkCommunication.Instance; } }

		public NetworkTests()
		{
			// xUnit builds a new instance for each test, so each one starts a fresh in-process
			// engine, and Dispose resets it.
			InProcess.Begin();
		}

		public void Dispose()
		{
			EngineLoop.Reset();
		}

		[Fact]
		public void ARequestIsHandledByItsReplyOrNotSentWithAnEmptyField()
		{
			// The requests below need the app registered with the server first.
			RegisterApp();
			string rest = Net.restDomain;

			// 200 with code 0: succeeds with the reply's data
			string pots = Send(new GetActivePot(REST.GET_ACTIVE_POT, rest + "/pot/get_"));
			Assert.Contains("\"name\":\"daily-pot\"", pots);

			// 412 (a user token the server refuses): TutorialSaw retries, then fails with "update connection"
			Assert.Equal("failed True", Send(new TutorialSaw(REST.TUTORIAL_SAW, rest + "/user/settutorial_/u0", "bad-token")));

			// 200 with a code the request has no case for (a like of an unknown winner answers 200/1): failed
			Assert.Equal("failed False", Send(new CheckBonusCredit(REST.CHECK_BONUS_CREDIT, rest + "/winner/like_/none", "token", "user_bonus", "u0", "Bonus")));

			// no server on the port: no internet (failed with "update connection", no popup)
			Assert.Equal("failed True", Send(new GetActivePot(REST.GET_ACTIVE_POT, ClosedPortUrl() + "/wgr/rest/pot/get_")));

			// a field without a value: not sent
			TutorialSaw empty = new TutorialSaw(REST.TUTORIAL_SAW, rest + "/user/settutorial_/u0", string.Empty);
			empty.Start();
			Assert.True(empty.CheckNullAndEmpty());
		}

		// The average tickets of the players (GET_AVG_TICKETS; 8877.25 with the seeded players and a guest's 10 tickets)
		// read the same on a device whose language writes decimals with a comma.
		[Fact]
		public void TheAverageTicketsReadTheSameInACommaDecimalLanguage()
		{
			GameServer.Server server = GameServer.Server.Start();
			CultureInfo culture = CultureInfo.CurrentCulture;
			try
			{
				string rest = server.Url + "/wgr/rest";
				Send(new RegisterApp(REST.REGISTER_APP, rest + "/app/al_/" + Net.GetUniqueIdentifier()));
				JObject guest = JObject.Parse(Send(new LoginGuest(REST.LOGIN_GUEST, rest + "/user/loginguest_")));
				string id = (string)guest["userId"];
				Send(new AddCredit(REST.ADD_CREDIT, rest + "/credit/add_/" + id, (string)guest["token"], string.Empty, "GameLetsLeap-Ticket",
					NetworkCommunication.MD5_SALT, id, "1", "GameLetsLeap"));
				// The culture changes only after the setup, so only the average's reply is read
				// under a comma-decimal language.
				CultureInfo.CurrentCulture = new CultureInfo("de-DE");
				Assert.Equal("8877.25", Send(new GetAvgTickets(REST.GET_AVERAGE_TICKET, rest + "/draw/avg_")));
				// 8877.25 keeps its whole part as 8877.
				Assert.Equal(8877L, Pots.Instance.AvgTicket);
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
				server.Stop();
				// Registers again through Net, so the next test does not start with the keys this
				// test got from a server now stopped.
				RegisterApp();
			}
		}

		// SOCIAL_TEXT at the next start: a message without a popup does not stop the popups of the messages after it.
		[Fact]
		public void AMessageWithoutAPopupLetsTheNextMessagesShow()
		{
			GameServer.Server server = GameServer.Server.Start();
			HostRun app = new HostRun { ServerUrl = server.Url };
			app.Run(HostRun.EmailLogin("pat@example.com", "pat"));
			// Added after the first run, so the messages arrive at the next start.
			server.AddMessage("pat@example.com", false, "Only in the inbox.");
			server.AddMessage("pat@example.com", true, "Welcome back, Pat!");
			string output = app.Run("wait 3");
			server.Stop();
			Assert.DoesNotContain("Only in the inbox.", output);
			Assert.Contains("text body: Welcome back, Pat!", output);
		}

		// Runs the request as ConnectToServer does; its data on success, else "failed <updateConnection>".
		static string Send(NetworkRequest request)
		{
			string result = null;
			request.Start();
			Assert.False(request.CheckNullAndEmpty());
			// Handlers are set before the timer runs the wait, so no reply comes before them.
			request.OnCallSucceed = (type, data) => result = data;
			request.OnCallFailed = (type, update) => result = "failed " + update;
			TimeManager.Instance.AddTimer(request.WaitForRequest());
			Assert.True(InProcess.RunUntil(() => result != null));
			return result;
		}

		// A fresh device's start: the app registers with the server.
		static void RegisterApp()
		{
			// Removing these keys makes a fresh device, so the token waited on below can only come
			// from this registration.
			foreach (string key in new[] { "BigTimeAppID", "BigTimeAppToken", "BigTimeUserID", "BigTimeUserAccessToken" })
				PlayerPrefs.DeleteKey(key);
			Net.RegisterApp();
			Assert.True(InProcess.RunUntil(() => PlayerPrefs.GetString("BigTimeAppToken") != string.Empty));
		}

		internal static string ClosedPortUrl()
		{
			// Port 0 lets the system pick a free port. Once the listener stops, nothing is
			// listening there, so connections are refused.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return "http://127.0.0.1:" + port;
		}
	}
}
