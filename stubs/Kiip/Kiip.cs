// Stand-in for the Kiip Unity SDK (Kiip): a local rewards session; a saved moment whose name ends in an amount ("level_1k") offers that many as its reward.
using System;
using UnityEngine;

public class Kiip : MonoBehaviour
{
	public class Content
	{
		public int quantity;
	}

	static Kiip _instance;
	static Content _pendingReward;

	public static event Action<string> sessionFailedToStartEvent;
	public static event Action sessionStartedEvent;
	public static event Action<string> onSaveMomentFailedEvent;
	public static event Action<bool> onSaveMomentFinishedEvent;
	public static event Action<Content> onContentEvent;
	public static event Action onShowNotificationEvent;
	public static event Action onClickNotificationEvent;
	public static event Action onDismissNotificationEvent;
	public static event Action onShowModalEvent;
	public static event Action onDismissModalEvent;
	public static event Action onShowPoptartEvent;
	public static event Action onDismissPoptartEvent;
	public static event Action onVideoShowEvent;
	public static event Action onVideoDismissEvent;

	// The user data Kiip sends with its rewards.
	public string email;
	public DateTime birthday;
	public string gender;
	public DeviceOrientation interfaceOrientation;
	public bool shouldAutoRotate;

	public static bool Initialized { get; private set; }

	// The Kiip object of the scene (made on first use).
	public static Kiip instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GameObject("Kiip").AddComponent<Kiip>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}

	public static void Initialize(string appKey, string appSecret)
	{
		if (string.IsNullOrEmpty(appKey) || string.IsNullOrEmpty(appSecret))
		{
			if (sessionFailedToStartEvent != null)
			{
				sessionFailedToStartEvent("Kiip needs an app key and secret");
			}
			return;
		}
		Initialized = true;
		if (sessionStartedEvent != null)
		{
			sessionStartedEvent();
		}
	}

	public static void saveMoment(string momentId)
	{
		if (!Initialized)
		{
			if (onSaveMomentFailedEvent != null)
			{
				onSaveMomentFailedEvent("Kiip session not started");
			}
			return;
		}
		int quantity = Amount(momentId);
		_pendingReward = quantity > 0 ? new Content { quantity = quantity } : null;
		if (onSaveMomentFinishedEvent != null)
		{
			onSaveMomentFinishedEvent(_pendingReward != null);
		}
	}

	// Shows the reward of the last saved moment; the player takes it and closes the poptart.
	public static void showPoptart()
	{
		if (_pendingReward == null)
		{
			return;
		}
		Content reward = _pendingReward;
		_pendingReward = null;
		if (onShowPoptartEvent != null)
		{
			onShowPoptartEvent();
		}
		if (onContentEvent != null)
		{
			onContentEvent(reward);
		}
		if (onDismissPoptartEvent != null)
		{
			onDismissPoptartEvent();
		}
	}

	// "level_1k" -> 1000, "ticket_5K" -> 5000, "bonus_20" -> 20; no trailing amount -> 0.
	static int Amount(string momentId)
	{
		string last = momentId.Substring(momentId.LastIndexOf('_') + 1);
		int factor = 1;
		if (last.EndsWith("k") || last.EndsWith("K"))
		{
			factor = 1000;
			last = last.Substring(0, last.Length - 1);
		}
		int amount;
		return int.TryParse(last, out amount) ? amount * factor : 0;
	}
}
