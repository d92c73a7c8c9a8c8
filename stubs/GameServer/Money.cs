// Stand-in for the game's REST server: tickets, bank, cash, daily bonus and boosters.
using System;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		private void Credit(Account a, long tickets)
		{
			a.Tickets += tickets;
			if (tickets > 0) a.Lifetime += tickets;
		}

		private long EventCredit(string eventName, long num)
		{
			long credit;
			return (_events.TryGetValue(eventName, out credit) ? credit : 1) * num;
		}

		// ADD_CREDIT / ADD_APP_BONUS_CREDIT. Combo: entries joined by '&', each "eventName|num|special|potName|key|gameName".
		// Single: key = md5(eventName + salt + userId + (potName or "_") + num); a code works once per user (200/8 again).
		private Reply AddCredit(Call c, Account a)
		{
			if (c["combo"].Length > 0)
			{
				foreach (string entry in c["combo"].Split('&'))
				{
					string[] parts = entry.Split('|');
					long n;
					if (parts.Length < 6 || !long.TryParse(parts[1], out n)) return Reply.Fail(2);
					Credit(a, EventCredit(parts[0], n));
					a.EventsReceived.Add(parts[0]);
				}
				return Reply.Ok(a.Tickets.ToString());
			}

			string eventName = c["eventName"];
			long num;
			if (!long.TryParse(c["num"], out num)) return Reply.Fail(2);
			string pot = c["potName"] == "void-pot" ? "_" : c["potName"];
			if (c["key"] != Md5(eventName + Salt + a.UserId + pot + c["num"])) return Reply.Fail(3);
			string code = c["code"];
			if (code.Length > 0)
			{
				if (a.CodesUsed.Contains(code)) return Reply.Code200(8);
				a.CodesUsed.Add(code);
			}
			Credit(a, EventCredit(eventName, num));
			a.EventsReceived.Add(eventName);
			return Reply.Ok(a.Tickets.ToString());
		}

		// DEPOSIT_BANK / WITHDRAW_BANK: key = md5(eventName + salt + userId + "Bank" + amount); 412/1 beyond the balance.
		private Reply Bank(Call c, Account a, bool deposit)
		{
			long amount;
			if (!long.TryParse(c["amount"], out amount) || amount <= 0) return Reply.Fail(2);
			if (c["key"] != Md5((deposit ? "Bank_Deposit" : "Bank_Withdraw") + Salt + a.UserId + "Bank" + c["amount"])) return Reply.Fail(3);
			if ((deposit ? a.Tickets : a.BankTickets) < amount) return Reply.Fail(1);
			a.Tickets += deposit ? -amount : amount;
			a.BankTickets += deposit ? amount : -amount;
			return Reply.Ok(a.BankTickets.ToString());
		}

		// TRANSFER_CASH: whole units of CashConTickets tickets become CashConAmount dollars each.
		private Reply TransferTickets(Call c, Account a)
		{
			long amount;
			if (!long.TryParse(c["amount"], out amount)) return Reply.Fail(2);
			if (c["key"] != Md5(a.UserId + Salt + Product + c["appId"] + c["amount"])) return Reply.Fail(3);
			long units = amount / CashConTickets;
			if (units < 1 || a.Tickets < units * CashConTickets) return Reply.Fail(1);
			a.Tickets -= units * CashConTickets;
			a.Cash += units * CashConAmount;
			return Reply.Ok(a.Cash.ToString(CultureInfo.InvariantCulture));
		}

		// CASH_CLAIM: the whole balance, at least MinCashClaim, moves to pending for the given PayPal e-mail.
		private Reply CashClaim(Call c, Account a)
		{
			float amount;
			if (!float.TryParse(c["amount"], NumberStyles.Float, CultureInfo.InvariantCulture, out amount)) return Reply.Fail(2);
			if (c["key"] != Md5(a.UserId + Salt + Product + c["cashemail"] + c["amount"])) return Reply.Fail(3);
			if (amount < MinCashClaim || amount > a.Cash + 0.001f || c["cashemail"].IndexOf('@') < 1) return Reply.Fail(1);
			a.Cash -= amount;
			a.PendingCash += amount;
			a.CashEmail = c["cashemail"];
			return Reply.Ok(a.PendingCash.ToString(CultureInfo.InvariantCulture));
		}

		// Days in a row the daily bonus was taken, counting today's (1..7).
		private int NextStreak(Account a)
		{
			if (!a.DailyUsed.HasValue) return 1;
			int gap = (int)(DateTime.UtcNow.Date - a.DailyUsed.Value.Date).TotalDays;
			if (gap == 0) return a.DailyStreak;
			return gap == 1 ? Math.Min(a.DailyStreak + 1, 7) : 1;
		}

		// DAILY_BONUS: once per UTC day (412/2 after that, which the app reads as "DAILY_USED").
		private Reply DailyBonus(Account a)
		{
			if (a.DailyUsed.HasValue && a.DailyUsed.Value.Date == DateTime.UtcNow.Date) return Reply.Fail(2);
			a.DailyStreak = NextStreak(a);
			a.DailyUsed = DateTime.UtcNow;
			return Reply.Ok(new JObject { ["multiplier"] = a.DailyStreak });
		}

		private static readonly string[] Boosters = { "SUPER", "MEGA", "EPIC" };

		private JObject BoosterSummary(Account a)
		{
			long left = (long)Math.Max(0, (a.BoosterEnd - DateTime.UtcNow).TotalSeconds);
			return new JObject { ["name"] = left > 0 ? a.BoosterName : "NONE", ["expiry"] = left, ["times"] = left > 0 ? a.BoosterTimes : 1 };
		}

		// ADD_AND_ACTIVATE_BOOSTER: key = md5(boosterName + salt + userId); SUPER/MEGA/EPIC = x2/x3/x5 for 1/2/3 hours.
		private Reply ActivateBooster(Call c, Account a)
		{
			string name = c["boosterName"];
			int index = Array.IndexOf(Boosters, name);
			if (index < 0) return Reply.Fail(1);
			if (c["key"] != Md5(name + Salt + a.UserId)) return Reply.Fail(3);
			a.BoosterName = name;
			a.BoosterTimes = new long[] { 2, 3, 5 }[index];
			a.BoosterEnd = DateTime.UtcNow.AddHours(index + 1);
			return Reply.Ok(new JObject { ["boosterName"] = name, ["expiry"] = (long)(a.BoosterEnd - DateTime.UtcNow).TotalSeconds, ["times"] = a.BoosterTimes });
		}
	}
}
