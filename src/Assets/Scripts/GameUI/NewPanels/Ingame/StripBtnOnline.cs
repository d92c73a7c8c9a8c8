/*
 * Fills the strip bar's texts from the profile, the pot and the draw countdown. It also lets other
 * code animate ticket counts, show draw messages and highlight parts of the bar for the tutorial.
 * The AddVisual and Reduce calls can make the shown ticket count run ahead of the profile until
 * UpdateTicket reloads it. Update counts the draw timer down locally between server replies and
 * asks the server for a new countdown when it reaches zero.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TALNETRO;

/// The online strip bar: the player's tickets, level, the prize pot and the draw messages,
/// and the highlights of the first time tutorial.
public class StripBtnOnline : MonoBehaviour
{
	public Text ticketText;
	public Text levelText;
	public Slider levelBar;
	public LevelSlider levelSlider;
	public Text potText;
	public Text countdownText;
	public Text messageText;
	public Image mask;
	public Transform charityPot;
	public Transform charityButton;
	public Transform talnetroButton;
	public Transform homeButton;
	public Transform bankButton;

	/// <summary>
	/// The displayed ticket count; it may differ from the profile between animations and the next
	/// UpdateTicket.
	/// </summary>
	private long _shownTickets;
	private LanlaTix.TimeToDraw _counted;
	private float _countedSince;

	// Shown again: the values may have changed while the strip was hidden.
	void OnEnable()
	{
		UpdateStripPanel();
	}

	// The draw countdown runs down each second from the server's last reply; at the draw the server is asked for the next one.
	void Update()
	{
		// A new TIME_TO_DRAW reply restarts the local count from now.
		if (_counted != Constants.TIME_TO_DRAW)
		{
			_counted = Constants.TIME_TO_DRAW;
			_countedSince = Time.time;
		}
		// Only whole seconds are taken, and moving _countedSince by them keeps the fraction.
		// Started at 10.0, two seconds have passed at 12.7, and 12.0 becomes the new start.
		long passed = (long)(Time.time - _countedSince);
		// Nothing happens within the first second or once the countdown has reached zero.
		if (passed < 1L || _counted.timeLeftInSeconds <= 0L)
		{
			return;
		}

		_countedSince += passed;
		_counted.timeLeftInSeconds = Math.Max(0L, _counted.timeLeftInSeconds - passed);
		// The announcement timer counts down only while it is positive and never goes below zero.
		if (_counted.timeLeftInSecondsToAnnouncement > 0L)
		{
			_counted.timeLeftInSecondsToAnnouncement = Math.Max(0L, _counted.timeLeftInSecondsToAnnouncement - passed);
		}
		UpdateCountdown();
		// This runs on the update that brings the time to zero; later updates return early at the
		// check above.
		if (_counted.timeLeftInSeconds == 0L)
		{
			NetworkCommunication.Instance.GetCurrentCountDown();
		}
	}

	#region Values
	public void InitStripPanel()
	{
		ResetTime();
		UpdateStripPanel();
	}

	public void UpdateStripPanel()
	{
		UpdateTicket(false);
		UpdateLevelOnly();
		// The pot text keeps its old value while no pot is loaded.
		if (Pots.Instance.CurrentPot != null)
		{
			potText.text = "$" + Conversion.AddCommas(Pots.Instance.CurrentPot.EndSize);
		}
		UpdateCountdown();
	}

	private void UpdateCountdown()
	{
		// A negative time left keeps the old text. Hours are total hours, so 90061 seconds show
		// 25:01:01.
		if (Constants.TIME_TO_DRAW.timeLeftInSeconds >= 0)
		{
			TimeSpan left = TimeSpan.FromSeconds(Constants.TIME_TO_DRAW.timeLeftInSeconds);
			countdownText.text = string.Format("{0:00}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
		}
	}

	public void UpdateIcon()
	{
		UpdateTicket(false);
		UpdateLevelOnly();
	}

	public void ResetValue()
	{
		_shownTickets = 0L;
		ticketText.text = Conversion.AddCommas(_shownTickets);
		levelBar.value = 0f;
	}

	public void ResetTime()
	{
		countdownText.text = string.Empty;
	}

	public void UpdateTicket(bool isShowAnimation)
	{
		// Reloads the count from the profile, dropping any visual additions or reductions made
		// since.
		_shownTickets = Encryption.DecryptLong(Constants.UNIQUE_CODE, Constants.PASSCODE, PlayerProfile.DrawPoints);
		ticketText.text = Conversion.AddCommas(_shownTickets);
		if (isShowAnimation && ForegroundManager.Instance.ticketParticleTop != null)
		{
			ForegroundManager.Instance.ticketParticleTop.ToggleParticle(true);
		}
	}

	public void UpdateLevelOnly()
	{
		levelText.text = PlayerProfile.LevelName;
		levelBar.value = PlayerProfile.GetXpPercent();
		levelSlider.UpdateLevelBar();
	}

	public void AddVisualTicketDisplayNoParticle(long amt, bool ignoreBoosters)
	{
		if (!ignoreBoosters)
		{
			// Booster influence multiplies the shown amount: 5 tickets with an influence of 2 add
			// 10.
			amt *= BoosterManager.Instance.Influence;
		}
		_shownTickets += amt;
		ticketText.text = Conversion.AddCommas(_shownTickets);
	}

	public void AddVisualTicketDisplay(long amt, bool ignoreBoosters)
	{
		AddVisualTicketDisplayNoParticle(amt, ignoreBoosters);
		if (ForegroundManager.Instance.ticketParticleTop != null)
		{
			ForegroundManager.Instance.ticketParticleTop.ToggleParticle(true);
		}
	}

	public void ReduceTicket(float percent)
	{
		// Percent is clamped to 0–1 and the result is truncated: 1000 tickets at 0.25 show 750,
		// and 10 tickets at 0.333 show 6.
		_shownTickets = (long)(_shownTickets * (1f - Mathf.Clamp01(percent)));
		ticketText.text = Conversion.AddCommas(_shownTickets);
	}
	#endregion

	#region Draw messages
	public void ShowDrawMessage()
	{
		ShowMessage("The draw is on! Winners will be announced soon.");
	}

	public void HideMessage()
	{
		messageText.gameObject.SetActive(false);
	}

	public void SetDrawTicket(long ticket)
	{
		ShowMessage("You are in the draw with " + Conversion.AddCommas(ticket) + " tickets. Good luck!");
	}

	public void SetAnouncementTicket()
	{
		ShowMessage("The winners are being announced. Check the winners page!");
	}

	public void SetDragonsDraw(long ticket)
	{
		ShowMessage("You entered the last draw with " + Conversion.AddCommas(ticket) + " tickets.");
	}

	private void ShowMessage(string message)
	{
		messageText.text = message;
		messageText.gameObject.SetActive(true);
	}
	#endregion

	#region Tutorial masks
	public Vector3 MaskTicket()
	{
		return MaskAt(ticketText.transform);
	}

	public Vector3 MaskCharityPot()
	{
		return MaskAt(charityPot);
	}

	public Vector3 MaskPrizePot()
	{
		return MaskAt(potText.transform);
	}

	public Vector3 MaskCharityBtn()
	{
		return MaskAt(charityButton);
	}

	public Vector3 MaskTalnetroBtn()
	{
		return MaskAt(talnetroButton);
	}

	public Vector3 MaskHomeBtn()
	{
		return MaskAt(homeButton);
	}

	public Vector3 MaskBankBtn()
	{
		return MaskAt(bankButton);
	}

	public void MaskAll()
	{
		mask.gameObject.SetActive(true);
	}

	public void UnMask()
	{
		mask.gameObject.SetActive(false);
	}

	private Vector3 MaskAt(Transform target)
	{
		// Every highlight turns on the same mask, and only UnMask hides it. The returned world
		// position is where the caller places the tutorial marker.
		mask.gameObject.SetActive(true);
		return target.position;
	}
	#endregion
}
