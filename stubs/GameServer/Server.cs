// Stand-in for the game's REST server (TALNETRO "/wgr/rest"): plain HttpListener on 127.0.0.1, all data in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	// One reply: HTTP status and the body {"code":n,"data":...}.
	public class Reply
	{
		public int Status = 200;
		public int Code;
		public object Data;
		public byte[] File;

		public static Reply Ok(object data = null) { return new Reply { Data = data }; }
		public static Reply Code200(int code) { return new Reply { Code = code }; }
		public static Reply Fail(int code) { return new Reply { Status = 412, Code = code }; }
	}

	// One request: its path segments after "/wgr/rest" and its form fields.
	public class Call
	{
		public string[] Path;
		public Dictionary<string, string> Form;
		public string Host;

		public string this[string key] { get { string v; return Form.TryGetValue(key, out v) ? v : string.Empty; } }
		public string Last { get { return Path.Length > 0 ? Path[Path.Length - 1] : string.Empty; } }
	}

	public partial class Server
	{
		public const string Salt = "SALT_PLACEHOLDER";
		public const int BadApp = 90;
		public const int BadToken = 91;

		private HttpListener _listener;
		private readonly object _lock = new object();

		public string Url { get; private set; }

		public static Server Start(int port = 0)
		{
			if (port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			Server server = new Server();
			server.Url = "http://127.0.0.1:" + port;
			server._listener = new HttpListener();
			server._listener.Prefixes.Add(server.Url + "/");
			server._listener.Start();
			server.Seed();
			Task.Run(server.Listen);
			return server;
		}

		public void Stop()
		{
			_listener.Close();
		}

		private async Task Listen()
		{
			while (_listener.IsListening)
			{
				HttpListenerContext context;
				try { context = await _listener.GetContextAsync(); }
				catch (Exception) { return; }
				try { Answer(context); }
				catch (Exception) { context.Response.Abort(); }
			}
		}

		private void Answer(HttpListenerContext context)
		{
			string body;
			using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
			Call call = new Call { Form = ParseForm(body), Host = context.Request.Url.Authority };
			string path = context.Request.Url.AbsolutePath;
			Reply reply;
			if (!path.StartsWith("/wgr/rest/"))
			{
				reply = new Reply { Status = 404 };
			}
			else
			{
				call.Path = path.Substring("/wgr/rest/".Length).Split('/');
				lock (_lock) reply = Route(call);
			}

			HttpListenerResponse response = context.Response;
			response.StatusCode = reply.Status;
			byte[] bytes = reply.File;
			if (bytes == null)
			{
				response.ContentType = "application/json";
				JObject envelope = new JObject { ["code"] = reply.Code, ["data"] = reply.Data == null ? JValue.CreateNull() : JToken.FromObject(reply.Data) };
				bytes = Encoding.UTF8.GetBytes(envelope.ToString(Formatting.None));
			}
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
			response.Close();
		}

		private static Dictionary<string, string> ParseForm(string body)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			foreach (string pair in body.Split('&'))
			{
				if (pair.Length == 0) continue;
				int eq = pair.IndexOf('=');
				string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
				form[key] = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
			}
			return form;
		}

		// Path table of NetworkCommunication.ConnectToServer.
		private Reply Route(Call c)
		{
			string p = c.Path[0] + "/" + (c.Path.Length > 1 ? c.Path[1] : string.Empty);
			if (p == "app/al_") return RegisterApp(c);
			if (p == "ads/file") return AdFile(c);
			if (!AppOk(c)) return Reply.Fail(BadApp);
			RunDueDraws();
			switch (p)
			{
				case "version/getbv_": return Reply.Ok(BundleVersion);
				case "app/bundleused_": BundleUses++; return Reply.Ok();
				case "version/chkver": return CheckVersion(c, null);
				case "app/prodinfo": return CheckVersion(c, ProductInfo(c));
				case "user/loginguest_": return LoginGuest(c);
				case "user/login_": return LoginEmail(c);
				case "user/add_": return RegisterEmail(c);
				case "user/loginfb_": return LoginFacebook(c);
				case "user/passchg_": return ResetPassword(c);
				case "pot/get_": return Reply.Ok(PotList());
				case "pot/countdown_": return Reply.Ok(Countdown());
				case "draw/avg_": return Reply.Ok(AverageTickets());
				case "charity/get_": return Reply.Ok(Charities());
				case "winner/get_": return Reply.Ok(WinnerList(c));
				case "winner/like_": return Like(c);
				case "dt/getsm": return SocialTexts(c);
				case "trace/manual_": Traces.Add(c["action"]); return Reply.Ok();
				case "winrads/getads": return Reply.Ok(AdList(c));
			}

			Account a = UserOf(c);
			if (a == null) return Reply.Fail(BadToken);
			a.LastUpdate = DateTime.UtcNow;
			switch (p)
			{
				case "user/switchfb_": return SwitchToFacebook(c, a);
				case "user/xtrupd_": return Agreement(c, a);
				case "user/al_": return Reply.Ok(UserStart(a));
				case "user/get_": return Reply.Ok(UserTriple(a));
				case "user/up_": return Reply.Ok(new JObject { ["user"] = UserTriple(a), ["pot"] = PotList(), ["countdown"] = Countdown() });
				case "user/ub_": return Reply.Ok(new JObject { ["user"] = UserTriple(a), ["summ"] = BoosterSummary(a) });
				case "user/settutorial_": a.TutorialViewed = true; return Reply.Ok();
				case "user/logout_": a.Tokens.Remove(c["token"]); return Reply.Ok();
				case "pushn/adduser_": a.PushToken = c["notificationToken"]; a.PushDevice = c["deviceId"]; return Reply.Ok();
				case "userbooster/getsumm_": return Reply.Ok(BoosterSummary(a));
				case "userbooster/addact_": return ActivateBooster(c, a);
				case "user/updchar_": return UpdateCharity(c, a);
				case "deals/getDailyDealInfo_": return DailyBonus(a);
				case "credit/add_": return AddCredit(c, a);
				case "credit/check_": return Reply.Ok(a.EventsReceived.Contains(c["eventName"]) ? "1" : "0");
				case "user/bdeposit": return Bank(c, a, true);
				case "user/bwithdraw": return Bank(c, a, false);
				case "tran/pconv": return TransferTickets(c, a);
				case "tran/pclaim": return CashClaim(c, a);
				case "user/setrefused_": return EnterReferral(c, a);
				case "user/addpendref_": return AddPending(c, a);
				case "user/lstearned": return Reply.Ok(a.Earned);
				case "user/lstearnedref_": return Reply.Ok(a.Earned);
				case "user/lstpendref_": return Reply.Ok(a.Pending);
				case "user/addscorelb_":
				case "user/addscorepalb_": return AddScore(c, a);
				case "user/getscorepalb_": return Reply.Ok(BestScore(a, c["gameName"]).ToString());
			}
			return new Reply { Status = 404 };
		}

		private static string Md5(string text)
		{
			byte[] hash = System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(text));
			return Convert.ToHexString(hash).ToLowerInvariant();
		}

		private static string NewToken()
		{
			return Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
		}

		private static string Stamp(DateTime time)
		{
			return time.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
