// Stand-in for the game's REST server: referrals, invites, leaderboards, winners and likes, social texts.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		// ENTER_REF_CODE. Without fbid: the user enters a friend's code (200/1 unknown, 412/1 blank, 412/3 own code,
		// 412/2 already used one, 412/4 this device already used one). With fbid: the code's owner claims a Facebook friend
		// who has joined (200/1 no such friend, 412/2 already counted).
		private Reply EnterReferral(Call c, Account a)
		{
			string code = c["refCode"].Trim().ToUpperInvariant();
			if (code.Length == 0) return Reply.Fail(1);
			Account owner = _accounts.Find(x => x.RefCode == code);
			if (owner == null) return Reply.Code200(1);
			long tickets = EventCredit("user_referral", 1);
			string fbid = c["fbid"];
			if (fbid.Length > 0)
			{
				Account friend = _accounts.Find(x => x.FbId == fbid && x != owner);
				if (owner != a || friend == null) return Reply.Code200(1);
				if (owner.FriendsCounted.Contains(fbid)) return Reply.Fail(2);
				owner.FriendsCounted.Add(fbid);
				Earn(owner, friend, tickets); // the app adds these tickets itself (ADD_CREDIT "Referral")
				return Reply.Ok();
			}
			if (owner == a) return Reply.Fail(3);
			if (a.RefUsed) return Reply.Fail(2);
			if (a.DeviceId != null && _accounts.Exists(x => x != a && x.DeviceId == a.DeviceId && x.RefUsed)) return Reply.Fail(4);
			a.RefUsed = true;
			a.UsedRefCode = code;
			Credit(a, tickets);
			Credit(owner, tickets);
			Earn(owner, a, tickets);
			return Reply.Ok();
		}

		// The referrer's earned list and counts, and the cash of one conversion (cashConAmt) per friend; a pending invite with the friend's name is settled.
		private void Earn(Account owner, Account friend, long tickets)
		{
			owner.RefPeople++;
			owner.RefTickets += tickets;
			owner.Cash += CashConAmount;
			owner.Pending.RemoveAll(p => string.Equals((string)p["name"], friend.Name, StringComparison.OrdinalIgnoreCase));
			owner.Earned.Add(new JObject { ["name"] = friend.Name, ["lastName"] = friend.LastName, ["amount"] = tickets, ["created"] = Stamp(DateTime.UtcNow) });
			owner.Messages.Add(new JObject { ["popup"] = true, ["reward"] = 0, ["subject"] = "Referral", ["message"] = (friend.Name + " " + friend.LastName).Trim() + " joined with your code: +" + tickets + " tickets.", ["buttonText"] = "Ok", ["buttonLink"] = string.Empty });
		}

		// ADD_PENDING_REF: "name|rest|name|rest..." pairs (FacebookManager.GetSendingString / ContactLists).
		private Reply AddPending(Call c, Account a)
		{
			string[] parts = c["nameLastNames"].Split('|');
			for (int i = 0; i < parts.Length; i += 2)
			{
				string name = parts[i].Trim();
				if (name.Length == 0 || a.Pending.Exists(p => (string)p["name"] == name)) continue;
				a.Pending.Add(new JObject { ["name"] = name, ["lastName"] = i + 1 < parts.Length ? parts[i + 1].Trim() : string.Empty, ["amount"] = EventCredit("user_referral", 1), ["created"] = Stamp(DateTime.UtcNow) });
			}
			return Reply.Ok(a.Pending.Count.ToString());
		}

		private long BestScore(Account a, string game)
		{
			long best;
			return a.Scores.TryGetValue(game, out best) ? best : 0;
		}

		// ADD_USER_SCORE_(PA_)LB: key = md5(score + salt + userId + gameName); keeps the best; answers the game's board.
		private Reply AddScore(Call c, Account a)
		{
			long score;
			string game = c["gameName"];
			if (!long.TryParse(c["score"], out score)) return Reply.Fail(2);
			if (c["key"] != Md5(c["score"] + Salt + a.UserId + game)) return Reply.Fail(3);
			if (score > BestScore(a, game)) a.Scores[game] = score;
			JArray board = new JArray();
			int rank = 1;
			foreach (Account x in _accounts.Where(x => x.Scores.ContainsKey(game)).OrderByDescending(x => x.Scores[game]).Take(50))
			{
				board.Add(new JObject { ["name"] = x.Name, ["lastName"] = x.LastName, ["fullName"] = (x.Name + " " + x.LastName).Trim(), ["score"] = x.Scores[game],
					["rank"] = rank++, ["fbId"] = x.FbId ?? string.Empty, ["profileImage"] = string.Empty });
			}
			return Reply.Ok(board);
		}

		// GET_WINNER: the last lastN winners (lastNAll with userId: that user's wins), newest first, page pageN.
		private JArray WinnerList(Call c)
		{
			int count, page;
			if (!int.TryParse(c["lastN"], out count) || count < 1) count = 10;
			int.TryParse(c["pageN"], out page);
			IEnumerable<WinnerRecord> list = _winners.AsEnumerable().Reverse();
			if (c["lastNAll"] == "1" && c["userId"].Length > 0) list = list.Where(w => w.UserId == c["userId"]);
			JArray result = new JArray();
			foreach (WinnerRecord w in list.Skip(Math.Max(page, 0) * count).Take(count))
			{
				result.Add(new JObject { ["winnerId"] = w.Id, ["winnerUserId"] = w.UserId, ["winnerType"] = w.Type, ["likes"] = w.Likes.Count, ["levelName"] = w.Level,
					["winnerTotalCreditAtDraw"] = w.Tickets, ["drawActualAmount"] = w.Prize, ["blurb"] = w.Blurb, ["created"] = Stamp(w.Created),
					["fbId"] = w.FbId ?? string.Empty, ["winnerImage"] = "/img/winners/" + w.Id + ".png", ["winnerName"] = w.Name, ["winnerLastName"] = w.LastName, ["country"] = string.Empty });
			}
			return result;
		}

		// LIKE_WINNER: one like per user (the access token) per winner; a second like changes nothing.
		private Reply Like(Call c)
		{
			WinnerRecord w = _winners.Find(x => x.Id == c.Last);
			Account liker = _accounts.Find(x => x.Tokens.Contains(c["token"]));
			if (w == null) return Reply.Code200(1);
			if (liker == null) return Reply.Fail(BadToken);
			w.Likes.Add(liker.UserId);
			return Reply.Ok(w.Likes.Count.ToString());
		}

		// SOCIAL_TEXT: share texts with the user's code, and the user's unread messages (sent once).
		private Reply SocialTexts(Call c)
		{
			Account a = _accounts.Find(x => x.UserId == c["userId"]);
			string code = a == null ? string.Empty : " Use my code " + a.RefCode + ".";
			JArray texts = new JArray(new JObject { ["name"] = "facebook", ["text"] = "I'm playing Let's Leap on Big Time for real prizes!" + code },
				new JObject { ["name"] = "twitter", ["text"] = "Leaping for prizes on Big Time!" + code });
			JArray messages = new JArray();
			if (a != null)
			{
				foreach (JObject m in a.Messages) messages.Add(m);
				a.Messages.Clear();
			}
			return Reply.Ok(new JObject { ["dtext"] = texts, ["umessages"] = messages });
		}
	}
}
