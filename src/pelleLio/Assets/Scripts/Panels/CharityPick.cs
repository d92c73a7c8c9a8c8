/*
 * Lists the charities from Constants.CHARITY_DATA on CharityObject children, one per entry, and
 * hides any extra children. OnPanelReady rebuilds every entry on the first showing of a cycle. On
 * later showings it only refreshes the pick state, and only when PlayerProfile.CharityID has
 * changed. After MAX_REFRESH further showings the cycle restarts with a full rebuild, and each
 * child receives this panel in AddListeners.
 */
using UnityEngine;
using UnityEngine.UI;
using TALNETRO;
using SimpleJSON;
using SmartLocalization;
using TMPro;

public class CharityPick : Panel {
	const int MAX_REFRESH = 5;

	public Button backButton;

	/// <summary>
	/// Showing counter: a full rebuild leaves it at 1, showings 2 to 5 only update, the sixth goes
	/// past MAX_REFRESH and resets it to 0, so the seventh rebuilds.
	/// </summary>
	int _count;
	CharityObject[] _charObjects;
	/// <summary>
	/// CharityID seen at the last check; a difference in OnPanelReady triggers the pick-only
	/// refresh.
	/// </summary>
	string _oldCharityID = "0";

	public CharityObject[] charObjects {
		get {
			return _charObjects;
		}
	}

	void OnEnable() {
		base.OnEnabled();

		if(_charObjects == null) {
			_charObjects = GetComponentsInChildren<CharityObject>(true);
		}
	}

	/// <summary>
	/// Children past the end of CHARITY_DATA are deactivated; updatePickOnly is passed straight to
	/// each SetupInfo.
	/// </summary>
	void SetObject(bool updatePickOnly = false) {
		if(_charObjects != null) {
			for(int i=0; i<_charObjects.Length; ++i) {
				if(i < Constants.CHARITY_DATA.Length) {
					string name = Constants.CHARITY_DATA[i].name;
					string logo = "https://www.fenletra.com"+Constants.CHARITY_DATA[i].logo;
					
					long donation = Constants.CHARITY_DATA[i].currentCredit;
					string charityid = Constants.CHARITY_DATA[i].charityId;

					_charObjects[i].gameObject.SetActive(true);
					_charObjects[i].SetupInfo(name, logo, donation, charityid, updatePickOnly);
				} else {
					_charObjects[i].gameObject.SetActive(false);
				}
			}
		}
	}

	void ClearObject() {
		if(_charObjects != null) {
			for(int i=0; i<_charObjects.Length; ++i) {
				_charObjects[i].Cleanup();
			}
		}
	}

	public override void Init() {
		base.Init();
		if(_charObjects == null) {
			_charObjects = GetComponentsInChildren<CharityObject>(true);
		}

		_oldCharityID = PlayerProfile.CharityID;

		_count = 0;
		_panelType = PANEL.CHARITY_PICK;
		_isShowStripPanel = true;
	}

	public override void OnPanelReady() {
		base.OnPanelReady();

		if(Constants.CHARITY_DATA != null) {
			if(_count == 0) {
				ClearObject();
				SetObject();
				_count++;
			} else {
				_count++;

				if(_oldCharityID != PlayerProfile.CharityID) {
					_oldCharityID = PlayerProfile.CharityID;
					SetObject(updatePickOnly: true);
				}

				if(_count > MAX_REFRESH) {
					_count = 0;
				}
			}
		} else {
			// Without data the counter goes back to 0, so the first showing after data arrives
			// does a full rebuild.
			_count = 0;
		}
	}

	public override void AddListeners() {
		base.AddListeners();
		backButton.onClick.AddListener(ClickBack);

		if(_charObjects != null) {
			for(int i=0; i<_charObjects.Length; ++i) {
				_charObjects[i].AddListeners(this);
			}
		}
	}

	public override void RemoveListeners() {
		backButton.onClick.RemoveAllListeners();

		if(_charObjects != null) {
			for(int i=0; i<_charObjects.Length; ++i) {
				_charObjects[i].RemoveAllListeners();
			}
		}
	}

	void ClickBack() {
		RemoveListeners();
		ForegroundManager.Instance.PlayTouchEffectBackwardSound();

		PanelManager.Instance.OpenPanel(PANEL.GAME_SELECTION);
	}
}
