/*
 * On enable it reads the multiplier from Constants.DAILY_INFO, using 1 when that is absent and
 * never less than 1, and shows it as, for example, "x3". It also wires the collect button. A tap
 * removes the button's listeners first, so further taps do nothing. It then credits the multiplier
 * through ScoreManager and raises the static onLeaveScene.
 */
using UnityEngine;
using UnityEngine.UI;
using LanlaTix;

/// The daily bonus: shows today's multiplier, credits the daily deal and leaves the scene.
public class dailyBonusControl : MonoBehaviour
{
	public delegate void OnLeaveScene();
	public static event OnLeaveScene onLeaveScene;

	public Text multiplierText;
	public Button collectButton;

	private int _multiplier;

	void OnEnable()
	{
		_multiplier = 1;
		if (Constants.DAILY_INFO != null)
		{
			_multiplier = Mathf.Max(1, Constants.DAILY_INFO.Value.multiplier);
		}
		multiplierText.text = "x" + _multiplier;

		collectButton.onClick.RemoveAllListeners();
		collectButton.onClick.AddListener(ClickCollect);
	}

	void OnDisable()
	{
		collectButton.onClick.RemoveAllListeners();
	}

	private void ClickCollect()
	{
		ForegroundManager.Instance.PlayTouchEffectForwardSound();
		collectButton.onClick.RemoveAllListeners();

		ScoreManager.Instance.AddCredit("DailyBonus", "user_daily_deal", _multiplier);

		if (onLeaveScene != null)
		{
			onLeaveScene();
		}
	}
}
