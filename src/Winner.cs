using UnityEngine;

/// <summary>
/// winner.cs - defines a winners details both UI and game related..
/// </summary>
public class Winner {
	
	public int WinnerType;//1 Winner, // 2 Top Ticket Holder
	public string WinnerUserId;
	public string WinnerId;
	public int NumLikes;
	public string Level;
	/// <summary>
	/// Tickets and Prize use long, matching the long ticket counts held in SharedAppData.
	/// </summary>
	public long Tickets; // if type 1 (Winner) then this will be tickets bought on the draw else it is typer 2 ticket tally
    public long Prize; //  if type 1 then thos is the draw prize otherwise it is typer= 2 the prize for most number of purchased tickets. 
	public string Blurb; // comment they made
	public string ImageLocation; // Flicker - http://www.flickr.com/services/api/misc.urlKit.html
	public string FBImageLocation;
	
	public System.DateTime DrawTime;
		
	/// <summary>
	/// These sprites sit alongside the string locations and are not part of any serialized form
	/// shown here.
	/// </summary>
	public Sprite Picture;
	public Sprite Flag;
	
	public string FirstName;
	public string LastName;
	
	public string FlagLocation; //Image file location of country image.
	


}
