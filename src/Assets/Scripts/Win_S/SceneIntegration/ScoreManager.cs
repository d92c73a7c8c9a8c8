/*
 * Counts ticket events per game and event, then SubmitQueue turns each count into one pipe-joined
 * entry in the offline cache's QueueCredits. When online and registered, it sends every cached
 * entry at once through NetworkCommunication.AddCredit. Otherwise it adds the round's counted
 * tickets to the cached draw and lifetime points and keeps the entries for SubmitLastQueue to send
 * later. The network success and failure events clear _isSending. Success removes the sent entries
 * from the cache; failure leaves them there. A single AddCredit shares the same flag and handlers,
 * but on success it adds its tickets to PlayerProfile.DrawPoints instead of raising
 * OnAddCreditDone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TALNETRO;

/// Queues the ticket events of a game and sends them to the server as credits
/// (kept in the offline cache until the server took them).
public class ScoreManager
{
	/// <summary>
	/// Raised with true only after a queued send succeeds. It is raised with false when nothing is
	/// sent, when the player is offline or unregistered, or when the send fails.
	/// </summary>
	public static event Action<bool> OnAddCreditDone;

	private static ScoreManager _instance;

	// "gameId|eventId" -> number of events
	private Dictionary<string, long> _queue = new Dictionary<string, long>();
	private int _lastScore;
	/// <summary>
	/// The round's ticket total, set through SetCountTickets. It reaches the cached points only
	/// when credits cannot be sent, and is zeroed afterwards so it is never added twice.
	/// </summary>
	private long _countTickets;
	private float _scoreEventFactor = -1f;
	/// <summary>
	/// Set from the start of a send until either network event arrives. Meanwhile SubmitLastQueue
	/// reports false at once, and handlers ignore events that come while it is unset.
	/// </summary>
	private bool _isSending;
	/// <summary>
	/// Snapshot of the entries in flight, so entries cached during the send survive its success.
	/// </summary>
	private List<string> _sendingQueue;
	/// <summary>
	/// A nonzero value marks the pending success as a single AddCredit rather than a queue.
	/// </summary>
	private long _creditTickets;

	public static ScoreManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new ScoreManager();
			}
			return _instance;
		}
	}

	public int LastScore
	{
		get { return _lastScore; }
		set { _lastScore = value; }
	}

	public float ScoreEventFactor
	{
		get { return _scoreEventFactor; }
		set { _scoreEventFactor = value; }
	}

	/// <summary>
	/// Instance is the only way to create the object, so the handlers are subscribed exactly once.
	/// </summary>
	private ScoreManager()
	{
		NetworkCommunication.OnAddedCreditSucceed += OnAddedCreditSucceed;
		NetworkCommunication.OnAddedCreditFailed += OnAddedCreditFailed;
	}

	private string CurrentGameId
	{
		get
		{
			GameInfo info = ExclusiveConstants.SINGLE_GAME_PLATFORM ? PlatformPanelManager.Instance.gameInfo : SceneManager.Instance.gameInfo;
			return info != null ? info.IdAsString : string.Empty;
		}
	}

	#region Queue
	public void QueueCredit(string gameId, string eventId)
	{
		string key = gameId + "|" + eventId;
		long count;
		// A new key leaves count at 0, so the first event stores 1; a second QueueCredit("12",
		// "X") makes "12|X" map to 2.
		_queue.TryGetValue(key, out count);
		_queue[key] = count + 1;
	}

	public void QueueCredit(string eventId, bool showTickets, bool ignoreBoosters)
	{
		QueueCredit(CurrentGameId, eventId);
		if (showTickets)
		{
			ForegroundManager.Instance.ingameUI.AddVisualTicketDisplay(GetTicketValue(eventId), ignoreBoosters);
		}
	}

	public void QueueGameTickets(string eventId, bool showTickets, bool ignoreBoosters)
	{
		QueueCredit(eventId, showTickets, ignoreBoosters);
	}

	public void QueueGameTickets(string eventId, Vector3 startPosition, bool showTickets, bool ignoreBoosters)
	{
		QueueCredit(CurrentGameId, eventId);
		if (showTickets)
		{
			ForegroundManager.Instance.ingameUI.AddVisualTicketDisplay(GetTicketValue(eventId), new Vector3[] { startPosition }, ignoreBoosters);
		}
	}

	public long GetQueuedScore(string gameId, string eventId)
	{
		long count;
		// A null event or an unqueued key gives 0; otherwise, for example, 3 events worth 10 each
		// give 30.
		if (eventId == null || !_queue.TryGetValue(gameId + "|" + eventId, out count))
		{
			return 0L;
		}
		return count * GetTicketValue(eventId);
	}

	public void ResetQueueCredit()
	{
		_queue.Clear();
		_countTickets = 0L;
	}

	public void SetCountTickets(long tickets)
	{
		_countTickets = tickets;
	}

	private long GetTicketValue(string eventId)
	{
		long value;
		if (TicketEvent.Events.TryGetValue(eventId, out value))
		{
			return value;
		}
		// Events missing from TicketEvent.Events count as 1 ticket.
		return 1L;
	}
	#endregion

	#region Submit
	/// Moves the queued events of the game into the offline cache and sends them.
	public void SubmitQueue()
	{
		if (OfflineCache.Instance.Data.QueueCredits == null)
		{
			OfflineCache.Instance.Data.QueueCredits = new List<string>();
		}

		// Entries made while no pot is known carry "void-pot".
		string potName = string.IsNullOrEmpty(Pots.Instance.CurrentPot.PotId) ? "void-pot" : Pots.Instance.CurrentPot.PotId;
		foreach (KeyValuePair<string, long> item in _queue)
		{
			string[] ids = item.Key.Split('|');
			string eventId = ids[1];
			// Entry layout: eventId|count|special event|pot|UTC ticks|gameId, e.g.
			// "X|2|…|void-pot|…|12".
			string entry = string.Join("|", new string[] {
				eventId, item.Value.ToString(), NetworkCommunication.Instance.GetSpecialEvent(eventId).ToString(),
				potName, DateTime.UtcNow.Ticks.ToString(), ids[0]
			});
			OfflineCache.Instance.Data.QueueCredits.Add(entry);
		}
		// Clearing here stops a later submit from caching the same events again.
		_queue.Clear();

		if (NetworkCommunication.Instance.isOnline && NetworkCommunication.Instance.registered)
		{
			// Saving before sending keeps the entries on disk even if no answer ever comes.
			OfflineCache.Instance.SaveSerializeOnly(Constants.FILENAME);
			SubmitLastQueue(true);
		}
		else
		{
			// The tickets are credited locally while offline; the entries stay cached for a later
			// send.
			AddOfflineTickets();
			OfflineCache.Instance.SaveSerializeOnly(Constants.FILENAME);
			RaiseAddCreditDone(false);
		}
	}

	/// Sends the credits left in the offline cache (online, or always when forced).
	public void SubmitLastQueue(bool force = false)
	{
		List<string> queued = OfflineCache.Instance.Data.QueueCredits;
		if (queued == null || queued.Count == 0 || _isSending || (!force && !NetworkCommunication.Instance.isOnline))
		{
			RaiseAddCreditDone(false);
			return;
		}

		_isSending = true;
		_sendingQueue = new List<string>(queued);
		// All cached entries go in one request, joined by '&'.
		NetworkCommunication.Instance.AddCredit(string.Join("&", queued.ToArray()));
	}

	public void AddCredit(string gameId, string eventId, int num, int slots = 0)
	{
		_isSending = true;
		// For example, an event worth 2500 with num 2 gives 5000 tickets to credit on success.
		_creditTickets = GetTicketValue(eventId) * num;
		NetworkCommunication.Instance.AddCredit(gameId, eventId, num, slots);
	}

	private void AddOfflineTickets()
	{
		if (_countTickets <= 0L)
		{
			return;
		}

		// Decrypt, add the counted tickets, then re-encrypt both cached totals.
		long drawPoints = Encryption.DecryptLong(Constants.UNIQUE_CODE, Constants.PASSCODE, OfflineCache.Instance.Data.DrawPoints) + _countTickets;
		long lifeTimePoints = Encryption.DecryptLong(Constants.UNIQUE_CODE, Constants.PASSCODE, OfflineCache.Instance.Data.LifeTimePoints) + _countTickets;
		OfflineCache.Instance.Data.DrawPoints = Encryption.Encrypt(Constants.UNIQUE_CODE, Constants.PASSCODE, drawPoints);
		OfflineCache.Instance.Data.LifeTimePoints = Encryption.Encrypt(Constants.UNIQUE_CODE, Constants.PASSCODE, lifeTimePoints);
		_countTickets = 0L;
	}

	private void OnAddedCreditSucceed(string gameName)
	{
		if (!_isSending)
		{
			return;
		}

		_isSending = false;
		if (_sendingQueue != null && OfflineCache.Instance.Data.QueueCredits != null)
		{
			// Only the snapshot's entries are removed; entries added during the send remain.
			OfflineCache.Instance.Data.QueueCredits.RemoveAll(_sendingQueue.Contains);
			OfflineCache.Instance.SaveSerializeOnly(Constants.FILENAME);
		}
		_sendingQueue = null;
		_countTickets = 0L;
		// The single-credit path returns without raising OnAddCreditDone.
		if (_creditTickets > 0L)
		{
			// a single credit (daily bonus, free stuff, a reward): the strip shows the tickets the server added;
			// it is not a round's submitted queue, so Gameover does not count the round's tickets again
			long drawPoints = Encryption.DecryptLong(Constants.UNIQUE_CODE, Constants.PASSCODE, PlayerProfile.DrawPoints) + _creditTickets;
			PlayerProfile.DrawPoints = Encryption.Encrypt(Constants.UNIQUE_CODE, Constants.PASSCODE, drawPoints);
			_creditTickets = 0L;
			ForegroundManager.Instance.stripPanel.UpdateTicketOnly(true);
			// the lifetime tickets and the level they reach, as the server now counts them
			NetworkCommunication.Instance.GetUserInfo();
			return;
		}
		RaiseAddCreditDone(true);
	}

	private void OnAddedCreditFailed()
	{
		if (!_isSending)
		{
			return;
		}

		_isSending = false;
		_sendingQueue = null;
		_creditTickets = 0L;
		// The entries stay cached, so the counted tickets go into the offline points instead.
		AddOfflineTickets();
		OfflineCache.Instance.SaveSerializeOnly(Constants.FILENAME);
		RaiseAddCreditDone(false);
	}

	private void RaiseAddCreditDone(bool isSendingData)
	{
		if (OnAddCreditDone != null)
		{
			OnAddCreditDone(isSendingData);
		}
	}
	#endregion
}
