/*
 * Owns the screen-wide UI drawn over all panels and gives other code one place to show the loader,
 * popups, flying tickets, touch feedback and the first-time tutorial highlights. Awake finds each
 * child component, including inactive ones, initialises them and hides the popups. Dialogs and
 * static popups share one queue, so only one is open at a time and each close opens the next
 * waiting one in order. Several calls end in a callback that also runs at once when there is
 * nothing to show, so callers can always chain on it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TALNETRO;

/// The foreground layer above every panel: loader, popups, strip bar, in-game HUD,
/// first time tutorial, flying tickets and touch effects.
public class ForegroundManager : MonoBehaviour
{
	private const string FORWARD_SOUND = "Audio/SFX/Shell/Button Forward";
	private const string BACKWARD_SOUND = "Audio/SFX/Shell/Button Backward";
	/// <summary>
	/// Half-width, in seconds, of the window around the scheduled draw: 15 minutes on each side.
	/// </summary>
	private const float SKIP_TRANSACTION_SECONDS = 900f;

	#region Public Fields
	public AutoActiveParticle ticketParticleTop;
	public AutoActiveParticle ticketParticleBank;
	public Transform stripTicketTarget;
	public Transform bankTarget;
	public ParticleSystem touchEffect;
	public Button firstTutorialButton;
	public Image tutorialRobot;
	public ParticleSystem tutorialParticle;
	#endregion

	#region Private Fields
	/// <summary>
	/// Set by Awake; the Instance getter falls back to a scene search when it is read before Awake
	/// has run.
	/// </summary>
	private static ForegroundManager _instance;

	private Loading _loading;
	private StripPanel _stripPanel;
	private InGameUI _ingameUI;
	private TalnetroAdForeground _adForeground;
	private PopupDialog _popup;
	private StaticPopup[] _staticPopups;
	private FlyingTicket[] _flyingTickets;

	private bool _isLoading;
	/// <summary>
	/// True while a dialog or static popup is on screen; only PopupClosed clears it.
	/// </summary>
	private bool _isPopupShow;
	/// <summary>
	/// Actions that open a popup, held while another is showing and run first in, first out.
	/// </summary>
	private Queue<Action> _popupQueue = new Queue<Action>();
	/// <summary>
	/// The callback of the running first-time tutorial step, taken and cleared when the tutorial
	/// button is clicked.
	/// </summary>
	private Action _onFirstTutorialDone;
	#endregion

	#region Public Properties
	public static ForegroundManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(ForegroundManager)) as ForegroundManager;
			}
			return _instance;
		}
	}

	public bool isLoading
	{
		get { return _isLoading; }
	}

	public bool isPopupShow
	{
		get { return _isPopupShow; }
	}

	public StripPanel stripPanel
	{
		get { return _stripPanel; }
	}

	public InGameUI ingameUI
	{
		get { return _ingameUI; }
	}
	#endregion

	#region Unity MonoBehaviour Functions
	void Awake()
	{
		_instance = this;

		// The true argument includes inactive children, so components hidden in the scene are
		// still found.
		_loading = GetComponentInChildren<Loading>(true);
		_stripPanel = GetComponentInChildren<StripPanel>(true);
		_ingameUI = GetComponentInChildren<InGameUI>(true);
		_adForeground = GetComponentInChildren<TalnetroAdForeground>(true);
		_popup = GetComponentInChildren<PopupDialog>(true);
		_staticPopups = GetComponentsInChildren<StaticPopup>(true);
		_flyingTickets = GetComponentsInChildren<FlyingTicket>(true);

		if (_loading != null)
		{
			_loading.Init();
		}
		if (_stripPanel != null)
		{
			_stripPanel.Init();
		}
		if (_adForeground != null)
		{
			_adForeground.Init();
		}
		if (_popup != null)
		{
			_popup.gameObject.SetActive(false);
		}
		for (int i = 0; i < _staticPopups.Length; i++)
		{
			_staticPopups[i].gameObject.SetActive(false);
		}

		// These three fields are used here and later without null checks, so they must be assigned
		// in the inspector.
		firstTutorialButton.gameObject.SetActive(false);
		tutorialRobot.gameObject.SetActive(false);
		tutorialParticle.gameObject.SetActive(false);
	}
	#endregion

	#region Loader
	public void ShowLoader(bool withBackdrop = true)
	{
		_isLoading = true;
		_loading.ShowLoader(withBackdrop);
	}

	public void HideLoader()
	{
		_isLoading = false;
		_loading.HideLoader();
	}

	public void UpdateLoaderProgress(float percent)
	{
		_loading.UpdateProgress(percent);
	}

	public bool IsProgressShow()
	{
		return _loading.IsProgressShow();
	}
	#endregion

	#region Panels
	public void CheckPanel(Panel panel, bool show, Action callback)
	{
		if (panel != null)
		{
			_stripPanel.CheckPanel(panel, show);

			// Panels with an animator are not switched on or off here; only panels without one are
			// toggled directly.
			if (panel.animator == null)
			{
				panel.gameObject.SetActive(show);
			}
		}

		// The callback runs even when panel is null.
		if (callback != null)
		{
			callback();
		}
	}

	public void UpdateIcon()
	{
		_stripPanel.UpdateIcon();
	}

	public void UpdateConnection(bool isConnect)
	{
		_stripPanel.UpdateConnection(isConnect);
	}
	#endregion

	#region Touch
	public void PlayTouchEffectAtPosition(Vector2 position)
	{
		touchEffect.gameObject.SetActive(true);
		touchEffect.transform.position = new Vector3(position.x, position.y, touchEffect.transform.position.z);
		touchEffect.Play();
	}

	public void PlayTouchEffectForwardSound()
	{
		AudioManager.Play(FORWARD_SOUND, SoundType.SFX);
	}

	public void PlayTouchEffectBackwardSound()
	{
		AudioManager.Play(BACKWARD_SOUND, SoundType.SFX);
	}
	#endregion

	#region Popups
	public void OpenPopupSimple(POPUP type, DialogInfo info, long[] numbers = null, string[] sentences = null,
		Action<string> onPositive = null, Action<string> onNegative = null,
		TextAnchor align = TextAnchor.UpperCenter, BUTTON_NUM buttonNum = BUTTON_NUM.NONE)
	{
		OpenDialog(info, numbers, sentences, onPositive, onNegative, align, buttonNum);
	}

	public void OpenPopupSpecial(POPUP type, DialogInfo info, long[] numbers = null, string[] sentences = null,
		Action<string> onPositive = null, Action<string> onNegative = null,
		TextAnchor align = TextAnchor.UpperCenter, BUTTON_NUM buttonNum = BUTTON_NUM.NONE)
	{
		OpenDialog(info, numbers, sentences, onPositive, onNegative, align, buttonNum);
	}

	public void OpenPopup1Btn(POPUP type, string body, string title, string button,
		Action<string> onClick = null, TextAnchor align = TextAnchor.UpperCenter)
	{
		ShowPopup(title, body, button, null, align, false, onClick, null);
	}

	public void OpenPopup2Btn(POPUP type, string body, string title, string positive, string negative,
		Action<string> onPositive = null, Action<string> onNegative = null, TextAnchor align = TextAnchor.UpperCenter)
	{
		ShowPopup(title, body, positive, negative, align, false, onPositive, onNegative);
	}

	public void OpenCashOutPopup(string[] messages, string title, string positive, string negative, Action<string> onPositive)
	{
		ShowPopup(title, string.Join(Environment.NewLine, messages), positive, negative, TextAnchor.UpperCenter, true, onPositive, null);
	}

	public void OpenStaticPopup(POPUP type, Action onClosed)
	{
		StaticPopup staticPopup = null;
		for (int i = 0; i < _staticPopups.Length; i++)
		{
			if (_staticPopups[i].type == type)
			{
				staticPopup = _staticPopups[i];
				break;
			}
		}

		// With no static popup of this type, onClosed runs at once so the caller's flow still
		// continues.
		if (staticPopup == null)
		{
			if (onClosed != null)
			{
				onClosed();
			}
			return;
		}

		Enqueue(() => staticPopup.Show(() =>
		{
			// PopupClosed runs first, which frees the slot and opens any popup already queued. A
			// popup opened by onClosed then waits behind it.
			PopupClosed();
			if (onClosed != null)
			{
				onClosed();
			}
		}));
	}

	private void OpenDialog(DialogInfo info, long[] numbers, string[] sentences,
		Action<string> onPositive, Action<string> onNegative, TextAnchor align, BUTTON_NUM buttonNum)
	{
		string message = info.message ?? string.Empty;
		// Sentences take priority over numbers when both are given. The string array is passed as
		// the whole format argument list, so {0} takes sentences[0]. A placeholder with no
		// matching value makes string.Format throw a FormatException.
		if (sentences != null && sentences.Length > 0)
		{
			message = string.Format(message, sentences);
		}
		else if (numbers != null && numbers.Length > 0)
		{
			// Each number is turned into text by Conversion.AddCommas before it fills its
			// placeholder.
			object[] values = new object[numbers.Length];
			for (int i = 0; i < numbers.Length; i++)
			{
				values[i] = Conversion.AddCommas(numbers[i]);
			}
			message = string.Format(message, values);
		}

		// When info has no buttons, the dialog gets a single Ok button. A second entry becomes the
		// negative button unless buttonNum is ONE.
		string positive = "Ok";
		string negative = null;
		if (info.buttons != null && info.buttons.Length > 0)
		{
			positive = info.buttons[0];
			if (info.buttons.Length > 1 && buttonNum != BUTTON_NUM.ONE)
			{
				negative = info.buttons[1];
			}
		}

		ShowPopup(info.title, message, positive, negative, align, false, onPositive, onNegative);
	}

	private void ShowPopup(string title, string body, string positive, string negative, TextAnchor align, bool withInput,
		Action<string> onPositive, Action<string> onNegative)
	{
		// The dialog is filled only when its turn comes. PopupClosed is passed as the close hook,
		// so the queue moves on.
		Enqueue(() => _popup.Show(title, body, positive, negative, align, withInput, onPositive, onNegative, PopupClosed));
	}

	private void Enqueue(Action open)
	{
		// While a popup is showing, later ones wait. Nothing is dropped or merged, so a popup
		// asked for twice is shown twice.
		if (_isPopupShow)
		{
			_popupQueue.Enqueue(open);
			return;
		}

		_isPopupShow = true;
		open();
	}

	private void PopupClosed()
	{
		_isPopupShow = false;
		if (_popupQueue.Count > 0)
		{
			// This re-enters Enqueue, which sets the flag again before opening, so only one popup
			// is ever open.
			Enqueue(_popupQueue.Dequeue());
		}
	}
	#endregion

	#region First Time Tutorial
	public void OpenFirstTutorial(TUTORIAL_MASK mask, ROBOT_POS robotPos, Action onDone, Vector3 offset = default(Vector3))
	{
		_onFirstTutorialDone = onDone;

		// The strip panel shows the mask and returns the world position of the highlighted spot.
		// The particle is placed there, moved by offset.
		Vector3 maskPosition = _stripPanel.ShowMasking(mask);

		tutorialParticle.gameObject.SetActive(true);
		tutorialParticle.transform.position = maskPosition + offset;
		tutorialParticle.Play();

		// The robot sits a quarter of the screen from the centre. On a 1080×1920 screen it goes to
		// (±270, −480): left for BOTTOM_LEFT, right for any other value.
		float x = Screen.width * 0.25f;
		float y = -Screen.height * 0.25f;
		tutorialRobot.transform.localPosition = new Vector3(robotPos == ROBOT_POS.BOTTOM_LEFT ? -x : x, y, 0f);
		tutorialRobot.gameObject.SetActive(true);

		// Clearing the listeners first keeps clicks from earlier tutorial steps from firing again.
		firstTutorialButton.onClick.RemoveAllListeners();
		firstTutorialButton.onClick.AddListener(ClickFirstTutorial);
		firstTutorialButton.gameObject.SetActive(true);
	}

	public void CleanupFirstTutorialParticle()
	{
		tutorialParticle.Stop();
		tutorialParticle.Clear();
		tutorialParticle.gameObject.SetActive(false);
	}

	private void ClickFirstTutorial()
	{
		PlayTouchEffectForwardSound();

		firstTutorialButton.onClick.RemoveAllListeners();
		firstTutorialButton.gameObject.SetActive(false);
		tutorialRobot.gameObject.SetActive(false);
		_stripPanel.UnMasking();

		// The callback is cleared before it is called, so onDone can start the next tutorial step
		// and set a new callback without it being wiped.
		Action onDone = _onFirstTutorialDone;
		_onFirstTutorialDone = null;
		if (onDone != null)
		{
			onDone();
		}
	}
	#endregion

	#region Game
	public bool SkipTransactions()
	{
		// True from 900 seconds before the scheduled draw to 900 seconds after it; Abs covers both
		// sides.
		double seconds = (Constants.SCHEDULED_DRAW_DATE - DateTime.UtcNow).TotalSeconds;
		return Math.Abs(seconds) <= SKIP_TRANSACTION_SECONDS;
	}

	public void CheckUnlockedGame(Action onDone)
	{
		long level = Encryption.DecryptLong(Constants.UNIQUE_CODE, Constants.PASSCODE, PlayerProfile.Level.Number);
		string unlocked = GetUnlockedCharacter(level);
		// A level that unlocks no character calls onDone at once; otherwise onDone waits for the
		// popup's button.
		if (unlocked == null)
		{
			if (onDone != null)
			{
				onDone();
			}
			return;
		}

		OpenPopup1Btn(POPUP.SIMPLE_DIALOG, unlocked + " is now unlocked!", "New Character", "Ok", (string button) =>
		{
			if (onDone != null)
			{
				onDone();
			}
		});
	}

	private string GetUnlockedCharacter(long level)
	{
		// The checks run in order, and the first constant equal to the level names the character.
		// Null means this level unlocks nothing.
		if (level == Constants.LV_FLORA) return CHARACTER.Flora.ToString();
		if (level == Constants.LV_BOADY) return CHARACTER.Boady.ToString();
		if (level == Constants.LV_GEORGE) return CHARACTER.George.ToString();
		if (level == Constants.LV_AYCE) return CHARACTER.Ayce.ToString();
		if (level == Constants.LV_LUNA) return CHARACTER.Luna.ToString();
		if (level == Constants.LV_POPS) return CHARACTER.Pops.ToString();
		if (level == Constants.LV_CELESTE) return CHARACTER.Celeste.ToString();
		if (level == Constants.LV_PHIL) return CHARACTER.Phil.ToString();
		if (level == Constants.LV_NOLYC) return CHARACTER.Nolyc.ToString();
		if (level == Constants.LV_DOGE) return CHARACTER.Doge.ToString();
		return null;
	}
	#endregion

	#region Flying Tickets
	public void PlayFlyTicket(Vector3[] fromPositions, Action onArrive)
	{
		// In-game start points are already world positions; the two methods below convert screen
		// points first.
		FlyTickets(fromPositions, _ingameUI.ticketText.transform.position, onArrive);
	}

	public void PlayFlyTicketToBank(Vector3 screenPosition, Action onArrive)
	{
		FlyTickets(ScreenToWorld(new Vector3[] { screenPosition }), bankTarget.position, onArrive);
	}

	public void PlayFlyTicketToStripBar(Vector3[] screenPositions, Action onArrive)
	{
		FlyTickets(ScreenToWorld(screenPositions), stripTicketTarget.position, onArrive);
	}

	// The bank gives screen points of the UI camera; the tickets fly in world space.
	private Vector3[] ScreenToWorld(Vector3[] screenPositions)
	{
		// The camera is looked up by its scene path on every call, so an object must exist under
		// that path.
		Camera uiCamera = GameObject.Find("Midground/MidgroundCamera").GetComponent<Camera>();
		Vector3[] positions = new Vector3[screenPositions.Length];
		for (int i = 0; i < screenPositions.Length; i++)
		{
			positions[i] = uiCamera.ScreenToWorldPoint(screenPositions[i]);
		}
		return positions;
	}

	private void FlyTickets(Vector3[] fromPositions, Vector3 toPosition, Action onArrive)
	{
		// Only as many tickets fly as there are FlyingTicket children: 5 start points with 3
		// tickets make 3 fly.
		int count = Mathf.Min(fromPositions.Length, _flyingTickets.Length);
		if (count == 0)
		{
			if (onArrive != null)
			{
				onArrive();
			}
			return;
		}

		// The closures share this counter, so onArrive fires once, when the last of the count
		// tickets lands.
		int arrived = 0;
		for (int i = 0; i < count; i++)
		{
			FlyingTicket ticket = _flyingTickets[i];
			// Play is given start and end positions relative to the ticket's parent.
			Vector3 parent = ticket.transform.parent.position;
			ticket.Play(fromPositions[i] - parent, toPosition - parent, i, () =>
			{
				arrived++;
				if (arrived == count && onArrive != null)
				{
					onArrive();
				}
			}, true);
		}
	}
	#endregion

	#region Talnetro Ad
	public void ShowTalnetroAdForeground()
	{
		_adForeground.Show();
	}

	public void HideTalnetroAdForeground()
	{
		_adForeground.Hide();
	}
	#endregion
}
