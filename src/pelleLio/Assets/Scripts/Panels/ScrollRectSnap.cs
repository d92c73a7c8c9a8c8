/*
 * Pages a horizontal ScrollRect one page at a time. SetDot rebuilds the dots by cloning the
 * template dot once per page and then hiding it; the dot count is the page count SetPage works
 * from. Init returns to page 0 and rewires next and previous to step one page. SetPage clamps the
 * index, scrolls, lights the current dot and raises onChangePage.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// A horizontal pager: one page at a time, a dot per page, next/previous buttons.
public class ScrollRectSnap : MonoBehaviour
{
	public delegate void OnChangePage();
	public event OnChangePage onChangePage;

	public ScrollRect scrollRect;
	public Image dot;
	public Button nextButton;
	public Button previousButton;

	private static readonly Color DOT_ON = Color.white;
	private static readonly Color DOT_OFF = new Color(1f, 1f, 1f, 0.4f);

	private List<Image> _dots = new List<Image>();
	private int _page;

	public void SetDot(int count)
	{
		for (int i = 0; i < _dots.Count; i++)
		{
			Destroy(_dots[i].gameObject);
		}
		_dots.Clear();

		for (int i = 0; i < count; i++)
		{
			GameObject o = Instantiate(dot.gameObject, dot.transform.parent);
			// Each clone is activated explicitly, because the template is hidden after the first
			// call.
			o.SetActive(true);
			_dots.Add(o.GetComponent<Image>());
		}
		dot.gameObject.SetActive(false);
	}

	public void Init()
	{
		_page = 0;

		nextButton.onClick.RemoveAllListeners();
		// The lambdas read _page at click time. Init only resets _page; the view and dots change
		// on the next SetPage call.
		nextButton.onClick.AddListener(() => SetPage(_page + 1));
		previousButton.onClick.RemoveAllListeners();
		previousButton.onClick.AddListener(() => SetPage(_page - 1));
	}

	public void SetPage(int index)
	{
		// With no dots the count is 1, so the page is always 0.
		int count = Mathf.Max(1, _dots.Count);
		_page = Mathf.Clamp(index, 0, count - 1);

		// Example: with 4 pages, page 2 scrolls to 2/3 ≈ 0.667. A single page stays at 0.
		scrollRect.normalizedPosition = new Vector2(count > 1 ? _page / (count - 1f) : 0f, 0f);
		for (int i = 0; i < _dots.Count; i++)
		{
			_dots[i].color = i == _page ? DOT_ON : DOT_OFF;
		}

		if (onChangePage != null)
		{
			onChangePage();
		}
	}
}
