/*
 * Shows the invite popup with one row for each entry in the static Friends list, rebuilt each time
 * the popup is shown. The close button hides the loader and marks the invite as done. The invite
 * button hands off to FacebookManager and then closes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanlaTix;

/// The Facebook invite popup: the player's friends, and a button that invites them.
public class PopupInvite : StaticPopup
{
	public static List<FacebookFriend> Friends = new List<FacebookFriend>();
	public static bool LimitFriends;
	public static bool Invite50;
	public static int LimitNumber = 50;

	public FriendList friendPrefab;
	public Transform content;
	public Button inviteButton;

	private List<FriendList> _items = new List<FriendList>();

	void Awake()
	{
		// The popup type is set in code, so whatever the inspector holds is replaced.
		type = POPUP.INVITE_FRIENDS;
	}

	public override void Show(System.Action onClosed)
	{
		// The base call wires the close button and activates the popup before the rows are built.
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
			// Example: with 80 friends and Invite50 set, rows 0 to 49 get true and rows 50 to 79
			// get false.
			item.SetupInfo(Friends[i], Invite50 && i < LimitNumber);
			_items.Add(item);
		}

		inviteButton.onClick.RemoveAllListeners();
		inviteButton.onClick.AddListener(ClickInvite);
	}

	protected override void ClickClose()
	{
		ForegroundManager.Instance.HideLoader();
		FacebookManager.IsInviteDone = true;
		base.ClickClose();
	}

	// Invites through FacebookManager's own sending (its friends, up to 50, and their pending referrals).
	private void ClickInvite()
	{
		ForegroundManager.Instance.PlayTouchEffectForwardSound();
		FacebookManager.Instance.Invite50Friends();
		// Close is called directly, so HideLoader and IsInviteDone from ClickClose do not run
		// here.
		Close();
	}
}
