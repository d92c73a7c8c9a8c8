// Stand-in for the Twitter SNS plug-in (TwitterUserInfo): a user's id and screen name.
public class TwitterUserInfo
{
	public string id;
	public string screenName;
}
