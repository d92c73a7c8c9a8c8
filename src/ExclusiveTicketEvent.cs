using System.Collections.Generic;

// The ticket events of this build's own game, added to TicketEvent's list when offline.
public class ExclusiveTicketEvent
{
	static Dictionary<string, long> eventList = new Dictionary<string, long>()
	{
		{"GameLetsLeap-Challenge", 2500},
		{"GameLetsLeap-Ticket", 10},
	};

	public static Dictionary<string, long> Events
	{
		get { return eventList; }
	}
}
