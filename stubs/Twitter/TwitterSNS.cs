// Stand-in for the Twitter SNS plug-in (TwitterSNS): a local account; log-in, follow and posts succeed and report through TwitterSNSAgent's events.
public class TwitterSNS
{
	static TwitterSNS _instance;

	bool _loggedIn;

	public static TwitterSNS Instance()
	{
		if (_instance == null)
		{
			_instance = new TwitterSNS();
		}
		return _instance;
	}

	public bool IsUserLoggedIn()
	{
		return _loggedIn;
	}

	public void Login()
	{
		_loggedIn = true;
		TwitterSNSAgent.UserLoggedIn();
	}

	public void FollowUser(string screenName)
	{
		EnsureLoggedIn();
		TwitterSNSAgent.UserFollowed(screenName);
	}

	public void PostMessage(string message)
	{
		EnsureLoggedIn();
		UnityEngine.Debug.Log("Twitter: posted \"" + message + "\"");
		TwitterSNSAgent.MessagePosted();
	}

	public void PostMessage(string message, string link)
	{
		PostMessage(message + " " + link);
	}

	public void PostScreenShot(string description)
	{
		EnsureLoggedIn();
		UnityEngine.Debug.Log("Twitter: posted a screenshot \"" + description + "\"");
		TwitterSNSAgent.ScreenShotPosted();
	}

	public void PostImage(byte[] image, string description)
	{
		EnsureLoggedIn();
		UnityEngine.Debug.Log("Twitter: posted an image of " + image.Length + " bytes \"" + description + "\"");
		TwitterSNSAgent.ImagePosted();
	}

	// As the plug-in does, a post or follow asks the user to log in first.
	void EnsureLoggedIn()
	{
		if (!_loggedIn)
		{
			Login();
		}
	}
}
