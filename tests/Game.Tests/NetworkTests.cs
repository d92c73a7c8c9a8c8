using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using LanlaTix;
using Newtonsoft.Json.Linq;
using TALNETRO;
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
			InProcess.Begin();
		}

		public void Dispose()
		{
			EngineLoop.Reset();
		}

		[Fact]
		public void AnAppRegistersAndAGuestLogsIn()
		{
			LogInGuest();
			Assert.NotEqual(string.Empty, PlayerPrefs.GetString("BigTimeUserAccessToken"));
			Assert.Equal(1, PlayerPrefs.GetInt("BigTimeGuestUser"));
		}

		[Fact]
		public void AnEmailAccountLogsInOnlyWithItsPassword()
		{
			RegisterApp();
			string email = "ann" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@mail.example";
			Net.setGuestId = string.Empty;
			LoginManager.Instance.loginType = LOGIN_TYPE.REGISTER_EMAIL;
			Net.RegisterWithEmail("Ann", "Lee", email, "secret1");
			Assert.True(InProcess.RunUntil(() => PlayerPrefs.GetString("BigTimeUserID") != string.Empty));
			string userId = PlayerPrefs.GetString("BigTimeUserID");

			LogOut();
			HostSceneForeground();
			Net.LoginWithEmail(email, "wrong");
			Assert.True(InProcess.RunUntil(() => ForegroundManager.Instance.isPopupShow));
			Assert.Equal(string.Empty, PlayerPrefs.GetString("BigTimeUserID"));

			Net.LoginWithEmail(email, "secret1");
			Assert.True(InProcess.RunUntil(() => PlayerPrefs.GetString("BigTimeUserID") != string.Empty));
			Assert.Equal(userId, PlayerPrefs.GetString("BigTimeUserID"));
			Assert.Equal(email, PlayerPrefs.GetString("BigTimeEmail"));
		}

		[Fact]
		public void ABankDepositMovesTicketsOnTheServer()
		{
			LogInGuest();
			bool credited = false;
			Action<string> onCredit = (game) => credited = true;
			NetworkCommunication.OnAddedCreditSucceed += onCredit;
			Net.AddCredit("GameLetsLeap", "AdMediation-WatchAVideo");
			Assert.True(InProcess.RunUntil(() => credited));
			NetworkCommunication.OnAddedCreditSucceed -= onCredit;
			long[] before = ServerTicketsAndBank();

			bool? deposited = null;
			Action<bool> onDeposit = (ok) => deposited = ok;
			NetworkCommunication.OnBankDeposit += onDeposit;
			Net.DepositBank(Encryption.Encrypt("<encryption-key>", "<encryption-iv>", 40));   // as Bank.cs keeps the amount
			Assert.True(InProcess.RunUntil(() => deposited != null));
			NetworkCommunication.OnBankDeposit -= onDeposit;

			Assert.True(deposited);
			long[] after = ServerTicketsAndBank();
			Assert.Equal(before[0] - 40, after[0]);
			Assert.Equal(before[1] + 40, after[1]);
		}

		[Fact]
		public void ARequestIsHandledByItsReplyOrNotSentWithAnEmptyField()
		{
			RegisterApp();
			string rest = Net.restDomain;

			// 200 with code 0: succeeds with the reply's data
			string pots = Send(new GetActivePot(REST.GET_ACTIVE_POT, rest + "/pot/get_"));
			Assert.Contains("\"name\":\"daily-pot\"", pots);

			// 412 (a user token the server refuses): TutorialSaw retries, then fails with "update connection"
			Assert.Equal("failed True", Send(new TutorialSaw(REST.TUTORIAL_SAW, rest + "/user/settutorial_/u0", "bad-token")));

			// no server on the port: no internet (failed with "update connection", no popup)
			Assert.Equal("failed True", Send(new GetActivePot(REST.GET_ACTIVE_POT, ClosedPortUrl() + "/wgr/rest/pot/get_")));

			// a field without a value: not sent
			TutorialSaw empty = new TutorialSaw(REST.TUTORIAL_SAW, rest + "/user/settutorial_/u0", string.Empty);
			empty.Start();
			Assert.True(empty.CheckNullAndEmpty());
		}

		// Runs the request as ConnectToServer does; its data on success, else "failed <updateConnection>".
		static string Send(NetworkRequest request)
		{
			string result = null;
			request.Start();
			Assert.False(request.CheckNullAndEmpty());
			request.OnCallSucceed = (type, data) => result = data;
			request.OnCallFailed = (type, update) => result = "failed " + update;
			TimeManager.Instance.AddTimer(request.WaitForRequest());
			Assert.True(InProcess.RunUntil(() => result != null));
			return result;
		}

		// A fresh device's start: the app registers with the server.
		static void RegisterApp()
		{
			foreach (string key in new[] { "BigTimeAppID", "BigTimeAppToken", "BigTimeUserID", "BigTimeUserAccessToken" })
				PlayerPrefs.DeleteKey(key);
			Net.RegisterApp();
			Assert.True(InProcess.RunUntil(() => PlayerPrefs.GetString("BigTimeAppToken") != string.Empty));
		}

		static void LogInGuest()
		{
			RegisterApp();
			LoginManager.Instance.loginType = LOGIN_TYPE.GUEST;
			Net.LoginWithGuest();
			Assert.True(InProcess.RunUntil(() => PlayerPrefs.GetString("BigTimeUserID") != string.Empty));
		}

		static void LogOut()
		{
			PlayerPrefs.DeleteKey("BigTimeUserID");
			PlayerPrefs.DeleteKey("BigTimeUserAccessToken");
		}

		// The failure popups open on the scene's foreground canvas.
		static void HostSceneForeground()
		{
			Host.HostScene.BuildForeground().SetActive(true);
		}

		// The user's tickets and bank as the server keeps them.
		static long[] ServerTicketsAndBank()
		{
			using (HttpClient http = new HttpClient())
			{
				FormUrlEncodedContent form = new FormUrlEncodedContent(new Dictionary<string, string>
				{
					["appId"] = PlayerPrefs.GetString("BigTimeAppID"), ["appToken"] = PlayerPrefs.GetString("BigTimeAppToken"),
					["token"] = PlayerPrefs.GetString("BigTimeUserAccessToken")
				});
				string reply = http.PostAsync(InProcess.Server.Url + "/wgr/rest/user/get_/" + PlayerPrefs.GetString("BigTimeUserID"), form).Result
					.Content.ReadAsStringAsync().Result;
				JToken user = JObject.Parse(reply)["data"][0];
				return new[] { (long)user["currentCredit"], (long)user["bankCredit"] };
			}
		}

		static string ClosedPortUrl()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return "http://127.0.0.1:" + port;
		}
	}
}
