/*
 * Drives the in-game top strip: it picks one of two button-bar variants, animates the strip open
 * and closed, and forwards ticket, level, mask and draw-message calls to the chosen
 * `StripBtnOnline`. When user info arrives from `NetworkCommunication`, it copies that data into
 * `PlayerProfile`. It then resolves referral bonuses, sending one referral request per installed
 * friend and totalling the replies. Finally it refreshes the connection state and raises its
 * static events. When the user-info request fails, `SetPlayerOffline` rebuilds the profile from
 * `OfflineCache` and follows the same refresh path through `UpdateConnection`.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using LanlaTix;
using UnityEngine;
using UnityEngine.Analytics;
using TALNETRO;

/// <summary>
/// Requires an Animator whose "Open" bool drives the transitions, and whose base layer has states
/// named "Closed" and "Stay".
/// </summary>
[RequireComponent(typeof(Animator))]
public class StripPanel : MonoBehaviour {
	// Public Variables
	public delegate void OnUpdateDailyBonus ();
	/// <summary>
	/// These static events are raised from `UpdateProfile` after profile data changes; the vortex
	/// event fires only while that panel is the current one.
	/// </summary>
	public static event OnUpdateDailyBonus onUpdateDailyBonus;
	public delegate void OnUpdateDailyButton ();
	public static event OnUpdateDailyButton onUpdateDailyButton;
	public delegate void OnUpdateCharityButton ();
	public static event OnUpdateCharityButton onUpdateCharityButton;
	public delegate void OnUpdateCash (bool success);
	/// <summary>
	/// Raised with true after user info is applied, and with false after the offline fallback has
	/// run.
	/// </summary>
	public static event OnUpdateCash onUpdateCash;
	public delegate void OnUpdateTalnetroVortex ();
	public static event OnUpdateTalnetroVortex onUpdateTalnetroVortex;

	public GameObject OnlineCharity;
	public GameObject OnlineRegular;
	/// <summary>
	/// Static so it outlives any single strip instance; set once by `UpdateProfile` or
	/// `SetPlayerOffline` and never cleared here.
	/// </summary>
	static bool _firstUpdateProfile;
	public static bool firstUpdateProfile { get { return _firstUpdateProfile;} }
	public bool isReady { get { return _isReady; } }
	public string dailyCountdown { get { return _dailyCountdown; } }
	public StripBtnOnline Online { get {return _online; } }

	// Private Variables
	StripBtnOnline _online;
	string _dailyCountdown = string.Empty;
	Animator _animator;
	bool _isOnline;
	bool _isFirstTime;
	bool _isReady;
	int _openParameterId;
	UserInfo _userData;
	Action _callback;
	/// <summary>
	/// Referral tickets shown in the last `ShowRefTickets` call; `SetPlayerData` subtracts them
	/// from the server credit before storing draw points.
	/// </summary>
	long _refTickets;
	/// <summary>
	/// Set when a ticket refresh is requested while the button bar is missing or inactive; `Update`
	/// replays it once the bar is active.
	/// </summary>
	bool _updateTicketNeeded;
	/// <summary>
	/// Number of referral requests still to be sent by `WaitForReferral`; it counts down from the
	/// friend count to zero.
	/// </summary>
	int _friendsInstallUpdate;
	/// <summary>
	/// `_count` starts as the number of friends, and `_failedCount` counts the failed referral
	/// replies; their difference is the number of referrals credited.
	/// </summary>
	int _count;
	long _people;
	long _tickets;
	int _failedCount = 0;
	/// <summary>
	/// Handle of the running `WaitForCountdown` coroutine, kept so that a new request can stop the
	/// old one first.
	/// </summary>
	IEnumerator _countdown;

	/// <summary>
	/// Subscribes only while enabled, so user-info replies that arrive while the strip is disabled
	/// are not handled by this instance.
	/// </summary>
	void OnEnable () {
		NetworkCommunication.OnUserInfoSucceed += HandleOnUserInfoSucceed;
		NetworkCommunication.OnUserInfoFailed += HandleOnUserInfoFailed;
	}

	void OnDisable () {
		// Drops any pending close callback, so that callback cannot run after the object is
		// re-enabled.
		_callback = null;
		NetworkCommunication.OnUserInfoSucceed -= HandleOnUserInfoSucceed;
		NetworkCommunication.OnUserInfoFailed -= HandleOnUserInfoFailed;
	}

	void OnDestroy () {
	}

	/// <summary>
	/// Keeps exactly one of the two bar variants, chosen by `HAS_CHARITY`, and destroys the other.
	/// If the kept object has no `StripBtnOnline`, `_online` stays null, which is why every
	/// forwarding method below checks it.
	/// </summary>
	void Awake () {
		if (Constants.HAS_CHARITY) {
			OnlineCharity.gameObject.SetActive (true);
			_online = OnlineCharity.GetComponent<StripBtnOnline> ();
			OnlineRegular.gameObject.SetActive (false);
			Destroy (OnlineRegular);
		} else {
			OnlineRegular.gameObject.SetActive (true);
			_online = OnlineRegular.GetComponent<StripBtnOnline> ();
			OnlineCharity.gameObject.SetActive (false);
			Destroy (OnlineCharity);
		}
	}

	/// <summary>
	/// Catches up on a deferred ticket refresh on the first frame the bar is active, and then
	/// clears the flag so it runs only once.
	/// </summary>
	void Update () {
		if (_updateTicketNeeded && _online != null && _online.isActiveAndEnabled) {
			UpdateTicketOnly (true);
			_updateTicketNeeded = false;
		}
	}

	/// <summary>
	/// Called lazily by the show and hide methods, so the animator and the hashed "Open" id are
	/// ready before the first transition.
	/// </summary>
	public void Init () {
		if (_animator == null) {
			_animator = GetComponent<Animator> ();
		}
		_openParameterId = Animator.StringToHash ("Open");
	}

	public void UpdateIcon () {
		if (_isOnline) {
			if (_online == null) {
				return;
			}
			_online.UpdateIcon ();
		}
	}

	public void ResetValue () {
		if (_online == null) {
			return;
		}
		_online.ResetValue ();
	}

	public void ResetTime () {
		if (_online == null) {
			return;
		}
		_online.ResetTime ();
	}

	/// <summary>
	/// Returns the world position of the masked element for the tutorial overlay; a null bar or an
	/// unlisted mask yields `Vector3.zero`.
	/// </summary>
	public Vector3 ShowMasking (TUTORIAL_MASK mask) {
		Vector3 pos = Vector3.zero;
		if (_online == null) {
			return pos;
		}
		switch (mask) {
		case TUTORIAL_MASK.TICKET:
			pos = _online.MaskTicket ();
			break;
		case TUTORIAL_MASK.CHARITY:
			pos = _online.MaskCharityPot ();
			break;
		case TUTORIAL_MASK.POT:
			pos = _online.MaskPrizePot ();
			break;
		case TUTORIAL_MASK.CHARITY_BTN:
			pos = _online.MaskCharityBtn ();
			break;
		case TUTORIAL_MASK.WINRS_BTN:
			pos = _online.MaskTalnetroBtn ();
			break;
		case TUTORIAL_MASK.HOME_BTN:
			pos = _online.MaskHomeBtn ();
			break;
		case TUTORIAL_MASK.BANK_BTN:
			pos = _online.MaskBankBtn ();
			break;
		// Any other mask value masks the whole bar and leaves the position at zero.
		default:
			_online.MaskAll ();
			break;
		}
		return pos;
	}

	/// <summary>
	/// Reactivates the bar first, because a tutorial may have hidden it, and `UnMask` is then
	/// called on an active object.
	/// </summary>
	public void UnMasking () {
		if (_online == null) {
			return;
		}
		if (!_online.gameObject.activeSelf) {
			_online.gameObject.SetActive (true);
		}
		_online.UnMask ();
	}

	/// <summary>
	/// Opens only for panels that want the strip. It reopens either when the animator is in
	/// "Closed", or when a CanvasGroup still shows it partly faded (alpha below 1).
	/// </summary>
	public void CheckPanel (Panel panel, bool isOpen) {
		if (isOpen) {
			if (panel.isShowStripPanel) {
				gameObject.SetActive (true);
				if (_animator == null) {
					Init ();
				}

				if (_animator != null) {
					if (_animator.GetCurrentAnimatorStateInfo (0).IsName ("Closed")) {
						OpenPanel ();
					} else if (gameObject.GetComponent<CanvasGroup> () != null) {
						if (gameObject.GetComponent<CanvasGroup> ().alpha < 1) {
							OpenPanel ();
						}
					}
				}
			}
		} else {
			if (_animator == null) {
				Init ();
			}
			if (_animator != null) {

				// On close, an inactive strip is left alone. A strip already in "Closed" is simply
				// deactivated, and otherwise the close animation runs first.
				if (gameObject.activeSelf) {
					if (!_animator.GetCurrentAnimatorStateInfo (0).IsName ("Closed")) {
						ClosePanel ();
					} else {
						gameObject.SetActive (false);
					}
				}
			} else {
				gameObject.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Unlike `CheckPanel`, this ignores the panel's strip flag and stores `callback`; the callback
	/// runs only when a close finishes in `WaitForClose`, and a later call replaces it.
	/// </summary>
	public void ShowAndHidePanel (bool isOpen, Action callback = null) {
		_callback = callback;
		if (isOpen) {
			gameObject.SetActive (true);
			if (_animator == null) {
				Init ();
			}
			if (_animator != null) {
				if (_animator.GetCurrentAnimatorStateInfo (0).IsName ("Closed")) {
					OpenPanel ();
				}
			}
		} else {
			if (_animator == null) {
				Init ();
			}
			if (_animator != null) {

				if (!_animator.GetCurrentAnimatorStateInfo (0).IsName ("Closed")) {
					ClosePanel ();
				} else {
					gameObject.SetActive (false);
				}
			} else {
				gameObject.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Refreshes the bar for a new connection state. It does nothing in slot scenes, or while the
	/// animator exists with "Open" false, because the strip is closed or closing.
	/// </summary>
	public void UpdateConnection (bool isConnect) {
		if ((ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.IsSlot) || (!ExclusiveConstants.SINGLE_GAME_PLATFORM && SceneManager.Instance.IsSlot)) {
			return;
		}

		if (_animator != null && !_animator.GetBool (_openParameterId)) {
			return;
		}

		// True only for an offline-to-online change. For example, if `_isOnline` was false and
		// `isConnect` is true, this is true; online to online gives false.
		bool wasOffline = !_isOnline && isConnect;
		_isOnline = isConnect;

		PlatformDebugConsole.Print("UpdateConnection PlayerProfile.Name = " + PlayerProfile.Name);
		// With no profile name yet, the player data has not been applied, so this takes the
		// first-play readiness path instead of refreshing the bar.
		if (PlayerProfile.Name == null) {
			OnReady ();
		} else {
			if (_online != null) {
				_online.UpdateStripPanel ();
			}

			if (_isOnline) {
				PlatformDebugConsole.Print("_isOnline = " + _isOnline);
				// Without usable pots, it fetches them again. Otherwise, countdown and average
				// ticket data are fetched only on a reconnect after the first update, since the
				// first update already has fresh data.
				if (!Pots.Instance.AllowDraws || Pots.Instance.CurrentPot.PotId == null) {
					NetworkCommunication.Instance.GetActivePots ();
				} else {
					if (!_isFirstTime && wasOffline) {
						NetworkCommunication.Instance.GetCurrentCountDown ();
						NetworkCommunication.Instance.GetAverageTicketAmt ();
					}
				}
			}

			if (_isFirstTime) {
				_isFirstTime = false;
			}

			ForegroundManager.Instance.HideLoader ();
		}
	}

	/// <summary>
	/// Marks the strip online and fully initialises the bar, without the slot and open-state checks
	/// in `UpdateConnection`.
	/// </summary>
	public void UpdateWithInit () {
		_isOnline = true;

		if (_online == null) {
			return;
		}

		_online.InitStripPanel ();
		ForegroundManager.Instance.HideLoader ();
	}

	public void AddVisualTicketDisplayNoParticle (long amt, bool ignoreBoosters = false) {
		if (_online == null) {
			return;
		}

		_online.AddVisualTicketDisplayNoParticle (amt, ignoreBoosters);
	}

	public void AddVisualTicketDisplay (long amt, bool ignoreBoosters = false) {
		if (_online == null) {
			return;
		}

		_online.AddVisualTicketDisplay (amt, ignoreBoosters);
	}

	public void UpdateLevelBar () {
		if (_online == null) {
			return;
		}

		_online.UpdateLevelOnly ();
	}

	/// <summary>
	/// When the bar is null or inactive, the refresh is not dropped; it is flagged for `Update`,
	/// which later replays it with animation.
	/// </summary>
	public void UpdateTicketOnly (bool isShowAnimation = true) {
		if (_online == null || !_online.isActiveAndEnabled) {
			_updateTicketNeeded = true;
		} else {
			_online.UpdateTicket (isShowAnimation);
		}
	}

	public void UpdateOnlineBar () {
		if (_online == null) {
			return;
		}

		_online.UpdateStripPanel ();
	}

	public void ShowDrawMessage () {
		if (_online == null) {
			return;
		}

		if (_isOnline) {
			_online.ShowDrawMessage ();
		}
	}

	public void HideDrawMessage () {
		if (_online == null) {
			return;
		}

		if (_isOnline) {
			_online.HideMessage ();
		}
	}

	public void ReduceTicket (float percent) {
		if (_online == null) {
			return;
		}

		if (_isOnline) {
			_online.ReduceTicket (percent);
		}
	}

	/// <summary>
	/// Sets "Open", and `TimeManager` calls `OnReady` once the animator reaches "Stay".
	/// </summary>
	void OpenPanel () {
		if (_animator != null) {
			_animator.SetBool (_openParameterId, true);
			TimeManager.Instance.AnimatorDelayed (_animator, "Stay", OnReady);
		}
	}

	/// <summary>
	/// Clears `_isReady` at once, so callers see the strip as not ready for the whole closing
	/// animation.
	/// </summary>
	void ClosePanel () {
		if (gameObject.activeSelf) {
			if (_animator != null) {
				_animator.SetBool (_openParameterId, false);
			}

			_isReady = false;
			StartCoroutine (WaitForClose ());
		}
	}

	/// <summary>
	/// Polls each frame until the "Closed" state is reached outside a transition. The loop also
	/// stops early if "Open" is set true again, meaning a reopen cancelled the close.
	/// </summary>
	IEnumerator WaitForClose () {
		bool closedStateReached = false;
		bool wantToClose = true;
		while (!closedStateReached && wantToClose) {
			if (!_animator.IsInTransition (0)) {
				closedStateReached = _animator.GetCurrentAnimatorStateInfo (0).IsName ("Closed");
			}

			wantToClose = !_animator.GetBool (_openParameterId);
			yield return new WaitForEndOfFrame ();
		}

		// The stored callback runs whether the close finished or was cancelled by a reopen.
		if (_callback != null) {
			_callback ();
		}

		// Deactivates only when the close was not cancelled, so a reopened strip stays visible.
		if (wantToClose) {
			gameObject.SetActive (false);
		}

		// Turns the booster particles back on, which `OnReady` had turned off, unless a load is in
		// progress or the in-game UI is hidden.
		if (!ForegroundManager.Instance.isLoading) {
			if (ForegroundManager.Instance.ingameUI.gameObject.activeSelf) {
				ForegroundManager.Instance.ingameUI.ToggleBoosterParticle (true);
			}
		}
	}

	/// <summary>
	/// Runs once the strip is fully open. On a first play, it either finishes the tutorial profile
	/// update or requests the user start data, then marks the strip ready.
	/// </summary>
	void OnReady () {
		if (Constants.IS_FIRST_PLAY) {
			_isFirstTime = true;
			if (Constants.IS_FIRST_TIME_TUTORIAL && PlayerProfile.Name != null) {
				Constants.IS_FIRST_PLAY = false;
				UpdateProfile ();
				ForegroundManager.Instance.HideLoader ();
			} else {
				// The static flag makes sure the start request is sent only once per run, even if
				// the strip opens several times.
				if (!Constants.IS_SEND_CACHE_DATA) {
					Constants.IS_SEND_CACHE_DATA = true;
					NetworkCommunication.Instance.GetUserStart ();
				}

			}
		}

		ForegroundManager.Instance.ingameUI.ToggleBoosterParticle (false);

		_isReady = true;
	}

	/// <summary>
	/// On a failed user-info request, the first-play state is cleared before the profile is rebuilt
	/// from the offline cache.
	/// </summary>
	void HandleOnUserInfoFailed () {
		Constants.IS_FIRST_PLAY = false;
		SetPlayerOffline ();
		if (onUpdateCash != null) {
			onUpdateCash(false);
		}
	}

	/// <summary>
	/// Stores the data first, because `ShowReferralTicket` goes on to `SetPlayerData`, which reads
	/// `_userData`.
	/// </summary>
	void HandleOnUserInfoSucceed (UserInfo userInfo, UserRefInfo userRefInfo, UserDailyInfo userDailyInfo) {
		SetUserData (userInfo, userRefInfo, userDailyInfo);
		Constants.IS_FIRST_PLAY = false;
		ShowReferralTicket (PlayerProfile.userRefInfo);
		if (onUpdateCash != null) {
			onUpdateCash (true);
		}
	}

	/// <summary>
	/// Returns true when server values should replace the local ones. That is the case when no
	/// credits are queued locally, or when the server's current or lifetime credit is higher than
	/// the decrypted cache. Example: with queued credits, a cached value of 500 and a server value
	/// of 600 give true. A server value of 400 with `lifeTimeTicket` at -1 gives false.
	/// </summary>
	public bool CheckTicketSync (long currentTicket, long lifeTimeTicket = -1L) {
		bool update = false;
		if (OfflineCache.Instance.Data.QueueCredits != null && OfflineCache.Instance.Data.QueueCredits.Count > 0) {
			long currentCredit = Encryption.DecryptLong (Constants.UNIQUE_CODE, Constants.PASSCODE, OfflineCache.Instance.Data.DrawPoints);
			if (currentTicket > currentCredit) {
				update = true;
			} else if (lifeTimeTicket > -1L) {
				long ltCredit = Encryption.DecryptLong (Constants.UNIQUE_CODE, Constants.PASSCODE, OfflineCache.Instance.Data.LifeTimePoints);
				if (lifeTimeTicket > ltCredit) {
					update = true;
				}
			}
		} else {
			// With nothing queued offline, the server is taken as up to date.
			update = true;
		}
		return update;
	}

	/// <summary>
	/// Rebuilds `PlayerProfile`, pots, the countdown, challenges and the active booster from
	/// `OfflineCache`, then refreshes the strip as if the data were online.
	/// </summary>
	public void SetPlayerOffline () {
		PlayerProfile.refUsed = true;
		// Placeholder referral and daily info are created only when none exists, keeping the
		// cached personal code and the current user id; -1 marks the counts as unknown.
		if (PlayerProfile.userRefInfo.personalRefCode == string.Empty) {
			PlayerProfile.userRefInfo = new UserRefInfo (string.Empty, string.Empty, string.Empty, string.Empty, OfflineCache.Instance.Data.PersonalCode, -1L, -1L);
		}
		if (PlayerProfile.userDailyInfo.userId == string.Empty) {
			PlayerProfile.userDailyInfo = new UserDailyInfo (string.Empty, string.Empty, NetworkCommunication.Instance.userId, true, -1, -1);
		}
		PlayerProfile.Name = OfflineCache.Instance.Data.Name;
		PlayerProfile.FirstName = OfflineCache.Instance.Data.FName;
		PlayerProfile.LastName = OfflineCache.Instance.Data.LName;
		PlayerProfile.FbId = OfflineCache.Instance.Data.FbId;
		PlayerProfile.BankTickets = OfflineCache.Instance.Data.BankTickets;

		LevelInfo levelInfo;
		levelInfo = new LevelInfo ();
		levelInfo.StartXp = OfflineCache.Instance.Data.StartXp;
		levelInfo.EndXp = OfflineCache.Instance.Data.EndXp;
		levelInfo.Number = OfflineCache.Instance.Data.Lv;
		// The cached level is stored encrypted, so it is decrypted before the level-up check and
		// the display name.
		long level = Encryption.DecryptLong (Constants.UNIQUE_CODE, Constants.PASSCODE, levelInfo.Number);
		PlayerProfile.CheckForLevelUp (level);
		PlayerProfile.Level = levelInfo;
		PlayerProfile.DrawPoints = OfflineCache.Instance.Data.DrawPoints;
		PlayerProfile.LifeTimePoints = OfflineCache.Instance.Data.LifeTimePoints;
		PlayerProfile.LevelName = level.ToString ();
		Pots.Instance.AllowDraws = true;
		Pots.Instance.AllPots = OfflineCache.Instance.Data.PotManager.AllPots;
		Pots.Instance.AvgTicket = OfflineCache.Instance.Data.PotManager.AvgTicket;
		Constants.IS_ANNOUNCEMENT = OfflineCache.Instance.Data.IsAnnouncement;
		// The cached countdown goes to the announcement timer or the draw timer depending on the
		// announcement flag. The other timer is set to -1, which `WaitForCountdown` treats as not
		// set; a cached value of -1 leaves both timers untouched.
		if (OfflineCache.Instance.Data.IsAnnouncement) {
			if (OfflineCache.Instance.GetCountDownTime () > -1) {
				Constants.TIME_TO_DRAW.timeLeftInSecondsToAnnouncement = OfflineCache.Instance.GetCountDownTime ();
				Constants.TIME_TO_DRAW.timeLeftInSeconds = -1;
			}
		} else {
			if (OfflineCache.Instance.GetCountDownTime () > -1) {
				Constants.TIME_TO_DRAW.timeLeftInSecondsToAnnouncement = -1;
				Constants.TIME_TO_DRAW.timeLeftInSeconds = OfflineCache.Instance.GetCountDownTime ();
			}
		}

		// Merges the exclusive ticket events into the shared table, skipping keys already present,
		// so repeated calls add no duplicates.
		foreach (var item in ExclusiveTicketEvent.Events) {
			if (!TicketEvent.Events.ContainsKey (item.Key)) {
				TicketEvent.Events.Add (item.Key, item.Value);
			}
		}
		if (ExclusiveConstants.SINGLE_GAME_PLATFORM) {
			PlatformPanelManager.Instance.SetChallenge (OfflineCache.Instance.Data.Challenges);
		} else {
			SceneManager.Instance.SetChallenge (OfflineCache.Instance.Data.Challenges);
		}
		BoosterManager.Instance.ActiveBooster = OfflineCache.Instance.Data.ActiveBooster;
		// Remembers the cached booster type in prefs, unless it is NONE.
		if (BoosterManager.Instance.ActiveBooster != null) {
			if ((BoosterData.BoosterType)BoosterManager.Instance.ActiveBooster.Type != BoosterData.BoosterType.NONE) {
				PlayerPrefs.SetInt ("BigTimeOfflineBoosterCache", (int)BoosterManager.Instance.ActiveBooster.Type);
			}
		}

		// On the game-over panel, that panel is refreshed directly; elsewhere, the usual
		// connection refresh runs.
		if (PanelManager.Instance.type == PANEL.GAMEOVER) {
			((Gameover)PanelManager.Instance.currentPanel).UpdateGameover (true);
		} else {
			UpdateConnection (NetworkCommunication.Instance.isOnline);
		}
		if (!_firstUpdateProfile) {
			_firstUpdateProfile = true;
		}
	}

	/// <summary>
	/// Passes real referral counts only when a referral code exists and both counts are positive;
	/// otherwise it passes zeros, which leads to the plain `SetPlayer` path.
	/// </summary>
	public void ShowReferralTicket (UserRefInfo refInfo) {
		if (refInfo.refCode != string.Empty && refInfo.howManyPeople > 0L && refInfo.howManyTickets > 0L) {
			CheckFacebookInviteFriend (refInfo.howManyPeople, refInfo.howManyTickets);
		} else {
			CheckFacebookInviteFriend (0L, 0L);
		}
	}

	/// <summary>
	/// For players flagged as Facebook users, it first looks up installed friends and sends a
	/// referral request for each one; with no friends or no flag, the tickets are shown directly.
	/// </summary>
	void CheckFacebookInviteFriend (long people, long tickets) {
		if (PlayerPrefs.GetInt ("BigTimeFacebookUser", 0) == 1) {
			FacebookManager.Instance.CheckInstalledFriends ((string[] fbids) => {
				if (fbids != null && fbids.Length > 0) {
					TimeManager.Instance.AddTimer (WaitForReferral (fbids, people, tickets));
				} else {
					ShowRefTickets (people, tickets);
				}
			});
		} else {
			ShowRefTickets (people, tickets);
		}
	}

	/// <summary>
	/// Resets the shared counters and subscribes the handler, then sends one referral request per
	/// friend, from the last friend to the first, two seconds apart.
	/// </summary>
	IEnumerator WaitForReferral (string[] fbids, long people, long tickets) {
		_count = fbids.Length;
		_failedCount = 0;
		_tickets = tickets;
		_people = people;
		_friendsInstallUpdate = fbids.Length;
		NetworkCommunication.OnEnterRefCode += HandleOnEnterRefCode;
		while (_friendsInstallUpdate > 0) {
			_friendsInstallUpdate--;
			NetworkCommunication.Instance.EnterReferralCode (PlayerProfile.userRefInfo.personalRefCode.ToLower (), fbids [_friendsInstallUpdate]);
			yield return new WaitForSeconds (2f);
		}
	}

	/// <summary>
	/// Each reply records success in prefs. Totals are settled on the first reply that arrives
	/// after the last request has been sent; the handler then unsubscribes and credits the
	/// successful referrals.
	/// </summary>
	void HandleOnEnterRefCode (bool success) {
		if (success) {
			PlayerPrefs.SetInt ("urcc", 1);
			string urccstr = Encryption.Encrypt (Constants.UNIQUE_CODE, Constants.PASSCODE, 1);
			PlayerPrefs.SetString ("urccstr", urccstr);

			if (_friendsInstallUpdate <= 0) {
				NetworkCommunication.OnEnterRefCode -= HandleOnEnterRefCode;
				// Example: 3 friends with 1 failure and `_people` 2 gives `_count` 2,
				// `peopleCount` 4 and `fbTickets` 2 × `INVITE_TICKET_AMOUNT`.
				_count -= _failedCount;
				long peopleCount = _people + _count;
				long fbTickets = (long)_count * (long)Constants.INVITE_TICKET_AMOUNT;
				NetworkCommunication.Instance.AddCredit ("Referral", "user_referral", _count);
				ShowRefTickets (peopleCount, _tickets, fbTickets);
			}
		} else {
			_failedCount++;
			if (_friendsInstallUpdate <= 0) {
				NetworkCommunication.OnEnterRefCode -= HandleOnEnterRefCode;
				_count -= _failedCount;
				// If every request failed, no credit is added and the zero-people path shows the
				// player without a bonus popup.
				if (_count > 0) {
					long peopleCount = _people + _count;
					long fbTickets = (long)_count * (long)Constants.INVITE_TICKET_AMOUNT;
					NetworkCommunication.Instance.AddCredit ("Referral", "user_referral", _count);
					ShowRefTickets (peopleCount, _tickets, fbTickets);
				} else {
					ShowRefTickets (0, _tickets);
				}
			}
		}
	}

	/// <summary>
	/// With people greater than zero, it applies the data and opens the bonus popup. On confirm,
	/// the earned tickets are animated, the invite status panel is shown, and user info is
	/// requested again.
	/// </summary>
	void ShowRefTickets (long people, long tickets, long fbTickets = 0) {
		_refTickets = tickets;
		if (people > 0L) {
			SetRefPlayer (_userData);
			long earnedTickets = tickets + fbTickets;
			// Cash is `CashConstantAmount` times people, formatted to two decimals; for example,
			// 0.5 × 4 gives "2.00".
			string cashValue = string.Format ("{0:0.00}", (Constants.CASH_DATA.CashConstantAmount * people));
			string[] sentences = { 
				"<color=#ffcc00>", people.AddCommas (), "</color>",
				"<color=#ffcc00>", earnedTickets.AddCommas (), cashValue, "</color>"
			};
			// `earnedTickets` adds the server referral tickets and the Facebook invite tickets,
			// for example 100 + 50 = 150. The popup gets these numbers both raw and as coloured
			// text.
			ForegroundManager.Instance.OpenPopupSpecial (POPUP.REF_BONUS, Constants.GetSpecialInfo ("ref_bonus"), new long[]{ people, earnedTickets }, sentences, (string data) => {
				if ((ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == SCENE.GAME) || (!ExclusiveConstants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene == SCENE.GAME)) {
					AddVisualTicketDisplay (earnedTickets, true);
				} else {
					AddVisualTicketDisplayNoParticle (earnedTickets, true);
				}

				if ((ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == SCENE.MAIN) || (!ExclusiveConstants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene == SCENE.MAIN)) {
					if (PanelManager.Instance.type != PANEL.INVITE_STATUS) {
						PanelManager.Instance.OpenPanel (PANEL.INVITE_STATUS);
					}
				} else {
					if (ExclusiveConstants.SINGLE_GAME_PLATFORM) {
						PlatformPanelManager.Instance.SwitchScene (SCENE.MAIN, PANEL.INVITE_STATUS);
					} else {
						SceneManager.Instance.SwitchScene (SCENE.MAIN, PANEL.INVITE_STATUS);
					}
				}

				NetworkCommunication.Instance.GetUserInfo ();
			}
			);
		} else {
			SetPlayer (_userData);
		}
	}

	/// <summary>
	/// Must run before `ShowRefTickets`, since `SetPlayerData` reads `_userData`; the stored
	/// multiplier is one less than the weekly multiplier, so 3 is saved as 2.
	/// </summary>
	public void SetUserData (UserInfo userInfo, UserRefInfo userRefInfo, UserDailyInfo userDailyInfo) {
		_userData = userInfo;
		PlayerProfile.refUsed = _userData.refUsed;
		PlayerProfile.userRefInfo = userRefInfo;
		PlayerProfile.userDailyInfo = userDailyInfo;
		PlayerPrefs.SetInt ("BigTimeDailyBonusMultiply", PlayerProfile.userDailyInfo.weeklyMultiplier - 1);
	}

	/// <summary>
	/// Returns early for an empty user id. Otherwise it copies the server profile into
	/// `PlayerProfile`, encrypting the ticket and level values, and saves the offline cache.
	/// </summary>
	public void SetPlayerData (UserInfo data) {
		PlatformDebugConsole.Print(" **** ROBIN SetPlayerData");

		if (data.userId == string.Empty) {
			return;
		}
		PlatformDebugConsole.Print(" **** ROBIN set name " + data.name + " " + data.lastName);
		PlayerProfile.Name = data.name + " " + data.lastName;
		PlayerProfile.FirstName = data.name;
		PlayerProfile.LastName = data.lastName;
		PlayerProfile.FbId = data.fbId;
		PlayerProfile.profileImage = data.profileImage;
		PlayerProfile.IsDailyViewed = data.dailyDealViewed;
		PlayerProfile.IsTutorialViewed = data.tutorialViewed;
		PlayerProfile.DailyResetTime = data.dailyDealResetTime;

		PlayerProfile.IsDrawViewed = data.drawViewed;
		PlayerProfile.CharityID = data.charity;
		PlayerProfile.LastDrawCredit = Encryption.Encrypt (Constants.UNIQUE_CODE, Constants.PASSCODE, data.lastDrawCredit);
		PlayerProfile.Email = data.email;
		string cashEmail = PlayerProfile.Email;
		if (!string.IsNullOrEmpty (data.cashEmail)) {
			cashEmail = data.cashEmail;
		}
		Constants.CASH_DATA = new CashData (data.cashBalance, data.cashedoutBalance, data.pendingBalance, data.cashConAmt, cashEmail, 0f, data.cashConTkt);
		PlayerProfile.Birthday = data.birthDate;
		PlayerProfile.Gender = data.gender;
		PlayerProfile.BankTickets = Encryption.Encrypt (Constants.UNIQUE_CODE, Constants.PASSCODE, data.bankCredit);

		// Server level and credit values are used only when `CheckTicketSync` agrees; otherwise
		// the cached values stay authoritative.
		if (CheckTicketSync (data.currentCredit, data.lifetimeCredit)) {
			long currLevel = Convert.ToInt64 (data.level);
			LevelInfo levelInfo;
			levelInfo = new LevelInfo ();
			levelInfo.Number = Encryption.Encrypt (Constants.UNIQUE_CODE, Constants.PASSCODE, currLevel);
			levelInfo.StartXp = Encryption.Encrypt (Constants.UNIQUE_CODE, Constants.PASSCODE, data.minLevel);
			levelInfo.EndXp = Encryption.Encrypt (Constants.UNIQUE_CODE, Constants.PASSCODE, data.maxLevel);

			PlayerProfile.CheckForLevelUp (currLevel);
			PlayerProfile.Level = levelInfo;

			// Draw points exclude the referral tickets just shown, because those are added
			// visually from the popup. Example: a server credit of 1000 with `_refTickets` 200
			// stores 800. They are not changed while on game over.
			if (PanelManager.Instance.type != PANEL.GAMEOVER) {
				PlayerProfile.DrawPoints = Encryption.Encrypt (Constants.UNIQUE_CODE, Constants.PASSCODE, (data.currentCredit - _refTickets));
			}
			if (PanelManager.Instance.type != PANEL.GAMEOVER) {
				// Lifetime points are skipped only outside game over, while the current game's id
				// contains "slot".
				if ((ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.gameInfo != null) || (!ExclusiveConstants.SINGLE_GAME_PLATFORM && SceneManager.Instance.gameInfo != null)) {
					if ((ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.gameInfo.IdAsString.ToLower ().IndexOf ("slot") == -1) || (!ExclusiveConstants.SINGLE_GAME_PLATFORM && SceneManager.Instance.gameInfo.Id.ToString ().ToLower ().IndexOf ("slot") == -1)) {
						PlayerProfile.LifeTimePoints = Encryption.Encrypt (Constants.UNIQUE_CODE, Constants.PASSCODE, data.lifetimeCredit);
					}
				} else {
					PlayerProfile.LifeTimePoints = Encryption.Encrypt (Constants.UNIQUE_CODE, Constants.PASSCODE, data.lifetimeCredit);
				}
			} else {
				PlayerProfile.LifeTimePoints = Encryption.Encrypt (Constants.UNIQUE_CODE, Constants.PASSCODE, data.lifetimeCredit);
			}
			PlayerProfile.LevelName = currLevel.ToString ();
		} else {
			LevelInfo levelInfo;
			levelInfo = new LevelInfo ();
			levelInfo.Number = OfflineCache.Instance.Data.Lv;
			levelInfo.StartXp = OfflineCache.Instance.Data.StartXp;
			levelInfo.EndXp = OfflineCache.Instance.Data.EndXp;
			long level = Encryption.DecryptLong (Constants.UNIQUE_CODE, Constants.PASSCODE, levelInfo.Number);
			PlayerProfile.CheckForLevelUp (level);
			PlayerProfile.Level = levelInfo;
			PlayerProfile.DrawPoints = OfflineCache.Instance.Data.DrawPoints;
			PlayerProfile.LifeTimePoints = OfflineCache.Instance.Data.LifeTimePoints;
			PlayerProfile.LevelName = level.ToString ();
			long multiplier;
			// With cached values kept, the ticket counter is set to 100 or 50 depending on whether
			// the booster influence is above 1.
			if (BoosterManager.Instance.Influence > 1) {
				multiplier = 100L;
			} else {
				multiplier = 50L;
			}
			ScoreManager.Instance.SetCountTickets(multiplier);
		}

		// Saved here so that the cache reflects whatever `PlayerProfile` values were applied
		// above.
		OfflineCache.Instance.Save (Constants.FILENAME);

		if (!PlayerProfile.IsCharity) {
			PlayerPrefs.SetString ("BigTimeCharitySupport", string.Empty);
		}

		//Analytics part
		DateTime birthday = DateTime.UtcNow;
		bool hasBirthday = false;
		if (DateTime.TryParseExact (PlayerProfile.Birthday, "yyyy-MM-dd", CultureInfo.InvariantCulture,
			    DateTimeStyles.None, out birthday)) {
			hasBirthday = true;
		}

		// Analytics gender and birth year are sent only once per install; a prefs flag records
		// that this was done.
		bool hasSetUnity = PlayerPrefs.GetInt ("BigTimeHasSetUnityAnalytics", 0) == 0 ? false : true;
		if (!hasSetUnity) {
			if (PlayerProfile.Gender) {
				Analytics.SetUserGender (Gender.Female);
			} else {
				Analytics.SetUserGender (Gender.Unknown);
			}

			if (hasBirthday) {
				Analytics.SetUserBirthYear (birthday.Year);
			}

			PlayerPrefs.SetInt ("BigTimeHasSetUnityAnalytics", 1);
		}

		//Kiip
		if (!string.IsNullOrEmpty (PlayerProfile.Email)) {
			Kiip.instance.email = PlayerProfile.Email;
		}
		if (hasBirthday) {
			Kiip.instance.birthday = birthday;
		}
		if (PlayerProfile.Gender) {
			Kiip.instance.gender = "Female";
		}

		Kiip.instance.interfaceOrientation = DeviceOrientation.Portrait;
		Kiip.instance.shouldAutoRotate = false;

		// Marks player data as applied, for code that waits on this flag.
		Constants.PLAYER_DATA_SET = true;
		PlatformDebugConsole.Print(" **** ROBIN set tickets " + Encryption.DecryptLong(Constants.UNIQUE_CODE, Constants.PASSCODE, PlayerProfile.DrawPoints));
	}

	/// <summary>
	/// Referral path: applies the data and refreshes, without the tutorial and draw ticket steps
	/// that `SetPlayer` adds.
	/// </summary>
	void SetRefPlayer (UserInfo data) {
		SetPlayerData (data);
		UpdateProfile ();
	}

	/// <summary>
	/// Normal path: after applying the data, it syncs the tutorial seen state and then shows the
	/// last draw ticket, after the intro popup when needed.
	/// </summary>
	void SetPlayer (UserInfo data) {
		SetRefPlayer (data);
		if (!PlayerProfile.IsDailyViewed) {
			Constants.IS_DAILY_COUNTDOWN = false;
		}

		// A tutorial shown locally but not yet recorded on the server is reported once a user id
		// exists.
		if (PlayerPrefs.GetInt ("BigTimeShowedTutorials", 0) == 1 && !PlayerProfile.IsTutorialViewed && NetworkCommunication.Instance.userId != string.Empty) {
			NetworkCommunication.Instance.TutorialSaw ();
		}

		long lastCredit = Encryption.DecryptLong (Constants.UNIQUE_CODE, Constants.PASSCODE, PlayerProfile.LastDrawCredit);

		// In the main scene, the first visit opens the tutorial popup and shows the draw ticket
		// when it closes; other visits show the draw ticket at once.
		if ((ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == SCENE.MAIN) || (!ExclusiveConstants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene == SCENE.MAIN)) {
			if (PlayerPrefs.GetInt ("BigTimeShowedTutorials", 0) == 0 && !PlayerProfile.IsTutorialViewed) {
				PlayerPrefs.SetInt ("BigTimeShowedTutorials", 1);
				ForegroundManager.Instance.OpenStaticPopup (POPUP.NEW_TUTORIAL, () => {
					ShowDrawTicket (lastCredit);
					Analytics.CustomEvent ("Completed Intro", new Dictionary<string, object> ());
				}
				);
			} else {
				PlayerPrefs.SetInt ("BigTimeShowedTutorials", 1);
				ShowDrawTicket (lastCredit);
			}
		} else {
			ShowDrawTicket (lastCredit);
		}
	}

	/// <summary>
	/// Refreshes the connection state, or the game-over panel, and then raises the static update
	/// events so that listening buttons redraw.
	/// </summary>
	void UpdateProfile () {
		if (PanelManager.Instance.type != PANEL.NONE) {
			if (PanelManager.Instance.type != PANEL.GAMEOVER) {
				UpdateConnection (NetworkCommunication.Instance.isOnline);
			} else {
				((Gameover)PanelManager.Instance.currentPanel).UpdateGameover (true);
			}
		} else {
			UpdateConnection (NetworkCommunication.Instance.isOnline);
		}

		if (!_firstUpdateProfile) {
			_firstUpdateProfile = true;
		}

		if (onUpdateCharityButton != null) {
			onUpdateCharityButton ();
		}

		if (onUpdateDailyBonus != null) {
			onUpdateDailyBonus ();
		}

		if (onUpdateDailyButton != null) {
			onUpdateDailyButton ();
		}

		if (PanelManager.Instance.type == PANEL.TALNETRO_VORTEX) {
			if (onUpdateTalnetroVortex != null) {
				onUpdateTalnetroVortex ();
			}
		}
	}

	/// <summary>
	/// Does nothing during the first-time tutorial or while offline. Otherwise it restarts the
	/// countdown coroutine, so only one is waiting at a time.
	/// </summary>
	void ShowDrawTicket (long ticket) {
		if (Constants.IS_FIRST_TIME_TUTORIAL) {
		} else {
			if (_isOnline) {
				if (_countdown != null) {
					StopCoroutine (_countdown);
				}
				_countdown = WaitForCountdown (ticket);
				StartCoroutine (_countdown);
			}
		}
	}

	IEnumerator WaitForCountdown (long ticket) {

		// Waits for the draw timer to leave -1; the wait also ends if the strip goes offline
		// meanwhile.
		while (_isOnline && Constants.TIME_TO_DRAW.timeLeftInSeconds == -1) {
			yield return new WaitForEndOfFrame ();
		}

		// The draw ticket is shown only while online, before any announcement, and if the draw has
		// not been viewed. During an announcement, the announcement ticket is shown instead, and
		// unviewed draws otherwise also fall back to it.
		if (!PlayerProfile.IsDrawViewed && !Constants.IS_ANNOUNCEMENT && Constants.TIME_TO_DRAW.timeLeftInSecondsToAnnouncement < 0 && NetworkCommunication.Instance.isOnline) {
			_online.SetDrawTicket (ticket);
		} else if (Constants.IS_ANNOUNCEMENT || Constants.TIME_TO_DRAW.timeLeftInSecondsToAnnouncement >= 0) {
			_online.SetAnouncementTicket ();
		} else {
			if (!PlayerProfile.IsDrawViewed) {
				_online.SetAnouncementTicket ();
			}
		}
	}

	/// <summary>
	/// Shows the current draw points, decrypted from the profile; `_online` is not null-checked
	/// here.
	/// </summary>
	public void SetDrawTicket () {
		long ticket = Encryption.DecryptLong (Constants.UNIQUE_CODE, Constants.PASSCODE, PlayerProfile.DrawPoints);
		_online.SetDrawTicket (ticket);
	}

	/// <summary>
	/// Uses the last draw credit rather than current points for the dragons draw display.
	/// </summary>
	public void SetDragonsDrawTicket () {
		long ticket = Encryption.DecryptLong (Constants.UNIQUE_CODE, Constants.PASSCODE, PlayerProfile.LastDrawCredit);
		_online.SetDragonsDraw (ticket);
	}
}
