/*
 * Fills and shows the one dialog with the texts and callbacks of a single request; a button click
 * hides it and reports the chosen value. ForegroundManager passes its queue hook as onClosed, so
 * each close lets the next queued popup open.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// The dialog popup of the foreground: a title, a body, one or two buttons and, for the cash out, an e-mail field.
public class PopupDialog : MonoBehaviour
{
	public Text title;
	public Text body;
	public Button positiveButton;
	public Text positiveText;
	public Button negativeButton;
	public Text negativeText;
	public InputField emailInput;

	private Action<string> _onPositive;
	private Action<string> _onNegative;
	private Action _onClosed;
	private bool _withInput;

	public void Show(string titleText, string bodyText, string positive, string negative, TextAnchor align, bool withInput,
		Action<string> onPositive, Action<string> onNegative, Action onClosed)
	{
		_onPositive = onPositive;
		_onNegative = onNegative;
		_onClosed = onClosed;
		_withInput = withInput;

		title.text = titleText ?? string.Empty;
		body.text = bodyText ?? string.Empty;
		body.alignment = align;

		positiveText.text = positive ?? string.Empty;
		// The listeners are replaced on each Show, so handlers set up for an earlier dialog never
		// fire.
		positiveButton.onClick.RemoveAllListeners();
		positiveButton.onClick.AddListener(ClickPositive);

		// A null or empty negative label hides the second button and its text.
		bool hasNegative = !string.IsNullOrEmpty(negative);
		negativeText.text = hasNegative ? negative : string.Empty;
		negativeButton.onClick.RemoveAllListeners();
		negativeButton.onClick.AddListener(ClickNegative);

		emailInput.text = string.Empty;

		gameObject.SetActive(true);
		title.gameObject.SetActive(true);
		body.gameObject.SetActive(true);
		positiveButton.gameObject.SetActive(true);
		positiveText.gameObject.SetActive(true);
		negativeButton.gameObject.SetActive(hasNegative);
		negativeText.gameObject.SetActive(hasNegative);
		emailInput.gameObject.SetActive(withInput);
	}

	private void ClickPositive()
	{
		ForegroundManager.Instance.PlayTouchEffectForwardSound();
		// With the e-mail field shown, the positive callback gets the typed text instead of the
		// button label.
		Close(_onPositive, _withInput ? emailInput.text : positiveText.text);
	}

	private void ClickNegative()
	{
		ForegroundManager.Instance.PlayTouchEffectBackwardSound();
		Close(_onNegative, negativeText.text);
	}

	private void Close(Action<string> callback, string value)
	{
		positiveButton.onClick.RemoveAllListeners();
		negativeButton.onClick.RemoveAllListeners();
		gameObject.SetActive(false);

		// The callbacks are cleared before they run, so a callback that opens this dialog again
		// keeps its new callbacks. The button's callback runs before onClosed.
		Action onClosed = _onClosed;
		_onPositive = null;
		_onNegative = null;
		_onClosed = null;

		if (callback != null)
		{
			callback(value);
		}

		if (onClosed != null)
		{
			onClosed();
		}
	}
}
