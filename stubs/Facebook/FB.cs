// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): a local test identity and friends, answering as Facebook would from the calls it gets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET }

	// The test account lives in <persistentDataPath>/Facebook/: session.json {"id","name","token"} while logged in
	// (the SDK's token cache), optionally friends.json [{"id","name","installed"}], and feed.json, the posts shared to its feed.
	public static class FB
	{
		const string TestUserName = "Test User";
		static int _requestCount;
		static int _postCount;

		// The test user's name: the setting TALNETRO_FB_NAME, else "Test User".
		static string UserName
		{
			get
			{
				string name = Environment.GetEnvironmentVariable("TALNETRO_FB_NAME");
				return string.IsNullOrEmpty(name) ? TestUserName : name;
			}
		}

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		static string Folder
		{
			get { return Path.Combine(UnityEngine.Application.persistentDataPath, "Facebook"); }
		}

		static string SessionFile
		{
			get { return Path.Combine(Folder, "session.json"); }
		}

		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
		{
			IsInitialized = true;
			AccessToken.CurrentAccessToken = null;
			if (File.Exists(SessionFile))
			{
				JObject session = JObject.Parse(File.ReadAllText(SessionFile));
				AccessToken.CurrentAccessToken = new AccessToken((string)session["token"], (string)session["id"]);
			}
			if (onInitComplete != null)
			{
				onInitComplete();
			}
		}

		public static void ActivateApp()
		{
			// Only writes a log line here; the SDK sends an app activation event to Facebook.
			UnityEngine.Debug.Log("Facebook: app activated (fb_mobile_activate_app) for " + (IsLoggedIn ? AccessToken.CurrentAccessToken.UserId : "an anonymous user"));
		}

		/// <summary>
		/// Logs in at once with no dialog and never fails or cancels: every requested permission is
		/// granted and none is declined. The SDK lets the user cancel or decline.
		/// </summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			string userId = Environment.GetEnvironmentVariable("TALNETRO_FB_ID");
			if (string.IsNullOrEmpty(userId))
			{
				userId = Digits("user:" + UnityEngine.Application.persistentDataPath, 15);
			}
			// the token carries its user as Facebook's /me answers it (Base64 JSON after the '.'), so the game server can learn who it is
			JObject me = new JObject { { "id", userId }, { "name", UserName } };
			string token = "EAA" + Convert.ToHexString(RandomNumberGenerator.GetBytes(24)) + "." + Convert.ToBase64String(Encoding.UTF8.GetBytes(me.ToString(Formatting.None)));

			Directory.CreateDirectory(Folder);
			File.WriteAllText(SessionFile, new JObject { { "id", userId }, { "name", UserName }, { "token", token } }.ToString());
			AccessToken.CurrentAccessToken = new AccessToken(token, userId);

			JObject raw = new JObject
			{
				{ "user_id", userId },
				{ "access_token", token },
				{ "granted_permissions", new JArray(permissions == null ? new string[0] : permissions.ToArray()) },
				{ "declined_permissions", new JArray() }
			};
			if (callback != null)
			{
				callback(new Result(raw.ToString(Formatting.None)));
			}
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
			if (File.Exists(SessionFile))
			{
				File.Delete(SessionFile);
			}
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
		{
			if (callback == null)
			{
				return;
			}
			if (!IsLoggedIn)
			{
				callback(Result.Failure("An active access token must be used to query information about the current user.", 2500));
				return;
			}

			// Only three paths are answered, from local data. The HTTP method and any query fields
			// are ignored, and friend lists come as one page with no paging, while the Graph API
			// serves many paths and pages its lists.
			string path = query.Split('?')[0].TrimEnd('/');
			JObject raw;
			switch (path)
			{
				case "/me":
					raw = new JObject { { "id", AccessToken.CurrentAccessToken.UserId }, { "name", UserName } };
					break;
				case "/me/friends":
					raw = FriendsPage(Friends().Where(f => f.installed));
					break;
				case "/me/invitable_friends":
					raw = FriendsPage(Friends().Where(f => !f.installed));
					break;
				default:
					callback(Result.Failure("Unknown path components: " + path, 2500));
					return;
			}
			callback(new Result(raw.ToString(Formatting.None)));
		}

		public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription, Uri picture, string mediaSource, FacebookDelegate<IShareResult> callback)
		{
			_postCount++;
			string owner = string.IsNullOrEmpty(toId) ? (IsLoggedIn ? AccessToken.CurrentAccessToken.UserId : "0") : toId;
			string postId = owner + "_" + _postCount;

			// the post lands on the feed (feed.json), newest last
			string feedFile = Path.Combine(Folder, "feed.json");
			JArray feed = File.Exists(feedFile) ? JArray.Parse(File.ReadAllText(feedFile)) : new JArray();
			feed.Add(new JObject { { "id", postId }, { "link", link == null ? "" : link.ToString() }, { "name", linkName }, { "caption", linkCaption },
				{ "picture", picture == null ? "" : picture.ToString() } });
			Directory.CreateDirectory(Folder);
			File.WriteAllText(feedFile, feed.ToString());

			if (callback != null)
			{
				callback(new Result(new JObject { { "postId", postId } }.ToString(Formatting.None)));
			}
		}

		public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
		{
			// No dialog opens: every id in to becomes a recipient, and filters, excludeIds,
			// maxRecipients, data and title are ignored.
			_requestCount++;
			string[] recipients = to == null ? new string[0] : to.ToArray();
			if (callback != null)
			{
				callback(new Result(new JObject { { "request", Digits("request:" + _requestCount + ":" + message, 15) }, { "to", new JArray(recipients) } }.ToString(Formatting.None)));
			}
		}

		class Friend
		{
			public string id;
			public string name;
			public bool installed;
		}

		// friends.json if present, else three test friends derived from the user id (none of them has the app).
		static List<Friend> Friends()
		{
			string file = Path.Combine(Folder, "friends.json");
			if (File.Exists(file))
			{
				return JsonConvert.DeserializeObject<List<Friend>>(File.ReadAllText(file));
			}
			List<Friend> friends = new List<Friend>();
			for (int i = 1; i <= 3; i++)
			{
				friends.Add(new Friend { id = Digits(AccessToken.CurrentAccessToken.UserId + "/friend/" + i, 15), name = "Test Friend" + i });
			}
			return friends;
		}

		static JObject FriendsPage(IEnumerable<Friend> friends)
		{
			JArray data = new JArray();
			foreach (Friend friend in friends)
			{
				data.Add(new JObject
				{
					{ "id", friend.id },
					{ "name", friend.name },
					{ "picture", new JObject { { "data", new JObject { { "url", string.Empty } } } } }
				});
			}
			return new JObject { { "data", data } };
		}

		// A numeric id of the given length, derived from text (Facebook ids are digit strings).
		static string Digits(string text, int length)
		{
			byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(text));
			StringBuilder digits = new StringBuilder("1");
			for (int i = 0; digits.Length < length; i++)
			{
				digits.Append(hash[i] % 10);
			}
			return digits.ToString();
		}
	}
}
