using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanlaTix;

/// The Facebook invite popup: the player's friends, pick some (up to the limit) and send them an invite.
public class PopupInvite : StaticPopup
{
	public static List<FacebookFriend> Friends = new List<FacebookFriend>();
	public static bool LimitFriends;
	public static bool Invite50;
	public static int LimitNumber = 50;

	public FriendList friendPrefab;
	public Transform content;
	public Button inviteButton;
	public Text countText;

	private List<FriendList> _items = new List<FriendList>();
	private int _selected;

	void Awake()
	{
		type = POPUP.INVITE_FRIENDS;
	}

	public override void Show(System.Action onClosed)
	{
		base.Show(onClosed);

		for (int i = 0; i < _items.Count; i++)
		{
			Destroy(_items[i].gameObject);
		}
		_items.Clear();

		for (int i = 0; i < Friends.Count; i++)
		{
			FriendList item = Instantiate(friendPrefab.gameObject, content).GetComponent<FriendList>();
			item.gameObject.SetActive(true);
			item.Index = i;
			item.SetupInfo(Friends[i], Invite50 && i < LimitNumber);
			_items.Add(item);
		}

		_selected = Invite50 ? Mathf.Min(Friends.Count, LimitNumber) : 0;
		UpdateCount();

		FriendList.onSelectFriend += OnSelectFriend;
		inviteButton.onClick.RemoveAllListeners();
		inviteButton.onClick.AddListener(ClickInvite);
	}

	protected override void ClickClose()
	{
		FinishInvite();
		base.ClickClose();
	}

	private void OnSelectFriend(FriendList friend, bool isOn)
	{
		_selected += isOn ? 1 : -1;
		UpdateCount();
	}

	private void UpdateCount()
	{
		countText.text = _selected + (LimitFriends ? "/" + LimitNumber : string.Empty);

		bool full = LimitFriends && _selected >= LimitNumber;
		for (int i = 0; i < _items.Count; i++)
		{
			_items[i].Interactable = !full || _items[i].IsSelected;
		}
		inviteButton.interactable = _selected > 0;
	}

	private void ClickInvite()
	{
		ForegroundManager.Instance.PlayTouchEffectForwardSound();

		List<string> ids = new List<string>();
		string names = string.Empty;
		string emails = string.Empty;
		for (int i = 0; i < _items.Count; i++)
		{
			if (_items[i].IsSelected)
			{
				ids.Add(_items[i].Id);
				names += _items[i].Name + ",";
				emails += "$&$" + _items[i].Email + "$&$-,";
			}
		}
		if (ids.Count == 0)
		{
			return;
		}
		names = names.TrimEnd(',');
		emails = emails.TrimEnd(',');

		FacebookManager.Instance.SendInviteFriends(ids.ToArray(), (bool success) =>
		{
			if (success)
			{
				PlayerPrefs.SetString("BigTimeFacebookInvite", names);
				NetworkCommunication.Instance.AddPendingReferral(FacebookManager.Instance.GetSendingString(names, emails));
			}
		}, PlayerProfile.FirstName + " invited you to play Big Time");

		FinishInvite();
		Close();
	}

	private void FinishInvite()
	{
		FriendList.onSelectFriend -= OnSelectFriend;
		inviteButton.onClick.RemoveAllListeners();
		ForegroundManager.Instance.HideLoader();
		FacebookManager.IsInviteDone = true;
	}
}
