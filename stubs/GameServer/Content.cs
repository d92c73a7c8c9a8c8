// Stand-in for the game's REST server: pots and draws, charities, versions, product info and house ads.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		private JArray PotList()
		{
			JArray pots = new JArray();
			foreach (PotRecord p in _pots)
			{
				pots.Add(new JObject { ["type"] = 1, ["name"] = p.Name, ["potMaxAmount"] = p.MaxAmount,
					["targetDraw"] = p.TargetDraw.ToString("yyyy-MM-dd HH:mm:ss.f", CultureInfo.InvariantCulture), ["nextDrawCyclePerDays"] = p.CycleDays });
			}
			return pots;
		}

		// Seconds to the next draw; the 15 minutes before it are the announcement.
		private JArray Countdown()
		{
			JArray list = new JArray();
			foreach (PotRecord p in _pots)
			{
				long left = (long)(p.TargetDraw - DateTime.UtcNow).TotalSeconds;
				list.Add(new JObject { ["potName"] = p.Name, ["targetDraw"] = p.TargetDraw.ToString("yyyy-MM-dd HH:mm:ss.f", CultureInfo.InvariantCulture),
					["timeLeftInSeconds"] = left, ["timeLeftInSecondsToAnnouncement"] = left <= 900 ? left : -1 });
			}
			return list;
		}

		// Average tickets of the players holding any.
		private string AverageTickets()
		{
			var holders = _accounts.Where(a => a.Tickets > 0).ToList();
			double avg = holders.Count == 0 ? 0 : holders.Average(a => (double)a.Tickets);
			return avg.ToString("0.##", CultureInfo.InvariantCulture);
		}

		// Draws whose time has passed: a winner weighted by tickets, and the top ticket holder; tickets start again.
		private void RunDueDraws()
		{
			foreach (PotRecord p in _pots)
			{
				while (p.TargetDraw <= DateTime.UtcNow)
				{
					var players = _accounts.Where(a => a.Tickets > 0).ToList();
					long total = players.Sum(a => a.Tickets);
					if (total > 0)
					{
						long pick = (long)(_random.NextDouble() * total);
						Account winner = players.First(a => (pick -= a.Tickets) < 0);
						Account top = players.OrderByDescending(a => a.Tickets).First();
						AddWinner(winner, 1, p.MaxAmount, p.TargetDraw);
						AddWinner(top, 2, 0, p.TargetDraw);
						foreach (Account a in players) { a.LastDrawCredit = a.Tickets; a.Tickets = 0; }
					}
					p.TargetDraw = p.TargetDraw.AddDays(p.CycleDays);
				}
			}
		}

		private void AddWinner(Account a, int type, long prize, DateTime when)
		{
			_winners.Add(new WinnerRecord { Id = "w" + (_winners.Count + 1), UserId = a.UserId, Type = type, Level = "Level " + Level(a), Tickets = a.Tickets,
				Prize = prize, Blurb = type == 1 ? "Won the draw!" : "Top ticket holder", Created = when, FbId = a.FbId, Name = a.Name, LastName = a.LastName });
			// the top ticket holder's reward: the tickets it held count again (the app credits them through ADD_CREDIT "rewards")
			a.Messages.Add(new JObject { ["popup"] = true, ["reward"] = type == 1 ? 0 : a.Tickets, ["subject"] = "Draw", ["message"] = type == 1 ? "You won $" + prize + " in the draw!" : "You were the top ticket holder of the draw!", ["buttonText"] = "Ok", ["buttonLink"] = string.Empty });
		}

		// [CharityStatus, CharityInfoData[]]
		private JArray Charities()
		{
			JArray list = new JArray();
			foreach (CharityRecord ch in _charities)
			{
				list.Add(new JObject { ["charityId"] = ch.Id, ["name"] = ch.Name, ["blurb"] = ch.Blurb, ["logo"] = ch.Logo, ["url"] = ch.Url, ["currentCredit"] = ch.Credit });
			}
			int supporters = _accounts.Count(a => a.CharityId.Length > 0);
			JObject status = new JObject { ["status"] = _charities.Count > 0, ["totalP"] = supporters, ["totalR"] = _charities.Count };
			return new JArray(status, list);
		}

		// UPDATE_CHARITY: the user's tickets count for the chosen charity.
		private Reply UpdateCharity(Call c, Account a)
		{
			CharityRecord ch = _charities.Find(x => x.Id == c["charityId"]);
			if (ch == null) return Reply.Fail(1);
			CharityRecord old = _charities.Find(x => x.Id == a.CharityId);
			if (old != null) old.Credit -= a.Tickets;
			ch.Credit += a.Tickets;
			a.CharityId = ch.Id;
			a.CharityName = c["charityName"];
			return Reply.Ok();
		}

		private static int CompareVersions(string a, string b)
		{
			Version va, vb;
			if (!Version.TryParse(a, out va) || !Version.TryParse(b, out vb)) return string.CompareOrdinal(a, b);
			return va.CompareTo(vb);
		}

		// CHECK_APP_VERSION / GET_PROD_INFO: 412/2 below MinVersion, 200/1 below LatestVersion, else 200/0.
		private Reply CheckVersion(Call c, JObject info)
		{
			string version = c.Last;
			if (CompareVersions(version, MinVersion) < 0) return Reply.Fail(2);
			Reply reply = Reply.Ok(info ?? (object)LatestVersion);
			if (CompareVersions(version, LatestVersion) < 0) reply.Code = 1;
			return reply;
		}

		private JObject ProductInfo(Call c)
		{
			string ads = string.Join("|", _ads.Select(ad => ad.Id + "," + ad.Priority.ToString(CultureInfo.InvariantCulture)));
			return new JObject { ["scoreEventFactor"] = 1f, ["time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), ["talnetroAdIdData"] = ads };
		}

		// GET_TALNETRO_ADS: the ads named in "adIds" (all when empty); each links to its video on this server.
		private JArray AdList(Call c)
		{
			string[] ids = c["adIds"].Split(',', StringSplitOptions.RemoveEmptyEntries);
			JArray list = new JArray();
			foreach (AdRecord ad in _ads.Where(ad => ids.Length == 0 || ids.Contains(ad.Id.ToString())))
			{
				list.Add(new JObject { ["adId"] = ad.Id, ["adLink"] = "http://" + c.Host + "/wgr/rest/ads/file/ad" + ad.Id + ".mp4",
					["iOSID"] = ad.IosId, ["androidID"] = ad.AndroidId, ["name"] = ad.Name });
			}
			return list;
		}

		// The ad video: an MP4 file whose only content is its file-type box and an empty media box tagged with the ad's id.
		private Reply AdFile(Call c)
		{
			int id;
			if (c.Path.Length < 3 || !int.TryParse(c.Last.Replace("ad", string.Empty).Replace(".mp4", string.Empty), out id) || !_ads.Exists(ad => ad.Id == id))
			{
				return new Reply { Status = 404 };
			}
			MemoryStream mp4 = new MemoryStream();
			mp4.Write(new byte[] { 0, 0, 0, 24 });
			mp4.Write(Encoding.ASCII.GetBytes("ftypisom"));
			mp4.Write(new byte[] { 0, 0, 2, 0 });
			mp4.Write(Encoding.ASCII.GetBytes("isommp41"));
			mp4.Write(new byte[] { 0, 0, 0, 12 });
			mp4.Write(Encoding.ASCII.GetBytes("mdat"));
			mp4.Write(new byte[] { 0, 0, 0, (byte)id });
			return new Reply { File = mp4.ToArray() };
		}
	}
}
