// Stand-in for the Twitter SNS plug-in (TwitterTimelineStatus): one status of a user's timeline.
public class TwitterTimelineStatus
{
	public string id;
	public string dateCreated;
	public string text;
}
