// Stand-in for the game's REST server: the in-memory records (apps, accounts, pots, charities, winners, ads).
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class Account
	{
		public string UserId, DeviceId, GuestId, Email, PassHash, FbId, Name = string.Empty, LastName = string.Empty;
		public string BirthDate = string.Empty, CharityId = string.Empty, CharityName = string.Empty, CashEmail = string.Empty;
		public string RefCode, UsedRefCode = string.Empty, PushToken, PushDevice, BoosterName = "NONE";
		public bool PolicyAccepted, TutorialViewed, RefUsed;
		public long Tickets, Lifetime, BankTickets, LastDrawCredit, RefTickets, RefPeople, BoosterTimes = 1;
		public float Cash, PendingCash, CashedOut;
		public DateTime Created = DateTime.UtcNow, LastUpdate = DateTime.UtcNow, BoosterEnd;
		public DateTime? DailyUsed;
		public int DailyStreak;
		public HashSet<string> Tokens = new HashSet<string>();
		public HashSet<string> EventsReceived = new HashSet<string>();
		public HashSet<string> CodesUsed = new HashSet<string>();
		public HashSet<string> FriendsCounted = new HashSet<string>();
		public Dictionary<string, long> Scores = new Dictionary<string, long>();
		public List<JObject> Earned = new List<JObject>();
		public List<JObject> Pending = new List<JObject>();
		public List<JObject> Messages = new List<JObject>();
	}

	public class PotRecord
	{
		public string Name;
		public long MaxAmount;
		public DateTime TargetDraw;
		public int CycleDays;
	}

	public class CharityRecord
	{
		public string Id, Name, Blurb, Logo, Url;
		public long Credit;
	}

	public class WinnerRecord
	{
		public string Id, UserId, Level, Blurb, FbId, Name, LastName;
		public int Type;
		public long Tickets, Prize;
		public DateTime Created;
		public HashSet<string> Likes = new HashSet<string>();
	}

	public class AdRecord
	{
		public int Id;
		public float Priority;
		public string Name, IosId, AndroidId;
	}

	public partial class Server
	{
		public const string Product = "talnetro-games-19";
		public const long CashConTickets = 10000;
		public const float CashConAmount = 0.1f;
		public const float MinCashClaim = 10f;
		public const int MinAge = 13;
		public const string LatestVersion = "1.0.2";
		public const string MinVersion = "1.0.2";

		private readonly Dictionary<string, string> _apps = new Dictionary<string, string>();
		private readonly Dictionary<string, string> _appOfDevice = new Dictionary<string, string>();
		private readonly List<Account> _accounts = new List<Account>();
		private readonly List<PotRecord> _pots = new List<PotRecord>();
		private readonly List<CharityRecord> _charities = new List<CharityRecord>();
		private readonly List<WinnerRecord> _winners = new List<WinnerRecord>();
		private readonly List<AdRecord> _ads = new List<AdRecord>();
		private readonly Dictionary<string, long> _events = new Dictionary<string, long>();
		private readonly List<string> Traces = new List<string>();
		private readonly List<string> ResetMails = new List<string>();
		private readonly Random _random = new Random(19);
		private int BundleVersion = 14;
		private int BundleUses;

		// Moves every pot's next draw (tests: a draw about to happen, or one just passed).
		public void SetDrawTime(DateTime utc)
		{
			lock (_lock) foreach (PotRecord p in _pots) p.TargetDraw = utc;
		}

		// Queues a message for the player of this e-mail (tests: one with or without its popup), sent with the next SOCIAL_TEXT.
		public void AddMessage(string email, bool popup, string text)
		{
			lock (_lock) _accounts.Find(a => a.Email == email).Messages.Add(new JObject { ["popup"] = popup, ["reward"] = 0, ["subject"] = "News",
				["message"] = text, ["buttonText"] = "Ok", ["buttonLink"] = string.Empty });
		}

		// The product's configuration: ticket events, one daily pot, charities and house ads.
		private void Seed()
		{
			string[] names = { "AdMediation-WatchAVideo", "AdMediation-LikeUsOnFB", "AdMediation-FollowUsOnTwitter", "AdMediation-TweetAboutUs",
				"AdMediation-ShareUsOnFB", "eid_1969_v1_1", "eid_1969_v1_2", "eid_1969-Challenge", "GameLetsLeap-Challenge", "GameLetsLeap-Ticket", "user_referral",
				"user_daily_deal", "user_bonus", "user_bonus_sp01", "rewards", "AdVideoWatch-Daily-Display" };
			long[] credits = { 100, 500, 500, 250, 250, 5, 1, 2500, 2500, 10, 2500, 50, 1, 1000, 1, 5 };
			for (int i = 0; i < names.Length; i++) _events[names[i]] = credits[i];

			DateTime today = DateTime.UtcNow.Date;
			_pots.Add(new PotRecord { Name = "daily-pot", MaxAmount = 1000, TargetDraw = today.AddHours(20) > DateTime.UtcNow ? today.AddHours(20) : today.AddDays(1).AddHours(20), CycleDays = 1 });

			string[][] charities = { new[] { "Clean|Water", "Wells for villages." }, new[] { "Kids|Read", "Books for schools." },
				new[] { "Animal|Rescue", "Shelters for pets." }, new[] { "Green|Planet", "Trees for cities." } };
			for (int i = 0; i < charities.Length; i++)
			{
				_charities.Add(new CharityRecord { Id = "ch" + (i + 1), Name = charities[i][0], Blurb = charities[i][1], Logo = "/img/charity/ch" + (i + 1) + ".png", Url = "/charity/ch" + (i + 1) });
			}

			_ads.Add(new AdRecord { Id = 1, Priority = 2, Name = "Lets Leap", IosId = "1000000001", AndroidId = "com.winrgames.letsleap" });
			_ads.Add(new AdRecord { Id = 2, Priority = 1, Name = "Big Time", IosId = "1000000002", AndroidId = "com.winrgames.bigtime" });

			// Two players who have played a while (e-mail log-in; the password kept as the app sends it, md5): one with
			// tickets for a conversion and a cash balance to cash out, one with a few tickets and a small balance;
			// both took today's daily bonus.
			SeedPlayer("riley@example.com", "riley", "Riley", "Rich", 25000, 12.5f);
			SeedPlayer("pat@example.com", "pat", "Pat", "Short", 500, 2f);
			// one a ticket short of level 2 (10,000 lifetime tickets)
			SeedPlayer("sam@example.com", "sam", "Sam", "Close", 9999, 0f);
		}

		private void SeedPlayer(string email, string password, string name, string lastName, long tickets, float cash)
		{
			Account a = NewAccount();
			a.Email = email;
			a.PassHash = Md5(password);
			a.Name = name;
			a.LastName = lastName;
			a.PolicyAccepted = a.TutorialViewed = true;
			a.Tickets = a.Lifetime = tickets;
			a.Cash = cash;
			a.DailyUsed = DateTime.UtcNow;
			a.DailyStreak = 1;
		}

		private bool AppOk(Call c)
		{
			string token;
			return _apps.TryGetValue(c["appId"], out token) && token == c["appToken"];
		}

		// The user of a user call: the id in the path, the access token in "token".
		private Account UserOf(Call c)
		{
			string id = c.Last;
			Account a = _accounts.Find(x => x.UserId == id);
			if (a == null || !a.Tokens.Contains(c["token"])) return null;
			return a;
		}
	}
}
