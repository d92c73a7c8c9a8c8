using System;
using System.Net;
using System.Net.Sockets;
using LanlaTix;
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

		internal static string ClosedPortUrl()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return "http://127.0.0.1:" + port;
		}
	}
}
