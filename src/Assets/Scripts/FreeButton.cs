/*
 * Turns a click on a free-stuff button into the matching social, ad or survey action. Tickets are
 * credited through ScoreManager when a share, tweet, follow or video succeeds. The click listener
 * is attached while the button is enabled and removed when it is disabled. A click while offline
 * only shows the no-internet popup. Actions that change what the list should show raise the static
 * onRefresh event, so subscribers can redraw.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TALNETRO;

/// An item of the free stuff list: its click earns tickets (invite, share, like, follow, tweet, connect, video, surveys).
public class FreeButton : MonoBehaviour
{
	public enum TYPE
	{
		INVITE_50,
		FOLLOW_TWEET,
		TWEET,
		LIKE_FB,
		SHARE_FB,
		CONNECT_FB,
		INVITE,
		VIDEO,
		NATIVE_X,
		SUPERSONIC_OFFERS,
		GAME_REWARD,
		TAPRESEARCH_SURVEY,
		TAPJOY
	}

	private const string VIDEO_EVENT = "AdMediation-WatchAVideo";
	private const string TWEET_EVENT = "AdMediation-TweetAboutUs";
	private const string FOLLOW_EVENT = "AdMediation-FollowUsOnTwitter";
	private const string SHARE_EVENT = "AdMediation-ShareUsOnFB";

	public static event Action onRefresh;

	public TYPE ButtonType;

	private Button _button;

	void OnEnable()
	{
		// GAME_REWARD buttons never get the click listener, so this class does nothing when they
		// are clicked.
		if (ButtonType == TYPE.GAME_REWARD)
		{
			return;
		}

		if (_button == null)
		{
			_button = GetComponent<Button>();
		}
		if (_button != null)
		{
			// Removing first keeps a re-enabled button from holding the listener twice and running
			// two actions per click.
			_button.onClick.RemoveListener(ClickButton);
			_button.onClick.AddListener(ClickButton);
		}
	}

	void OnDisable()
	{
		if (_button != null)
		{
			_button.onClick.RemoveListener(ClickButton);
		}
	}

	public virtual void UpdateGameOfferButton()
	{
	}

	private void ClickButton()
	{
		ForegroundManager.Instance.PlayTouchEffectForwardSound();

		// This is checked before the switch, so no button type starts its action offline.
		if (!NetworkCommunication.Instance.isOnline)
		{
			ForegroundManager.Instance.OpenPopupSpecial(POPUP.NO_INTERNET, Constants.GetSpecialInfo("no_internet"));
			return;
		}

		switch (ButtonType)
		{
			case TYPE.INVITE_50:
				FacebookManager.Instance.Invite50Friends();
				break;
			case TYPE.INVITE:
				PanelManager.Instance.OpenPanel(PANEL.INVITE_FRIENDS);
				break;
			case TYPE.LIKE_FB:
				FacebookManager.Instance.LikeUsOnFacebook();
				Refresh();
				break;
			case TYPE.SHARE_FB:
				// Credit is added only inside the callback and only on success, so a cancelled
				// share earns nothing.
				FacebookManager.Instance.ShareUsOnFBWithCallBack(callback: (bool success) => {
					if (success)
					{
						ScoreManager.Instance.AddCredit("AdMediation", SHARE_EVENT, 1);
					}
				}, bigText: Constants.FACEBOOK_TEXT);
				break;
			case TYPE.CONNECT_FB:
				FacebookManager.Instance.CallFBSwitch();
				Refresh();
				break;
			case TYPE.TWEET:
				TwitterManager.TweetWithoutLink(Constants.TWITTER_TEXT, (bool success) => {
					if (success)
					{
						ScoreManager.Instance.AddCredit("AdMediation", TWEET_EVENT, 1);
					}
				});
				break;
			case TYPE.FOLLOW_TWEET:
				TwitterManager.FollowUs((bool success) => {
					if (success)
					{
						PlayerPrefs.SetString("btfut", Encryption.Encrypt("ENCRYPTION_KEY_PLACEHOLDER", "foll1Twit", 1));
						PlayerPrefs.SetString("pft", Encryption.Encrypt("ENCRYPTION_KEY_PLACEHOLDER", "foll2Twet", 1));
						ScoreManager.Instance.AddCredit("AdMediation", FOLLOW_EVENT, 1);
						// Refresh runs only after a successful follow, while LIKE_FB and
						// CONNECT_FB refresh right after their call.
						Refresh();
					}
				});
				break;
			case TYPE.VIDEO:
				AdMediator.Instance.ShowRewardedVideo(OnVideoWatched);
				break;
			case TYPE.TAPRESEARCH_SURVEY:
				TapResearchManager.Instance.ShowSurvey();
				break;
			default:
				// Types without their own case, such as NATIVE_X, SUPERSONIC_OFFERS and TAPJOY,
				// ask the mediator for a NativeX reward.
				AdMediator.Instance.CheckReward(AdProviders.NativeX);
				break;
		}
	}

	private void OnVideoWatched()
	{
		// The amount is read from the event table only for the popup text; AddCredit itself gets
		// the event name and a count of one.
		long tickets = TicketEvent.Events[VIDEO_EVENT];
		ScoreManager.Instance.AddCredit("AdMediation", VIDEO_EVENT, 1);
		ForegroundManager.Instance.OpenPopupSpecial(POPUP.TICKET_EARNED, Constants.GetSpecialInfo("watched_video"),
			new long[] { tickets }, new string[] { Conversion.AddCommas(tickets) }, null, null, TextAnchor.UpperCenter, BUTTON_NUM.ONE);
	}

	private static void Refresh()
	{
		if (onRefresh != null)
		{
			onRefresh();
		}
	}
}
