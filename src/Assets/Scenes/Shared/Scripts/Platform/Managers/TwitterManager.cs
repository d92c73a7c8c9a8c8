/*
 * Static wrapper around TwitterSNS: the static methods forward login, follow and post requests to
 * TwitterSNS.Instance(), and the component instance listens to TwitterSNSAgent events to log them
 * and report results. Tweet and follow calls keep an optional callback in a static field, and the
 * matching success or failure event invokes it with true or false. A later call replaces the
 * stored callback, and a callback is not cleared after it fires. Handlers are attached in OnEnable
 * and detached in OnDisable, so results that arrive while the component is disabled reach no
 * callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TwitterManager : MonoBehaviour
{

	#region Variables
	
	/// <summary>
	/// Controls logging only; callbacks fire whether or not it is set.
	/// </summary>
	public bool debug = true;
	/// <summary>
	/// One slot per kind of request, shared by every caller.
	/// </summary>
	private static System.Action<bool> _tweetCallback = null;
	private static System.Action<bool> _followCallback = null;
	private static bool _instanceFound;
	#endregion
	
	#region Public Methods
	
	public static void Login() {
		TwitterSNS.Instance().Login();
	}
	

	/// <summary>
	/// Follow us on twitter.
	/// </summary>
	public static void FollowUs (System.Action<bool> callback = null)
	{
		_followCallback = callback;
		// Always follows the same fixed account; the result reaches _followCallback through
		// OnUserFollowed or OnFailedToFollowUser.
		TwitterSNS.Instance().FollowUser("ExampleGameStudio");
	}

	public static void TweetWithoutLink(string tweet, System.Action<bool> callback = null)
	{
		_tweetCallback = callback;
		TwitterSNS.Instance().PostMessage(tweet);
	}
	
	public static void TweetWithLink(string tweet, string link, System.Action<bool> callback = null)
	{
		_tweetCallback = callback;
		TwitterSNS.Instance().PostMessage(tweet, link);
	}
	
	/// <summary>
	/// Screenshot and image posts take no callback, so their results are only logged.
	/// </summary>
	public static void TweetScreenshot(string description)
	{
		TwitterSNS.Instance().PostScreenShot(description);
	}
	
	public static void TweetImage(byte[] imgBytes, string description)
	{
		TwitterSNS.Instance().PostImage(imgBytes, description);
	}
	
	public static bool IsLoggedIn ()
	{
		return TwitterSNS.Instance().IsUserLoggedIn();
	}

	#endregion
	
	#region MonoBehaviour Methods
	
	void Awake ()
	{
		// Passes the _instanceFound flag and this object to TwitterSNSAgent, creates the
		// TwitterSNS instance, and keeps the object across scene loads.
		TwitterSNSAgent.RetainGameObject(ref _instanceFound, gameObject);
		TwitterSNS.Instance();
		DontDestroyOnLoad(this.gameObject);
	}

	void OnEnable ()
	{
		TwitterSNSAgent.OnUserLoggedIn += OnUserLoggedIn;
		TwitterSNSAgent.OnUserFailedToLogIn += OnUserFailedToLogIn;
		TwitterSNSAgent.OnUserLoggedOut += OnUserLoggedOut;
		TwitterSNSAgent.OnScreenShotPosted += OnScreenShotPosted;
		TwitterSNSAgent.OnFailedToPostScreenShot += OnFailedToPostScreenShot;
		TwitterSNSAgent.OnMessagePosted += OnMessagePosted;
		TwitterSNSAgent.OnFailedToPostMessage += OnFailedToPostMessage;
		TwitterSNSAgent.OnUserInfoArrived += OnUserInfoArrived;
		TwitterSNSAgent.OnFailedToGetUserInfo += OnFailedToGetUserInfo;
		TwitterSNSAgent.OnUserTimelineDataArrived += OnUserTimelineDataArrived;
		TwitterSNSAgent.OnFailedToGetUserTimelineData += OnFailedToGetUserTimelineData;
		TwitterSNSAgent.OnImagePosted += OnImagePosted;
		TwitterSNSAgent.OnFailedToPostImage += OnFailedToPostImage;
		TwitterSNSAgent.OnUserFollowed += OnUserFollowed;
		TwitterSNSAgent.OnFailedToFollowUser += OnFailedToFollowUser;
	}
	
	void OnDisable ()
	{
		TwitterSNSAgent.OnUserLoggedIn -= OnUserLoggedIn;
		TwitterSNSAgent.OnUserFailedToLogIn -= OnUserFailedToLogIn;
		TwitterSNSAgent.OnUserLoggedOut -= OnUserLoggedOut;
		TwitterSNSAgent.OnScreenShotPosted -= OnScreenShotPosted;
		TwitterSNSAgent.OnFailedToPostScreenShot -= OnFailedToPostScreenShot;
		TwitterSNSAgent.OnMessagePosted -= OnMessagePosted;
		TwitterSNSAgent.OnFailedToPostMessage -= OnFailedToPostMessage;
		TwitterSNSAgent.OnUserInfoArrived -= OnUserInfoArrived;
		TwitterSNSAgent.OnFailedToGetUserInfo -= OnFailedToGetUserInfo;
		TwitterSNSAgent.OnUserTimelineDataArrived -= OnUserTimelineDataArrived;
		TwitterSNSAgent.OnFailedToGetUserTimelineData -= OnFailedToGetUserTimelineData;
		TwitterSNSAgent.OnImagePosted -= OnImagePosted;
		TwitterSNSAgent.OnFailedToPostImage -= OnFailedToPostImage;
		TwitterSNSAgent.OnUserFollowed -= OnUserFollowed;
		TwitterSNSAgent.OnFailedToFollowUser -= OnFailedToFollowUser;
	}
	
	#endregion
	
	#region Callbacks
	
	private void OnUserLoggedIn ()
	{
		if(debug)
			Debug.Log(GetType().ToString() + " - OnUserLoggedIn() Fired.");
	}
	
	private void OnUserFailedToLogIn (string err)
	{
		if(debug)
			Debug.Log(GetType().ToString() + " - OnUserFailedToLogIn() Fired. Error: " + err);
	}
	
	private void OnUserLoggedOut ()
	{
		if(debug)
			Debug.Log(GetType().ToString() + " - OnUserLoggedOut() Fired.");
	}
	
	private void OnScreenShotPosted ()
	{
		if(debug)
			Debug.Log(GetType().ToString() + " - OnScreenShotPosted() Fired.");	
	}
	
	private void OnFailedToPostScreenShot (string err)
	{
		if(debug)
			Debug.Log(GetType().ToString() + " - OnFailedToPostScreenShot() Fired. Error: " + err);
	}

	private void OnImagePosted ()
	{
		if(debug)
			Debug.Log(GetType().ToString() + " - OnImagePosted() Fired.");	
	}
	
	private void OnFailedToPostImage (string err)
	{
		if(debug)
			Debug.Log(GetType().ToString() + " - OnFailedToPostImage() Fired. Error: " + err);
	}
	
	private void OnMessagePosted ()
	{
		if(debug)
			Debug.Log(GetType().ToString() + " - OnMessagePosted() Fired.");	
		
		// Reports success to the latest tweet caller; the callback stays stored and fires again on
		// any later message event.
		if (_tweetCallback != null) 
		{
			_tweetCallback (true);
		}
	}
	
	private void OnFailedToPostMessage (string err)
	{
		if(debug)
			Debug.Log(GetType().ToString() + " - OnFailedToPostMessage() Fired. Error: " + err);	
		
		if (_tweetCallback != null) 
		{
			_tweetCallback (false);
		}
	}
	
	private void OnUserTimelineDataArrived (List<TwitterTimelineStatus> statuses)
	{
		if(debug)
		{
			Debug.Log(GetType().ToString() + " - OnUserTimelineDataArrived() Fired.");	
			// Timeline entries are logged only when debug is on and the list is not null.
			if(statuses != null)
			{
				for(int i = 0; i < statuses.Count; i++)
				{
					Debug.Log("StatusInfo[" + i + "]: id -> " + statuses[i].id + ", dateCreated -> " + statuses[i].dateCreated + ", text -> " + statuses[i].text);
				}
			}
		}
	}
	
	private void OnFailedToGetUserTimelineData (string err)
	{
		if(debug)
			Debug.Log(GetType().ToString() + " - OnFailedToGetUserTimelineData() Fired. Error: " + err);	
	}
	
	private void OnUserInfoArrived (TwitterUserInfo userInfo)
	{
		if(debug)
			Debug.Log(GetType().ToString() + " - OnUserInfoArrived Fired. id -> " + userInfo.id + ", screenName -> " + userInfo.screenName);	
	}
	
	private void OnFailedToGetUserInfo (string err)
	{
		if(debug)
			Debug.Log(GetType().ToString() + " - OnFailedToGetUserInfo() Fired. Error: " + err);
	}
	
	private void OnUserFollowed(string userScreenName)
	{
		if(debug)
			Debug.Log(GetType().ToString() + " - OnUserFollowed() Fired. userScreenName: " + userScreenName);	
		
		// Reports the follow result to the caller of FollowUs.
		if (_followCallback != null) 
		{
			_followCallback (true);
		}
	}
	
	private void OnFailedToFollowUser(string userScreenName, string err)
	{
		if(debug)
			Debug.Log(GetType().ToString() + " - OnFailedToFollowUser() Fired. userScreenName -> " + userScreenName + ", Error -> " + err);			

		if (_followCallback != null) 
		{
			_followCallback (false);
		}
	}
	
	#endregion
}
