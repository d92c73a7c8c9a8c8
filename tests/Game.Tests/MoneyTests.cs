/*
 * Checks the bank, wallet, ticket conversion, cash-out, invites and their limits by logging the
 * host app in to seed accounts and reading the screens it prints. Each test that runs the app
 * starts its own game server and aims fresh devices at it through NewApp, so balances begin at the
 * seed values and a second device can read what the first one stored. After picks out the screen
 * for a named command, and HostRun.Last picks out the final one. One test instead builds the scene
 * inside the test process and sets the bank value directly.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests
{
	// Issue 8: bank, wallet, convert to cash, cash out, invites and the limits, from the start. Each test has its own
	// game-server stand-in, whose seed players are "riley" (25,000 tickets, $12.50) and "pat" (500 tickets, $2.00).
	public class MoneyTests
	{
		/// <summary>
		/// Puts HostRun.EmailLogin's waits and clicks in front of the commands, so the first
		/// command given here acts on the screen the login leads to.
		/// </summary>
		static string Run(HostRun app, string email, string password, params string[] commands)
		{
			return app.Run(HostRun.EmailLogin(email, password, commands));
		}

		/// <summary>
		/// Logs in to the seed account with the larger balances.
		/// </summary>
		static string Riley(HostRun app, params string[] commands)
		{
			return Run(app, "riley@example.com", "riley", commands);
		}

		/// <summary>
		/// Each call is a new device with its own data folder, aimed at this test's server and not
		/// at the one HostRun shares across tests.
		/// </summary>
		static HostRun NewApp(GameServer.Server server)
		{
			return new HostRun { ServerUrl = server.Url };
		}

		// The screen printed after the command (the first one of that text).
		static string After(string output, string command)
		{
			// Matching the header together with its newline stops "click N1K" from matching a
			// longer command that starts the same way; the next search begins 3 characters in,
			// past this header's "== ". For the output "== a\nX\n== b\nY", After(output, "a")
			// returns "== a\nX". When a command is given twice, only its first screen is found.
			int i = output.IndexOf("== " + command + "\n", StringComparison.Ordinal);
			Assert.True(i >= 0, "no screen after " + command);
			int end = output.IndexOf("\n== ", i + 3, StringComparison.Ordinal);
			return end < 0 ? output.Substring(i) : output.Substring(i, end - i);
		}

		[Fact]
		public void BankDepositAndWithdrawMoveTicketsAndTheServerKeepsThem()
		{
			GameServer.Server server = GameServer.Server.Start();
			HostRun app = NewApp(server);
			// From 25,000 tickets, depositing 1,000 leaves 24,000 on hand and 1,000 banked;
			// withdrawing 100 then gives 24,100 on hand and 900 banked.
			string output = Riley(app, "click bankButton", "click Deposit", "click N1K", "click Withdraw", "click N100");
			string deposited = After(output, "click N1K");
			Assert.Contains("text TicketAmount: 1,000", deposited);
			Assert.Contains("text ticketText: 24,000", deposited);
			string last = HostRun.Last(output);
			Assert.Contains("text TicketAmount: 900", last);
			Assert.Contains("text ticketText: 24,100", last);

			// A new device logs in to the same account: the bank balance comes from the server.
			string again = HostRun.Last(Riley(NewApp(server), "click bankButton"));
			Assert.Contains("text TicketAmount: 900", again);
			server.Stop();
		}

		[Fact]
		public void WalletShowsCashBalancesAndThePendingList()
		{
			GameServer.Server server = GameServer.Server.Start();
			string output = Riley(NewApp(server), "click walletButton", "click pendingButton");
			// After picks the wallet's own screen, because HostRun.Last holds only the pending
			// list.
			string earned = After(output, "click walletButton");
			Assert.Contains("panel: INVITE_STATUS", earned);
			Assert.Contains("text balance: $ 12.50", earned);
			Assert.Contains("text processing: $ 0.00", earned);
			Assert.Contains("button paypalButton", earned);
			string pending = HostRun.Last(output);
			Assert.Contains("toggle pendingButton on", pending);
			Assert.DoesNotContain("button paypalButton", pending);
			server.Stop();
		}

		[Fact]
		public void TransferConvertsTicketsToCashAfterConfirming()
		{
			GameServer.Server server = GameServer.Server.Start();
			// Confirming turns 10,000 tickets into ten cents: tickets fall from 25,000 to 15,000
			// and cash rises from $12.50 to $12.60.
			string output = Riley(NewApp(server), "click walletButton", "click transferButton", "click positiveButton");
			Assert.Contains("text title: Convert Tickets", After(output, "click transferButton"));
			string last = HostRun.Last(output);
			Assert.Contains("text balance: $ 12.60", last);
			Assert.Contains("text ticketText: 15,000", last);
			server.Stop();
		}

		[Fact]
		public void CashOutMovesTheBalanceToPendingForAValidEmail()
		{
			GameServer.Server server = GameServer.Server.Start();
			// The whole $12.50 leaves the balance and shows up as processing.
			string output = Riley(NewApp(server), "click walletButton", "click paypalButton", "type emailInput riley.pay@example.com", "click positiveButton");
			Assert.Contains("text title: Cashed Out", After(output, "click paypalButton"));
			string last = HostRun.Last(output);
			Assert.Contains("text balance: $ 0.00", last);
			Assert.Contains("text processing: $ 12.50", last);
			server.Stop();
		}

		[Fact]
		public void InvitedContactsBecomePendingReferrals()
		{
			GameServer.Server server = GameServer.Server.Start();
			HostRun app = NewApp(server);
			// contacts.json must be in the data folder before the app starts; it lists two
			// contacts, each with one phone number.
			Directory.CreateDirectory(app.Data);
			File.WriteAllText(Path.Combine(app.Data, "contacts.json"),
				"[{\"fName\":\"Sam\",\"lName\":\"Lee\",\"phones\":[\"5550101\"]},{\"fName\":\"Ana\",\"lName\":\"Diaz\",\"phones\":[\"5550102\"]}]");
			// The search "ana" leaves only one entry, so the single cloned contact button is that
			// contact's; negativeButton on the sent popup is its Check balance choice, and
			// pendingButton then lists the referral with its 2,500 tickets.
			string output = Riley(app, "click settingsButton", "click inviteFriendsButton", "click inviteFriends", "click smsButton",
				"type searchInput ana", "click ContactButton(Clone)", "click sendButton", "click negativeButton", "click pendingButton");
			string list = After(output, "click smsButton");
			Assert.Contains("text Name: Ana Diaz", list);
			Assert.Contains("text Name: Sam Lee", list);
			Assert.DoesNotContain("text Name: Sam Lee", After(output, "type searchInput ana"));
			Assert.Contains("text negativeText: Check balance", After(output, "click sendButton"));
			string last = HostRun.Last(output);
			Assert.Contains("text userName: Ana Diaz", last);
			Assert.Contains("text ticketAmount: 2,500", last);
			server.Stop();
		}

		[Fact]
		public void InviteFriendsShowsThePersonalCodeAndShares()
		{
			GameServer.Server server = GameServer.Server.Start();
			string output = Riley(NewApp(server), "click settingsButton", "click inviteFriendsButton", "click shareCode");
			string last = HostRun.Last(output);
			Assert.Contains("panel: INVITE_FRIENDS", last);
			// The personal code is TT followed by six upper-case hex digits, and sharing leaves
			// the invite panel in place.
			Assert.Matches("text codeText: TT[0-9A-F]{6}", last);
			server.Stop();
		}

		[Fact]
		public void FacebookFriendsWhoInstalledEarnTheReferralBonus()
		{
			GameServer.Server server = GameServer.Server.Start();
			// Facebook login plus the agreement a new Facebook account goes through; the friend's
			// own run stops before the agreement, which is already enough to write the session
			// file whose id the invite uses.
			string[] facebook = { "wait 2", "click loginFacebookButton", "type birthday 1990-01-01", "click acceptButton" };
			HostRun friend = NewApp(server);
			friend.Run("wait 2", "click loginFacebookButton");
			string friendId = (string)JObject.Parse(File.ReadAllText(Path.Combine(friend.Data, "Facebook", "session.json")))["id"];

			// A device that has seen the tutorials (a login lands on game selection) invites the friend, who has not installed yet.
			HostRun app = NewApp(server);
			string friends = Path.Combine(app.Data, "Facebook", "friends.json");
			Directory.CreateDirectory(Path.GetDirectoryName(friends));
			// SeenTutorials makes the login land on game selection, where collectButton takes the
			// daily bonus before freeButton and invite50Button send the invite.
			app.SeenTutorials();
			File.WriteAllText(friends, "[{\"id\":\"" + friendId + "\",\"name\":\"Sam Lee\",\"installed\":false}]");
			app.Run(facebook.Concat(new[] { "click collectButton", "click freeButton", "click invite50Button", "click negativeButton" }).ToArray());

			// The friend has the app now: the next start credits the referral and shows the bonus; the one after, its cash.
			File.WriteAllText(friends, "[{\"id\":\"" + friendId + "\",\"name\":\"Sam Lee\",\"installed\":true}]");
			// There are no login commands, because the device is still logged in from its last
			// run; the wait gives the start-up referral check time to show its popup.
			string output = app.Run("wait 3", "click positiveButton");
			Assert.Contains("text title: Referral bonus", After(output, "wait 3"));
			Assert.Contains("You earned <color=#ffcc00>2,500 tickets", After(output, "wait 3"));
			string last = HostRun.Last(output);
			Assert.Contains("panel: INVITE_STATUS", last);
			Assert.Contains("text ticketText: 2,550", last);
			Assert.Contains("text userName: Test User", last);
			// The referral's cash shows in a later run, as $0.10 in the wallet.
			Assert.Contains("text balance: $ 0.10", HostRun.Last(app.Run("wait 3", "click walletButton")));

			// Sam left the app and is invited again with Ana; both install: Sam counts no more (the server refuses him), Ana earns one bonus.
			HostRun ana = NewApp(server);
			ana.Run("wait 2", "click loginFacebookButton");
			string anaId = (string)JObject.Parse(File.ReadAllText(Path.Combine(ana.Data, "Facebook", "session.json")))["id"];
			// Both friends are listed as not installed for the invite and then both as installed,
			// but the server credits only the new one, so tickets go from 2,550 to 5,050, which is
			// one bonus of 2,500.
			string both = "[{\"id\":\"" + anaId + "\",\"name\":\"Ana Diaz\",\"installed\":false},{\"id\":\"" + friendId + "\",\"name\":\"Sam Lee\",\"installed\":false}]";
			File.WriteAllText(friends, both);
			app.Run("wait 3", "click freeButton", "click invite50Button");
			File.WriteAllText(friends, both.Replace("false", "true"));
			output = app.Run("wait 6", "click positiveButton");
			Assert.Contains("<color=#ffcc00>1</color> friends joined with your code! You earned <color=#ffcc00>2,500 tickets", After(output, "wait 6"));
			Assert.Contains("text ticketText: 5,050", HostRun.Last(output));
			server.Stop();
		}

		// The bank changed by another app of the platform (PlatformSharedDataManager on resume): the bank's meter shows the
		// new amount with its stacks of tickets.
		[Fact]
		public void BankMeterFollowsABankChangedElsewhere()
		{
			// Runs the scene in the test process, so PlayerProfile and PlatformSharedDataManager
			// can be set directly.
			InProcess.Begin();
			try
			{
				Host.HostScene.Build();
				Host.Program.Settle(1f);
				// Passing true lets GetComponentInChildren find the Bank while it is inactive, and
				// it is then switched on so that it takes part in the next frame.
				Bank bank = UnityEngine.GameObject.Find("MidgroundCanvas").GetComponentInChildren<Bank>(true);
				bank.gameObject.SetActive(true);
				// The amount is stored encrypted with the app's constants; the flag asks for the
				// update that the single frame then applies.
				PlayerProfile.BankTickets = TALNETRO.Encryption.Encrypt(Constants.UNIQUE_CODE, Constants.PASSCODE, 60000L);
				PlatformSharedDataManager.Instance.BankTicketsNeedUpdate = true;
				UnityEngine.EngineLoop.Frame();
				// 60,000 tickets are enough to show the second stack, Tickets2.
				Assert.Equal("60,000", bank.BankContent.TicketAmount.text);
				Assert.True(bank.BankContent.transform.Find("Tickets/Tickets2").gameObject.activeSelf);
			}
			finally
			{
				// Both resets run even when an assertion fails, since PlayerProfile's values and
				// the engine loop are static and the next in-process test must not start with
				// 60,000 in the bank.
				PlayerProfile.ResetParams();
				UnityEngine.EngineLoop.Reset();
			}
		}

		[Fact]
		public void LimitsRefuseWithTheirPopupAndSendNothing()
		{
			// Minimum cash-out and not enough tickets (pat: 500 tickets, $2.00, nothing in the bank).
			GameServer.Server server = GameServer.Server.Start();
			// Each refusal popup is closed with positiveButton before the next step, and
			// BackButton leaves the bank so the wallet can be opened.
			string output = Run(NewApp(server), "pat@example.com", "pat", "click bankButton", "click Deposit", "click N1K", "click positiveButton",
				"click Withdraw", "click N100", "click positiveButton", "click BackButton", "click walletButton", "click paypalButton",
				"click positiveButton", "click transferButton", "click positiveButton", "wait 1");
			// Depositing 1,000 is more than the 500 tickets held, and the empty bank has nothing
			// to withdraw.
			Assert.Contains("text body: You do not have enough tickets for this.", After(output, "click N1K"));
			Assert.Contains("text body: There are no tickets in your bank.", After(output, "click N100"));
			// $2.00 is under the $10.00 cash-out minimum; the unchanged 500 tickets and $2.00 at
			// the end show that no refused step moved anything.
			Assert.Contains("minimum balance of $10.00", After(output, "click paypalButton"));
			string last = HostRun.Last(output);
			Assert.Contains("You don't have enough tickets", last);
			Assert.Contains("text ticketText: 500", last);
			Assert.Contains("text balance: $ 2.00", last);

			server.Stop();
		}
	}
}
