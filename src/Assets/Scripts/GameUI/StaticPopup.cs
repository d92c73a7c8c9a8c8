using System;
using UnityEngine;
using UnityEngine.UI;

/// A foreground popup with fixed content (tutorial slides, character info, invites), closed with its button.
public class StaticPopup : MonoBehaviour
{
	public POPUP type;
	public Button closeButton;

	private Action _onClosed;

	public virtual void Show(Action onClosed)
	{
		_onClosed = onClosed;
		closeButton.onClick.RemoveAllListeners();
		closeButton.onClick.AddListener(ClickClose);
		gameObject.SetActive(true);
	}

	protected virtual void ClickClose()
	{
		ForegroundManager.Instance.PlayTouchEffectBackwardSound();
		Close();
	}

	protected void Close()
	{
		closeButton.onClick.RemoveAllListeners();
		gameObject.SetActive(false);

		Action onClosed = _onClosed;
		_onClosed = null;
		if (onClosed != null)
		{
			onClosed();
		}
	}
}
