/*
 * Shows a searchable list of contacts, lets the user pick several, and sends them a referral by
 * SMS or by email. The static TYPE and DATA fields choose between phone and email and supply the
 * contacts. On enable, LoadData deserializes DATA as JSON into phone or email records, sorts them
 * by name and creates one button per record; each button's index is its position in the sorted
 * array. Clicks arrive through the static ButtonContactName.onclickButton event and update _index,
 * the selected positions. The recipient properties and the *NameToSend properties read _index to
 * build their strings. When the native send reports "Sent", the selection is reported to
 * NetworkCommunication as a pending referral.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Newtonsoft.Json;
using TALNETRO;

public class ContactLists : Panel
{
	/// <summary>
	/// Content heights above this turn on vertical scrolling in RefreshLayout; at or below it the
	/// list does not scroll.
	/// </summary>
	private const float MAX_HEIGHT = 860f;
	/// <summary>
	/// Height of one contact button; RefreshLayout multiplies it by the visible count and adds the
	/// layout's spacing.
	/// </summary>
	private const float BUTTON_HEIGHT = 156f;

	/// <summary>
	/// Static inputs read on every enable: TYPE picks phone or email handling and DATA is the JSON
	/// contact list. Both must be set before the panel is enabled, and TYPE also decides which
	/// native event OnDisable unsubscribes from.
	/// </summary>
	public static CONTACT_TYPE TYPE;
	public static string DATA;

	public GameObject contactBtnPrefab;
	public RectTransform content;
	public ScrollRect scrollRect;
	public InputField searchInput;
	public Image magnifing;
	public Button clearButton;
	public Button sendButton;
	public Button backButton;
	
	private VerticalLayoutGroup _verticalLayout;

	private PhoneContactList[] _phoneLists;
	private EmailContactList[] _emailLists;
	private string[] _allContact;
	/// <summary>
	/// Positions of the selected contacts in the sorted _phoneLists or _emailLists array, in
	/// selection order and without duplicates.
	/// </summary>
	private List<int> _index;

	private List<ButtonContactName> _contactButtons;

	private bool _isFirstTime;

	/// <summary>
	/// Joins every phone number of each selected contact with commas and drops the trailing comma;
	/// e.g. selections holding ["1","2"] and ["3"] give "1,2,3". Expects at least one number in
	/// total.
	/// </summary>
	public string phones
	{
		get
		{
			string str = string.Empty;

			for (int i = 0; i < _index.Count; i++)
			{
				int data_size = _phoneLists[_index[i]].phones.Length;
				for (int j = 0; j < data_size; j++)
				{
					str += _phoneLists[_index[i]].phones[j] + ",";
				}
			}

			str = str.Substring(0, str.Length - 1);
			return str;
		}
	}

	/// <summary>
	/// Same as phones, but over the email addresses of the selected email contacts.
	/// </summary>
	public string emails
	{
		get
		{
			string str = string.Empty;

			for (int i = 0; i < _index.Count; i++)
			{
				int data_size = _emailLists[_index[i]].emails.Length;
				for (int j = 0; j < data_size; j++)
				{
					str += _emailLists[_index[i]].emails[j] + ",";
				}
			}

			str = str.Substring(0, str.Length - 1);
			return str;
		}
	}

	/// <summary>
	/// Joins each selected contact's nameAndLastAndData with '|', e.g. "A" and "B" give "A|B"; this
	/// is the string reported as a pending referral.
	/// </summary>
	public string phonesNameToSend
	{
		get
		{
			string str = string.Empty;

			for (int i = 0; i < _index.Count; i++)
			{
				str += _phoneLists[_index[i]].nameAndLastAndData + "|";
			}

			str = str.Substring(0, str.Length - 1);
			return str;
		}
	}

	public string emailsNameToSend
	{
		get
		{
			string str = string.Empty;

			for (int i = 0; i < _index.Count; i++)
			{
				str += _emailLists[_index[i]].nameAndLastAndData + "|";
			}

			str = str.Substring(0, str.Length - 1);
			return str;
		}
	}

	private void OnEnable()
	{
		// Stays disabled until OnContactButtonClick records a selection; _index is recreated so
		// picks from a previous visit do not carry over.
		sendButton.interactable = false;

		_index = new List<int>();

		if (_contactButtons == null)
		{
			_contactButtons = new List<ButtonContactName>();
		}

		if (_verticalLayout == null)
		{
			_verticalLayout = content.GetComponent<VerticalLayoutGroup>();
		}

		// Resets the search UI to its empty state so every button LoadData creates starts visible.
		searchInput.text = string.Empty;
		magnifing.gameObject.SetActive(true);
		clearButton.gameObject.SetActive(false);

		LoadData();
		ButtonContactName.onclickButton += OnContactButtonClick;

		// Subscribes only to the native result that matches TYPE; OnDisable removes the same one
		// by checking TYPE again.
		if (TYPE == CONTACT_TYPE.phone)
			NativeManager.smsFinishedEvent += OnSMSFinish;
		else
			NativeManager.emailFinishedEvent += OnEMAILFinish;

		OnEnabled();
	}

	private void OnDisable()
	{
		// Made interactable again in OnPanelReady once the panel has finished opening.
		searchInput.interactable = false;

		ButtonContactName.onclickButton -= OnContactButtonClick;
		
		if (TYPE == CONTACT_TYPE.phone)
			NativeManager.smsFinishedEvent -= OnSMSFinish;
		else
			NativeManager.emailFinishedEvent -= OnEMAILFinish;
		
		// Destroys every spawned button so the next LoadData rebuilds the list from the current
		// DATA.
		while (_contactButtons.Count > 0)
		{
			GameObject tobDestroy = _contactButtons[0].gameObject;
			Destroy(tobDestroy);
			_contactButtons.RemoveAt(0);
		}

		if (_contactButtons.Count > 0)
		{
			_contactButtons.Clear();
		}

		_index.Clear();
	}

	private void OnSMSFinish(string data)
	{
		// Only the exact result "Sent" reports a referral; the names come from the selection as it
		// stands when the callback arrives.
		if (data == "Sent")
		{
			NetworkCommunication.Instance.AddPendingReferral(phonesNameToSend);
		}
	}

	private void OnEMAILFinish(string data)
	{
		if (data == "Sent")
		{
			Debug.Log("EmailNameToSend = " + emailsNameToSend);
			NetworkCommunication.Instance.AddPendingReferral(emailsNameToSend);
		}
	}

	private void OnContactButtonClick(ButtonContactName btn)
	{
		// Copies the button's isSelected state into _index; the Contains checks stop repeated
		// clicks from adding or removing an index twice. The send button is enabled exactly when
		// at least one contact is selected.
		if (btn.isSelected)
		{
			if (!_index.Contains(btn.index))
			{
				_index.Add(btn.index);
			}
		}
		else
		{
			if (_index.Contains(btn.index))
			{
				_index.Remove(btn.index);
			}
		}

		if (_index.Count > 0)
		{
			sendButton.interactable = true;
		}
		else
		{
			sendButton.interactable = false;
		}
	}

	#region implemented abstract members of Panel
	public override void Init ()
	{
		base.Init ();

		_panelType = PANEL.CONTACT_LIST;
		_isShowStripPanel = true;
	}

	public override void OnPanelReady ()
	{
		base.OnPanelReady ();

		searchInput.interactable = true;
	}

	#endregion

	private void LoadData()
	{
		if (_contactButtons == null)
		{
			_contactButtons = new List<ButtonContactName>();
		}

		int contactSize = 0;

		if (TYPE == CONTACT_TYPE.phone)
		{
			if (DATA != null)
			{
				// Sorts by name with string.CompareTo before creating buttons, so button i and
				// array element i are the same contact and btn.index works as an array position.
				List<PhoneContactList> contactList = JsonConvert.DeserializeObject<List<PhoneContactList>>(DATA);

				if (contactList.Count > 1)
					contactList.Sort((b1, b2) => b1.name.CompareTo(b2.name));

				_phoneLists = contactList.ToArray();

				contactSize = _phoneLists.Length;

				for (int i = 0; i < contactSize; i++)
				{
					CreateButtonObject(_phoneLists[i].name, i);
				}

				contactList.Clear();
			}
		}
		else
		{
			if (DATA != null)
			{
				List<EmailContactList> contactList = JsonConvert.DeserializeObject<List<EmailContactList>>(DATA);

				if (contactList.Count > 1)
					contactList.Sort((b1, b2) => b1.name.CompareTo(b2.name));

				_emailLists = contactList.ToArray();

				contactSize = _emailLists.Length;

				for (int i = 0; i < contactSize; i++)
				{
					CreateButtonObject(_emailLists[i].name, i);
				}

				contactList.Clear();
			}
		}
		
		// When DATA is null, no buttons are made and the layout is sized for a count of zero.
		RefreshLayout(contactSize);
	}

	/// <summary>
	/// Hides every button, then shows those whose text contains the query, ignoring case. E.g. "an"
	/// over Ann, Bob and Dan shows Ann and Dan and sizes the content for 2. The number of matches
	/// drives RefreshLayout, not the order of the children.
	/// </summary>
	private void OnSearch(string text = "")
	{
		int currentSize = _contactButtons.Count;

		for (int i = 0; i < _contactButtons.Count; i++)
		{
			_contactButtons[i].gameObject.SetActive(false);
		}

		if (text == string.Empty)
		{
			for (int i = 0; i < _contactButtons.Count; i++)
			{
				_contactButtons[i].gameObject.SetActive(true);
			}
		}
		else
		{
			List<ButtonContactName> _searchedButtons = new List<ButtonContactName>();
			for (int i = 0; i < _contactButtons.Count; i++)
			{
				if (_contactButtons[i].text.ToLower().IndexOf(text.ToLower()) != -1)
				{
					_contactButtons[i].gameObject.SetActive(true);
					_searchedButtons.Add(_contactButtons[i]);
				}
				else
				{
					_contactButtons[i].gameObject.SetActive(false);
				}
			}

			if (_searchedButtons.Count > 1)
				_searchedButtons.Sort((b1, b2) => b1.text.CompareTo(b2.text));

			currentSize = _searchedButtons.Count;
		}

		RefreshLayout(currentSize);
	}

	private void RefreshLayout(int count)
	{
		// E.g. 6 buttons with spacing 10 give 6*156 + 5*10 = 986, which is above 860, so scrolling
		// is turned on.
		float targetHeight = count * BUTTON_HEIGHT + (count - 1) * _verticalLayout.spacing;

		if (targetHeight > MAX_HEIGHT)
		{
			scrollRect.vertical = true;
		}
		else
		{
			scrollRect.vertical = false;
		}

		// Scrolls back to the top whenever the list is rebuilt or filtered.
		content.anchoredPosition = Vector2.zero;
		content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, targetHeight);
	}

	private void CreateButtonObject(string name, int index)
	{
		GameObject btn = Instantiate<GameObject>(contactBtnPrefab);
		// Parented under content so the VerticalLayoutGroup positions it. Local position, rotation
		// and scale are reset because SetParent keeps the world transform by default.
		btn.transform.SetParent(content.transform);
		btn.transform.localPosition = Vector3.zero;
		btn.transform.localEulerAngles = Vector3.zero;
		btn.transform.localScale = Vector3.one;
		ButtonContactName btnContact = btn.GetComponent<ButtonContactName>();
		btnContact.index = index;
		btnContact.text = name;
		_contactButtons.Add(btnContact);
	}

	#region Listeners
	public override void AddListeners ()
	{
		base.AddListeners ();

		searchInput.onValueChanged.AddListener(OnTextChange);
		clearButton.onClick.AddListener(ClickClear);
		sendButton.onClick.AddListener(ClickSend);
		backButton.onClick.AddListener(ClickBack);
	}

	public override void RemoveListeners ()
	{
		searchInput.onValueChanged.RemoveAllListeners();
		clearButton.onClick.RemoveAllListeners();
		sendButton.onClick.RemoveAllListeners();
		backButton.onClick.RemoveAllListeners();
	}

	/// <summary>
	/// Recipients come from the current selection: comma-joined numbers for SMS, or comma-joined
	/// addresses for email with a subject built from the player's first name.
	/// </summary>
	private void ClickSend()
	{
		string message = Constants.REFERRAL_MSG(Constants.INVITE_TICKET_AMOUNT, Pots.Instance.CurrentPot.EndSize, true);
		string subject = PlayerProfile.FirstName + " invited you to play Big Time";

		if (TYPE == CONTACT_TYPE.phone)
			NativeManager.Instance.SendSMSMessage(message, phones);
		else
			NativeManager.Instance.SendEmailMessage(message, subject, emails, true);
	}

	private void OnTextChange(string value)
	{
		// Shows the clear button in place of the magnifier while the field has text, then filters
		// the list.
		if (value != string.Empty)
		{
			magnifing.gameObject.SetActive(false);
			clearButton.gameObject.SetActive(true);
		}
		else
		{
			magnifing.gameObject.SetActive(true);
			clearButton.gameObject.SetActive(false);
		}

		OnSearch(value);
	}

	private void ClickClear()
	{
		// Acts only while the clear button is showing, and restores the unfiltered list.
		if (clearButton.gameObject.activeSelf)
		{
			searchInput.text = string.Empty;
			magnifing.gameObject.SetActive(true);
			clearButton.gameObject.SetActive(false);
			OnSearch(string.Empty);
		}
	}
	
	private void ClickBack()
	{
		ForegroundManager.Instance.PlayTouchEffectBackwardSound();
		PanelManager.Instance.OpenPanel(PANEL.INVITE_BUTTONS);		
	}
	#endregion
}
