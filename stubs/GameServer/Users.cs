// Stand-in for the game's REST server: apps, log-ins and the user's profile objects.
using System;
using System.Globalization;
using System.Text;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		// REGISTER_APP: the secret is md5(device id + salt); one app id per device, a new token each time.
		private Reply RegisterApp(Call c)
		{
			string device = c.Last;
			if (device.Length == 0 || c["secret"] != Md5(device + Salt)) return Reply.Fail(1);
			string appId;
			if (!_appOfDevice.TryGetValue(device, out appId))
			{
				appId = "app" + (_appOfDevice.Count + 1);
				_appOfDevice[device] = appId;
			}
			_apps[appId] = NewToken();
			return Reply.Ok(new JObject { ["appId"] = appId, ["token"] = _apps[appId] });
		}

		private Account NewAccount()
		{
			Account a = new Account { UserId = "u" + (_accounts.Count + 1) };
			a.RefCode = "TT" + Md5(a.UserId + Salt).Substring(0, 6).ToUpperInvariant();
			_accounts.Add(a);
			return a;
		}

		private Account Guest(string guestId)
		{
			return string.IsNullOrEmpty(guestId) ? null : _accounts.Find(x => x.GuestId == guestId);
		}

		// The User object of a log-in; a new access token each time, the earlier ones (other devices) stay valid.
		private Reply LoggedIn(Account a)
		{
			string token = NewToken();
			a.Tokens.Add(token);
			a.LastUpdate = DateTime.UtcNow;
			return Reply.Ok(new JObject { ["userId"] = a.UserId, ["token"] = token, ["guestId"] = a.GuestId, ["policyAccepted"] = a.PolicyAccepted ? 1 : 0,
				["tutorialviewed"] = a.TutorialViewed ? 1 : 0, ["group"] = 1 });
		}

		private Reply LoginGuest(Call c)
		{
			string device = c["deviceId"];
			Account a = _accounts.Find(x => x.GuestId != null && x.DeviceId == device);
			if (a == null)
			{
				a = NewAccount();
				a.DeviceId = device;
				a.GuestId = "g" + a.UserId;
			}
			return LoggedIn(a);
		}

		// REGISTER_EMAIL: 200/1 when the e-mail is taken; a guest (gid) keeps its tickets and becomes this account.
		private Reply RegisterEmail(Call c)
		{
			string email = c.Last.ToLowerInvariant();
			if (email.IndexOf('@') < 1) return Reply.Fail(3);
			if (_accounts.Exists(x => x.Email == email)) return Reply.Code200(1);
			Account a = Guest(c["gid"]) ?? NewAccount();
			a.GuestId = null;
			a.Email = email;
			a.PassHash = c["pass"];
			a.Name = c["name"];
			a.LastName = c["lastName"];
			return LoggedIn(a);
		}

		// LOGIN_EMAIL: 412/1 unknown e-mail, 412/2 wrong password.
		private Reply LoginEmail(Call c)
		{
			string email = c.Last.ToLowerInvariant();
			Account a = _accounts.Find(x => x.Email == email);
			if (a == null) return Reply.Fail(1);
			if (a.PassHash == null || a.PassHash != c["password"]) return Reply.Fail(2);
			return LoggedIn(a);
		}

		// What Facebook's /me answers for an access token ({"id","name"}): the Facebook stand-in's tokens carry it
		// (Base64 JSON after the last '.'); null for a token Facebook does not know.
		private static JObject FacebookMe(string token)
		{
			try { return JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(token.Substring(token.LastIndexOf('.') + 1)))); }
			catch (Exception) { return null; }
		}

		// The account takes the Facebook user's name: the first word is the name, the rest the last name.
		private static void TakeFacebookName(Account a, JObject me)
		{
			string[] name = ((string)me["name"]).Split(' ', 2);
			a.Name = name[0];
			a.LastName = name.Length > 1 ? name[1] : string.Empty;
		}

		// LOGIN_FB: 412/1 without a Facebook access token; found by Facebook id, else a guest (gid) or a new account.
		private Reply LoginFacebook(Call c)
		{
			string fbId = c.Last;
			JObject me = FacebookMe(c["fbUserAccessToken"]);
			if (me == null) return Reply.Fail(1);
			Account a = _accounts.Find(x => x.FbId == fbId);
			if (a == null)
			{
				a = Guest(c["gid"]) ?? NewAccount();
				a.GuestId = null;
				a.FbId = fbId;
			}
			TakeFacebookName(a, me);
			return LoggedIn(a);
		}

		// SWITCH_TO_FB: 412/1 without a Facebook access token, 412/7 when the Facebook id belongs to another account.
		private Reply SwitchToFacebook(Call c, Account a)
		{
			string fbId = c["facebookId"];
			JObject me = FacebookMe(c["fbUserAccessToken"]);
			if (fbId.Length == 0 || me == null) return Reply.Fail(1);
			if (_accounts.Exists(x => x.FbId == fbId && x != a)) return Reply.Fail(7);
			a.FbId = fbId;
			a.GuestId = null;
			TakeFacebookName(a, me);
			return LoggedIn(a);
		}

		// RESET_PASSWORD: 412/1 unknown e-mail, 412/6 an account without a password (Facebook).
		private Reply ResetPassword(Call c)
		{
			string email = c["email"].ToLowerInvariant();
			Account a = _accounts.Find(x => x.Email == email);
			if (a == null) return Reply.Fail(1);
			if (a.PassHash == null) return Reply.Fail(6);
			ResetMails.Add(email);
			return Reply.Ok();
		}

		// AGREEMENT: 412/1 unreadable birth date, 412/4 under age.
		private Reply Agreement(Call c, Account a)
		{
			string birth = c["birthDate"];
			if (birth.Length > 0)
			{
				DateTime date;
				if (!DateTime.TryParseExact(birth, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date)) return Reply.Fail(1);
				DateTime today = DateTime.UtcNow.Date;
				int age = today.Year - date.Year - (today < date.AddYears(today.Year - date.Year) ? 1 : 0);
				if (age < MinAge) return Reply.Fail(4);
				a.BirthDate = birth;
			}
			a.PolicyAccepted = c["termsFlag"] == "1";
			return Reply.Ok();
		}

		private static long Level(Account a) { return 1 + a.Lifetime / 10000; }

		// [UserInfo, UserRefInfo, UserDailyInfo] with the field names of PlatformDataStructure.cs.
		private JArray UserTriple(Account a)
		{
			long level = Level(a);
			DateTime now = DateTime.UtcNow;
			JObject info = new JObject
			{
				["charity"] = a.CharityName, ["level"] = level.ToString(), ["userId"] = a.UserId, ["lastName"] = a.LastName, ["gender"] = false,
				["city"] = string.Empty, ["province"] = string.Empty, ["profileImage"] = string.Empty, ["birthDate"] = a.BirthDate, ["birthDateType"] = "1",
				["fbId"] = a.FbId ?? string.Empty, ["email"] = a.Email ?? string.Empty, ["alternativeEmail"] = string.Empty,
				["currentBooster"] = a.BoosterEnd > now ? 1 : 0, ["lifetimeCredit"] = a.Lifetime, ["dailyDealResetTime"] = Stamp(now.Date.AddDays(1)),
				["tutorialViewed"] = a.TutorialViewed, ["dailyDealViewed"] = a.DailyUsed.HasValue && a.DailyUsed.Value.Date == now.Date,
				["minLevel"] = (level - 1) * 10000, ["maxLevel"] = level * 10000, ["lastLogin"] = Stamp(a.LastUpdate),
				["nameLastName"] = (a.Name + " " + a.LastName).Trim(), ["drawViewed"] = a.LastDrawCredit == 0, ["refUsed"] = a.RefUsed,
				["lastDrawCredit"] = a.LastDrawCredit, ["currentCredit"] = a.Tickets, ["bankCredit"] = a.BankTickets,
				["created"] = Stamp(a.Created), ["lastUpdate"] = Stamp(a.LastUpdate), ["refCode"] = a.UsedRefCode, ["status"] = 1,
				["name"] = a.Name, ["country"] = string.Empty, ["cashEmail"] = a.CashEmail, ["cashBalance"] = a.Cash, ["cashConAmt"] = CashConAmount,
				["cashConTkt"] = CashConTickets, ["cashedoutBalance"] = a.CashedOut, ["pendingBalance"] = a.PendingCash
			};
			JObject refInfo = new JObject
			{
				["created"] = Stamp(a.Created), ["lastUpdate"] = Stamp(a.LastUpdate), ["userId"] = a.UserId, ["refCode"] = a.UsedRefCode,
				["personalRefCode"] = a.RefCode, ["howManyTickets"] = a.RefTickets, ["howManyPeople"] = a.RefPeople
			};
			JObject daily = new JObject
			{
				["created"] = Stamp(a.Created), ["lastUpdate"] = Stamp(a.LastUpdate), ["userId"] = a.UserId,
				["dailyUsed"] = a.DailyUsed.HasValue && a.DailyUsed.Value.Date == now.Date, ["weeklyMultiplier"] = NextStreak(a) + 1,
				["daysFromPreviousBonusUse"] = a.DailyUsed.HasValue ? (int)(now.Date - a.DailyUsed.Value.Date).TotalDays : -1
			};
			return new JArray(info, refInfo, daily);
		}

		// GET_USER_START: every key of NetworkCommunication.SetAllData.
		private JObject UserStart(Account a)
		{
			JArray events = new JArray();
			int id = 1;
			foreach (var e in _events)
			{
				events.Add(new JObject { ["name"] = e.Key, ["credit"] = e.Value, ["description"] = e.Key, ["created"] = Stamp(a.Created), ["lastUpdate"] = Stamp(a.Created), ["eventId"] = id++ });
			}
			bool deviceUsed = a.DeviceId != null && _accounts.Exists(x => x != a && x.DeviceId == a.DeviceId && x.RefUsed);
			events.Add(new JObject { ["name"] = "DeviceRefUsed", ["credit"] = 0, ["description"] = deviceUsed || a.RefUsed ? "true" : "false", ["created"] = Stamp(a.Created), ["lastUpdate"] = Stamp(a.Created), ["eventId"] = id });

			JArray challenges = new JArray();
			foreach (var e in _events)
			{
				if (e.Key.EndsWith("-Challenge")) challenges.Add(new JObject { ["eventName"] = e.Key, ["times"] = a.EventsReceived.Contains(e.Key) ? 1 : 0 });
			}

			return new JObject
			{
				["events"] = events, ["pot"] = PotList(), ["countdown"] = Countdown(), ["user"] = UserTriple(a), ["summ"] = BoosterSummary(a),
				["specialE"] = challenges, ["charities"] = Charities(),
				["adsdist"] = new JArray(new JObject { ["typeName"] = "Banner" }, new JObject { ["typeName"] = "Interstitial" }, new JObject { ["typeName"] = "Video" }),
				["admed"] = new JArray()
			};
		}
	}
}
