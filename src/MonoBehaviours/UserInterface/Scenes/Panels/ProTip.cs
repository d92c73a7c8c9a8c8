using UnityEngine;
using UnityEngine.UI;

/// A random game tip, shown on the game over panel when there is no leaderboard.
public class ProTip : MonoBehaviour
{
	private static readonly string[] TIPS =
	{
		"Pro tip: every ticket you earn is an entry in the next prize draw.",
		"Pro tip: complete the challenge for a big ticket bonus.",
		"Pro tip: keep your tickets in the bank to save them for later.",
		"Pro tip: invite your friends and earn tickets when they play.",
		"Pro tip: boosters multiply every ticket you earn while they last."
	};

	public Text tipText;

	public void UpdateTip()
	{
		tipText.text = TIPS[Random.Range(0, TIPS.Length)];
	}
}
