// Stand-in for the Twitter SNS plug-in (TwitterSNSAgent): the events through which the plug-in reports back.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class TwitterSNSAgent
{
	public static event Action OnUserLoggedIn;
	/// <summary>
	/// No member of this stub raises the failure, log-out, user-info or timeline events, so their
	/// subscribers never run.
	/// </summary>
	public static event Action<string> OnUserFailedToLogIn;
	public static event Action OnUserLoggedOut;
	public static event Action OnScreenShotPosted;
	public static event Action<string> OnFailedToPostScreenShot;
	public static event Action OnMessagePosted;
	public static event Action<string> OnFailedToPostMessage;
	public static event Action<TwitterUserInfo> OnUserInfoArrived;
	public static event Action<string> OnFailedToGetUserInfo;
	public static event Action<List<TwitterTimelineStatus>> OnUserTimelineDataArrived;
	public static event Action<string> OnFailedToGetUserTimelineData;
	public static event Action OnImagePosted;
	public static event Action<string> OnFailedToPostImage;
	public static event Action<string> OnUserFollowed;
	public static event Action<string, string> OnFailedToFollowUser;

	// Keeps the first object that hosts the plug-in; a later duplicate is destroyed.
	public static void RetainGameObject(ref bool instanceFound, GameObject gameObject)
	{
		if (instanceFound)
		{
			UnityEngine.Object.Destroy(gameObject);
			return;
		}
		instanceFound = true;
	}

	internal static void UserLoggedIn()
	{
		if (OnUserLoggedIn != null) OnUserLoggedIn();
	}

	internal static void UserFollowed(string screenName)
	{
		if (OnUserFollowed != null) OnUserFollowed(screenName);
	}

	internal static void MessagePosted()
	{
		if (OnMessagePosted != null) OnMessagePosted();
	}

	internal static void ScreenShotPosted()
	{
		if (OnScreenShotPosted != null) OnScreenShotPosted();
	}

	internal static void ImagePosted()
	{
		if (OnImagePosted != null) OnImagePosted();
	}
}
