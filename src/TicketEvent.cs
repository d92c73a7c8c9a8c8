/*
 * Static table from event key to the ticket amount each event is worth, shared by all code through
 * Events.
 */
using UnityEngine;
using System.Collections.Generic;

public class TicketEvent
{
	//event list represents the amount of tickets each server event is worth.
	static Dictionary<string, long> eventList = new Dictionary<string, long>()
	{
		{"AdMediation-WatchAVideo" , 100},
		{"AdMediation-LikeUsOnFB", 500},
		{"AdMediation-TapJoyOfferWall" , 1},

        {"AdMediation-FollowUsOnTwitter", 500},
        {"AdMediation-TweetAboutUs", 250},
		{"AdMediation-ShareUsOnFB", 250},
		
		{"eid_1969_v1_1", 5},
		{"eid_1969_v1_2", 1},
		{"eid_1969-Challenge", 2500},
		
		{"user_referral", 2500},
		{"user_daily_deal", 50},
		{"user_bonus", 1},
		
		{"Bank_Deposit", 1},
		{"Bank_Withdraw", 1},
		{"AdMediation-NativeXOfferWall", 1},
		{"Manual_Credit", 1},
		{"Manual_Debit", 1},
		{"user_email", 1},
		{"slot_winning_spin", 1},
		{"slot_winning_losing",1},
		
		{"rewards", 1},
	};

	/// <summary>
	/// The table can be replaced or set to null. A read after null returns a new empty dictionary,
	/// not the default entries.
	/// </summary>
	public static Dictionary<string, long> Events
	{
		get
		{
			if (eventList == null)
				eventList = new Dictionary<string, long>();
			return eventList;
		}
		set
		{
			eventList = value;
		}
	}
}
