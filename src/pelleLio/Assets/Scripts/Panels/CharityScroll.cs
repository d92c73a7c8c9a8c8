/*
 * Shows the charities as a snapping horizontal pager of CharityInfoObject children, each with its
 * name, blurb, logo, URL and percentage of Constants.MAX_CHARITY_TICKETS. OnEnable sets the page
 * dots and the layout width from the data count and opens the page at Constants.CURRENT_CHARITY.
 * Each logo sprite is taken from the CharityObject at the same index in charityPickPage, so that
 * panel's list must be filled in the same order. OnPanelReady uses the same showing cycle as
 * CharityPick, rebuilding on the first showing and again after MAX_REFRESH more.
 */
using UnityEngine;
using UnityEngine.UI;
using TALNETRO;
using SimpleJSON;
using SmartLocalization;
using TMPro;

public class CharityScroll : Panel {
	const int MAX_REFRESH = 5;
	const float MAX_WIDTH = 338.25f;

	public CharityPick charityPickPage;
	public Camera uiCamera;
	public Button backButton;
	public HorizontalLayoutGroup horizontalGroup;
	public ScrollRectSnap scrollRectSnap;
	public CharityInfoObject[] charities;

	int _count;
	RectTransform _rectTrans;

	void OnEnable() {
		base.OnEnabled();

		if(scrollRectSnap != null) {
			scrollRectSnap.SetDot(Constants.CHARITY_DATA != null ? Constants.CHARITY_DATA.Length : 0);

			scrollRectSnap.Init();

			// Removed in OnDisable; each page change calls SetTextScoll(true) on every entry.
			scrollRectSnap.onChangePage += OnChangePage;
			scrollRectSnap.SetPage(Constants.CURRENT_CHARITY);
		}

		if(charities == null) {
			charities = GetComponentsInChildren<CharityInfoObject>(true);
		}

		if(charities != null && Constants.CHARITY_DATA != null) {
			// Width comes from the data count, not the child count: three charities with spacing
			// 20 give 338.25 × 3 + 20 × 2 = 1054.75.
			float totalWidth = MAX_WIDTH * Constants.CHARITY_DATA.Length + horizontalGroup.spacing * (Constants.CHARITY_DATA.Length-1);

			_rectTrans = horizontalGroup.GetComponent<RectTransform>();
			_rectTrans.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, totalWidth);
		}
	}

	void OnDisable() {
		if(scrollRectSnap != null) {
			scrollRectSnap.onChangePage -= OnChangePage;
		}
	}

	void OnChangePage() {
		if(charities != null) {
			for(int i=0; i<charities.Length; ++i) {
				charities[i].SetTextScoll(true);
			}
		}
	}

	void SetObject() {
		if(charities != null) {
			int total = 0;

			for(int i=0; i<charities.Length; ++i) {
				if(i < Constants.CHARITY_DATA.Length) {
					string name = Constants.CHARITY_DATA[i].name;
					string blurb = Constants.CHARITY_DATA[i].blurb;
					string logo = "https://www.fenletra.com"+Constants.CHARITY_DATA[i].logo;
					long donation = Constants.CHARITY_DATA[i].currentCredit;
					string url = Constants.CHARITY_DATA[i].url;
					
					string charityid = Constants.CHARITY_DATA[i].charityId;

					charities[i].gameObject.SetActive(true);
					
					// Share of the maximum as a rounded percent: 1 of 3 tickets gives 0.333…, so
					// 33.
					float result = (float)donation / Constants.MAX_CHARITY_TICKETS;
					int percent = Mathf.RoundToInt(result * 100);

					total += percent;

					// Rounding drift goes to the last data entry: three shares of 33 total 99, so
					// the last becomes 34 and the shown percentages add up to 100.
					if(i == Constants.CHARITY_DATA.Length-1 && total != 100) {
						percent += 100 - total;
					}

					charities[i].SetupInfo(name, blurb, logo, percent, url, charityPickPage.charObjects[i].sprite, charityid);
				} else {
					charities[i].gameObject.SetActive(false);
				}
			}
		}
	}

	void ClearObject() {
		if(charities != null) {
			for(int i=0; i<charities.Length; ++i) {
				charities[i].Cleanup();
			}
		}
	}

	public override void Init() {
		base.Init();

		if(charities == null) {
			charities = GetComponentsInChildren<CharityInfoObject>(true);
		}

		_count = 0;
		_panelType = PANEL.CHARTIY_SCROLL;
		_isShowStripPanel = true;
	}

	public override void OnPanelReady() {
		base.OnPanelReady();

		// The first showing of a cycle clears and refills the entries; the counter only starts
		// once data exists, so a showing without data retries next time.
		if(_count == 0) {
			ClearObject();

			if(Constants.CHARITY_DATA != null) {
				SetObject();
				_count++;
			}
		} else {
			_count++;

			if(_count > MAX_REFRESH) {
				_count = 0;
			}
		}
	}

	public override void AddListeners() {
		base.AddListeners();
		backButton.onClick.AddListener(ClickBack);

		if(charities != null) {
			for(int i=0; i<charities.Length; ++i) {
				charities[i].AddListeners();
			}
		}
	}

	public override void RemoveListeners() {
		backButton.onClick.RemoveAllListeners();

		if(charities != null) {
			for(int i=0; i<charities.Length; ++i) {
				charities[i].RemoveAllListeners();
			}
		}
	}

	void ClickBack() {
		RemoveListeners();
		ForegroundManager.Instance.PlayTouchEffectBackwardSound();

		PanelManager.Instance.OpenPanel(PANEL.CHARITY_PICK);
	}
}
