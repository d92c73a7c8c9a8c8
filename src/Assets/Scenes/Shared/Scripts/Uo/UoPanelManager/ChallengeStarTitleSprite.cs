/*
 * Shows a star sprite for a game's challenge: ShowChallenge indexes barStars by the count from
 * PlatformPanelManager, so barStars needs an entry for every count it can return.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeStarTitleSprite : MonoBehaviour
{
	public Sprite[] barStars;
	public Image spriteRenderer;
	public bool SpriteSet = false;

	private int _sortingLayer = 4;

	void OnEnable()
	{
		AdjustSorting(_sortingLayer);
	}

	public void ShowChallenge(GameId gameid)
	{
		int stars = PlatformPanelManager.Instance.GetChallengeTimes(gameid);
		spriteRenderer.sprite = barStars[stars];
		SpriteSet = true;
	}

	public void AdjustSorting(int sortOrder)
	{
		_sortingLayer= sortOrder;
	}
}
