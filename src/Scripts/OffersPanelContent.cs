/*
 * Lays out the free-stuff panel and hands out pending rewards when it opens. RefreshLayout shows
 * or hides each FreeButton by type and sizes the container to the visible ones. OnEnable
 * subscribes to the bonus-credit callback and then checks rewards in order: app bonus through a
 * server check, then the survey reward, then the ad mediation reward. The first two return early
 * when they act.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TALNETRO;

[RequireComponent (typeof(VerticalLayoutGroup))]
public class OffersPanelContent : MonoBehaviour
{

	public FreeButton[] freeButtons;
	public float itemHeight = 250f;
	
	private RectTransform _rectTransform;
	private VerticalLayoutGroup _layout;
	private int _children;
	private bool _isInit;

	#region Unity5 Events Methods

	/// <summary>
	/// On the first enable, Start has not run yet, so the layout is built there; later enables
	/// rebuild it here.
	/// </summary>
	void OnEnable ()
	{
		if (_isInit) {
			RefreshLayout ();
		}
		// Removed again in OnDisable, so server replies are handled only while the panel is
		// enabled.
		NetworkCommunication.OnCheckBonusCreditSucceed += OfferAppBonusReward;
		if(!ForegroundManager.Instance.isPopupShow &&
			PanelManager.Instance.type == PANEL.FREE_STUFF){
			long reward = PlatformOfferRewardsManager.Instance.GetReward ();
			if(reward>0 && NetworkCommunication.Instance.isOnline){
				string eventId = PlatformOfferRewardsManager.Instance.GetBonusEventID();
				if(eventId!=string.Empty){
					// The reply arrives in OfferAppBonusReward; returning here leaves the other
					// reward checks for a later opening.
					NetworkCommunication.Instance.CheckReceivedBonusCredit ("Bonus",eventId, PlatformOfferRewardsManager.Instance.GetBonusEventCode());
					return;
				}
			}
		}
		if(!ForegroundManager.Instance.isPopupShow &&
			PanelManager.Instance.type == PANEL.FREE_STUFF && NetworkCommunication.Instance.isOnline){
			long rewardedCredit = TapResearchManager.Instance.CheckReward ();
			if (rewardedCredit > 0) {
				string eventName = "AdMediation-TapResearchSurvey";
				ForegroundManager.Instance.OpenPopupSpecial (POPUP.TICKET_EARNED, 
					Constants.GetSpecialInfo ("watched_video"),
					new long[] { rewardedCredit  }, 
					new string[] { Conversion.AddCommas(rewardedCredit) }, 
					delegate (string type) {
						// Crediting, logging and clearing the pending survey reward happen only
						// when the popup callback runs; the amount is cast to int.
						ScoreManager.Instance.AddCredit("AdMediation",eventName,(int)rewardedCredit,0);
						UnityEngine.Analytics.Analytics.CustomEvent("Tap Research Tickets", new System.Collections.Generic.Dictionary<string, object>() {
							{ "Amount", (int) rewardedCredit }
						});
						TapResearchManager.Instance.EmptyPendingReward();
					}, null, TextAnchor.UpperCenter, BUTTON_NUM.NONE);
				return;
			}
		}
		AdMediator.Instance.CheckReward (AdProviders.NativeX);
	}

	void OnDisable ()
	{
		NetworkCommunication.OnCheckBonusCreditSucceed -= OfferAppBonusReward;
	}

	private void Awake ()
	{
		_layout = GetComponent<VerticalLayoutGroup> ();
		_rectTransform = GetComponent<RectTransform> ();

		_children = 0;
	}

	private void Start ()
	{
		RefreshLayout ();

		if (!_isInit) {
			_isInit = true;
		}
	}

	#endregion

	/// <summary>
	/// True only when the key holds a parseable date and the current UTC time is past it plus the
	/// given days. A missing or unparseable value gives false. Example: with days 1, a time stored
	/// 25 hours ago returns true, and one stored 23 hours ago returns false.
	/// </summary>
	private bool PassDays (string key, int days = 1)
	{
		if (PlayerPrefs.HasKey (key)) {
			string date = PlayerPrefs.GetString (key);

			DateTime dateStored;

			if (DateTime.TryParse (date, out dateStored)) {
				if (DateTime.Compare (DateTime.UtcNow, dateStored.AddDays (days)) > 0) {
					return true;
				}
			}
		}

		return false;
	}
	/// <summary>
	/// Same test counted in hours, four by default.
	/// </summary>
	private bool PassHours (string key, int hours = 4)
	{
		if (PlayerPrefs.HasKey (key)) {
			string date = PlayerPrefs.GetString (key);
			
			DateTime dateStored;
			
			if (DateTime.TryParse (date, out dateStored)) {
				if (DateTime.Compare (DateTime.UtcNow, dateStored.AddHours (hours)) > 0) {
					return true;
				}
			}
		}

		return false;
	}


	/// <summary>
	/// Some button types are always shown and some always hidden. Game-reward buttons show only
	/// when their RewardType has a reward available, and survey buttons only when surveys are
	/// ready. Three visible buttons at 250 with spacing 10 give 750 + 20 = 770.
	/// </summary>
	public void RefreshLayout ()
	{		
		_children = 0;

		for (int i = 0; i < freeButtons.Length; i++) {
			switch (freeButtons [i].ButtonType) {
			case FreeButton.TYPE.INVITE:
				freeButtons [i].gameObject.SetActive (true);
				break;
			case FreeButton.TYPE.VIDEO:
				freeButtons [i].gameObject.SetActive (true);
				break;
			case FreeButton.TYPE.NATIVE_X:
				freeButtons [i].gameObject.SetActive (false);
				break;
			case FreeButton.TYPE.SUPERSONIC_OFFERS:
				freeButtons [i].gameObject.SetActive (true);
				break;
			case FreeButton.TYPE.GAME_REWARD:
				// Texts are refreshed even when the button ends up hidden.
				freeButtons[i].UpdateGameOfferButton ();
                
				bool rewardAvailable = false;
				if(freeButtons[i].GetComponent<NewGameRewardButton>()!=null){
					rewardAvailable = PlatformOfferRewardsManager.Instance.IsRewardAvailable(freeButtons[i].GetComponent<NewGameRewardButton>().RewardType);
				}
				freeButtons[i].gameObject.SetActive(rewardAvailable);
				break;
			case FreeButton.TYPE.TAPRESEARCH_SURVEY:
				bool surveysAvailable = TapResearchManager.Instance.SurveysAvailable;
				freeButtons [i].gameObject.SetActive (surveysAvailable);
				break;
			case FreeButton.TYPE.TAPJOY:
				freeButtons [i].gameObject.SetActive (false);
				break;
			}
		}

		for (int i = 0; i < freeButtons.Length; i++) {
			if (freeButtons [i].gameObject.activeSelf) {
				_children++;
			}
		}

		float calculatedHeight = itemHeight * _children + _layout.spacing * (_children - 1);
		_rectTransform.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, calculatedHeight);
	}


	/// <summary>
	/// A reply of "0" shows the reward popup and requests the credit when its callback runs. Any
	/// other reply adds the reward to the user data directly, with no popup.
	/// </summary>
	private void OfferAppBonusReward (string data)
	{
		PlatformDebugConsole.Print (" ############### data " + data, false);
		if (data == "0") {
			long reward = PlatformOfferRewardsManager.Instance.GetReward ();

			if (reward > 0) {
				ForegroundManager.Instance.OpenPopupSpecial (POPUP.TICKET_EARNED, 
					Constants.GetSpecialInfo ("watched_video"),
					new long[] { reward  }, 
					new string[] { Conversion.AddCommas(reward) }, delegate (string type) {
					PlatformOfferRewardsManager.Instance.CallForCurrentAppRewardCredit ();

				}, null, TextAnchor.UpperCenter, BUTTON_NUM.NONE);
			}
		} else {
			PlatformOfferRewardsManager.Instance.AddRewardToUserData ();
		}
	}

}
