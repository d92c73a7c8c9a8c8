/*
 * A friend record of four strings: name, id, email and picture.
 */
namespace LanlaTix
{
	public class FacebookFriend
	{
		public string name;
		public string id;
		public string email;
		public string picture;
	}
}
