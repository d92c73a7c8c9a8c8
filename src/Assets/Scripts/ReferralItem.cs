using UnityEngine;
using UnityEngine.UI;
using LanlaTix;
using TALNETRO;

/// A row of the invite status list: a friend who joined (earned) or whose tickets are pending.
public class ReferralItem : ImageLoader
{
	public Text amountText;
	public Text dateText;

	public void SetupInfo(EarnedList info)
	{
		Show(info.name, info.lastName, info.amount, info.created);
	}

	public void SetupInfo(INVITE_STATUS type, InviteData info)
	{
		Show(info.name, info.lastName, info.amount, info.created);
	}

	private void Show(string firstName, string lastName, long amount, string created)
	{
		CheckingName((firstName + " " + lastName).Trim());
		amountText.text = Conversion.AddCommas(amount);
		dateText.text = created ?? string.Empty;
		CheckingLoadImage(string.Empty);
	}
}
