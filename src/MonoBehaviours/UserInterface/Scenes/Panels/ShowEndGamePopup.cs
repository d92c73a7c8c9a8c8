/*
 * Each ShowPopup instantiates a new, active copy of popupPrefab under this object and passes it
 * the text. After CLICKABLE_DELAY seconds (0.5) it makes the popup clickable. HidePopup only
 * raises the static onPopupClosed; it neither finds nor destroys any popup.
 */
using System;
using System.Collections;
using UnityEngine;

/// The end game popups of the game over panel (challenge done, level up): a tap closes them.
public class ShowEndGamePopup : MonoBehaviour
{
	private const float CLICKABLE_DELAY = 0.5f;

	public static event Action onPopupClosed;

	public ClickableObject popupPrefab;

	public void ShowPopup(string[] texts)
	{
		CreatePopup().Open(this, texts);
	}

	public void ShowPopup(string text)
	{
		CreatePopup().Open(this, text);
	}

	public void HidePopup()
	{
		if (onPopupClosed != null)
		{
			onPopupClosed();
		}
	}

	private ClickableObject CreatePopup()
	{
		GameObject o = Instantiate(popupPrefab.gameObject, transform);
		o.SetActive(true);
		ClickableObject popup = o.GetComponent<ClickableObject>();
		StartCoroutine(WaitForClickable(popup));
		return popup;
	}

	private IEnumerator WaitForClickable(ClickableObject popup)
	{
		yield return new WaitForSeconds(CLICKABLE_DELAY);

		// The popup can be destroyed during the wait; Unity's null check then skips it.
		if (popup != null)
		{
			popup.Clickable();
		}
	}
}
