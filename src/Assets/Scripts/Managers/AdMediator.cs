using System;
using System.Collections;
using UnityEngine;

/// Shows the banner, interstitial and rewarded video ads of the ad lists the server sent (Constants.AD_LISTS).
public class AdMediator : MonoBehaviour
{
	private const float VIDEO_SECONDS = 3f;

	public delegate void OnSpecialGameCurrencyVideoFinished();
	public static event OnSpecialGameCurrencyVideoFinished onSpecialGameCurrencyVideoFinished;

	private static AdMediator _instance;

	private bool _isBannerShown;
	private bool _isVideoPlaying;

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

	/// A rewarded video of its own (free stuff): only the caller hears that it was watched.
	public void ShowRewardedVideo(Action onWatched)
	{
		if (!_isVideoPlaying)
		{
			StartCoroutine(PlayVideo(onWatched));
		}
	}

	public void CheckReward(AdProviders provider)
	{
		string key = "AdMediationPendingReward" + provider;
		int reward = PlayerPrefs.GetInt(key, 0);
		if (reward > 0)
		{
			PlayerPrefs.SetInt(key, 0);
			ScoreManager.Instance.AddCredit("AdMediation", "AdMediation-" + provider + "OfferWall", reward);
		}
	}

	private IEnumerator PlayVideo(Action onWatched)
	{
		_isVideoPlaying = true;
		yield return new WaitForSeconds(VIDEO_SECONDS);
		_isVideoPlaying = false;

		onWatched();
	}
}
