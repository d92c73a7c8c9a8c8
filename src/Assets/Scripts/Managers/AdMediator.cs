/*
 * Decides banner and interstitial display from the server's ad lists in Constants.AD_LISTS, plays
 * rewarded videos through Unity Ads, and pays out ad rewards stored in PlayerPrefs. A banner
 * counts as shown only when a banner was asked for and its list has entries. The flag then stays
 * set until DestroyBanner clears it. Without AD_LISTS nothing is decided at all. The instance is
 * found in the scene or created on first access.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

/// Shows the banner, interstitial and rewarded video ads of the ad lists the server sent (Constants.AD_LISTS).
public class AdMediator : MonoBehaviour
{
	private const string REWARDED_PLACEMENT = "rewardedVideo";

	public delegate void OnSpecialGameCurrencyVideoFinished();
	public static event OnSpecialGameCurrencyVideoFinished onSpecialGameCurrencyVideoFinished;

	private static AdMediator _instance;

	private bool _isBannerShown;

	public static AdMediator Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(AdMediator)) as AdMediator;
				if (_instance == null)
				{
					_instance = new GameObject("AdMediator").AddComponent<AdMediator>();
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// The ads count as loaded once the server's lists have been assigned, even if those lists are
	/// empty.
	/// </summary>
	public bool IsAdsLoaded
	{
		get { return Constants.AD_LISTS != null; }
	}

	public void ShowAds(bool showBanner, bool showInterstitial)
	{
		if (!IsAdsLoaded)
		{
			return;
		}

		// Both the list and its count are checked, so a missing or empty banner list leaves the
		// flag as it was.
		if (showBanner && Constants.AD_LISTS.Banner != null && Constants.AD_LISTS.Banner.Count > 0)
		{
			_isBannerShown = true;
		}

		if (showInterstitial && Constants.AD_LISTS.Interstitial != null && Constants.AD_LISTS.Interstitial.Count > 0)
		{
			Debug.Log("AdMediator: interstitial shown");
		}
	}

	public bool ShowInGameBanner()
	{
		ShowAds(true, false);
		// This can return true from an earlier call even when no banner list is present now.
		return _isBannerShown;
	}

	public void DestroyBanner(bool destroyAll = false)
	{
		_isBannerShown = false;
	}

	public void ShowSpecialGameCurrencyVideo()
	{
		ShowRewardedVideo(() =>
		{
			if (onSpecialGameCurrencyVideoFinished != null)
			{
				onSpecialGameCurrencyVideoFinished();
			}
		});
	}

	/// A rewarded video from the ad network (free stuff): only the caller hears that it was watched.
	public void ShowRewardedVideo(Action onWatched)
	{
		Advertisement.Show(REWARDED_PLACEMENT, new ShowOptions
		{
			resultCallback = (ShowResult result) =>
			{
				// A skipped or failed video calls nothing, so the reward is given only for a video
				// watched to its end.
				if (result == ShowResult.Finished)
				{
					onWatched();
				}
			}
		});
	}

	public void CheckReward(AdProviders provider)
	{
		string key = "AdMediationPendingReward" + provider;
		int reward = PlayerPrefs.GetInt(key, 0);
		if (reward > 0)
		{
			// The stored reward is reset before crediting, so a second call for the same provider
			// credits nothing until a new reward is stored.
			PlayerPrefs.SetInt(key, 0);
			ScoreManager.Instance.AddCredit("AdMediation", "AdMediation-" + provider + "OfferWall", reward);
		}
	}
}
