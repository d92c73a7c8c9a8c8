/*
 * Fills a scrollable content area with ReferralItem rows built from a JSON array, holding either
 * earned records or invite records. LoadItem clears the old rows first, creates one row per record
 * in reverse order and shows a dollar total. For invites it also sums the amounts into an
 * abbreviated ticket label. RefreshLayout then sizes the content and turns vertical scrolling on
 * only when the rows exceed a fixed height.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using LanlaTix;
using UnityEngine.UI;

[RequireComponent(typeof(VerticalLayoutGroup))]
public class InviteStatusContent : MonoBehaviour
{
    /// <summary>
    /// Content height above which vertical scrolling is switched on.
    /// </summary>
    const float MAX_HEIGHT = 665f;

    public ScrollRect scrollRect;
    public GameObject referralItemPrefab;
    public Text ticketAmount;
    public Text dollarAmount;
    public RectTransform myRectTransform;
    public VerticalLayoutGroup layout;
    public float itemHeight = 215f;

    int _children;
    INVITE_STATUS _type;
    string _data;
    List<ReferralItem> _referral;

    void Awake()
    {
        _children = 0;
    }

    /// <summary>
    /// Each row's Cleanup runs before its GameObject is destroyed, releasing its sprite and
    /// request. The list and the row count are then reset.
    /// </summary>
    void ClearObject()
    {
        if (_referral != null)
        {
            while (_referral.Count > 0)
            {
                _referral[0].Cleanup();
                Destroy(_referral[0].gameObject);
                _referral.RemoveAt(0);
            }
            _referral.Clear();
        }
        _referral = new List<ReferralItem>();
        _children = 0;
    }

    public void LoadItem(INVITE_STATUS type, string data)
    {
        ClearObject();
        _type = type;
        _data = data;

        if (_type == INVITE_STATUS.EARN)
        {
            List<EarnedList> inviteData = JsonConvert.DeserializeObject<List<EarnedList>>(_data);
            // Rows are created in reverse of the JSON order.
            inviteData.Reverse();
            for (int i=0; i<inviteData.Count; i++)
            {
                _children += 1;
                CreateObjectEarned(inviteData[i]);
            }
            inviteData.Clear();
        } else
        {
            List<InviteData> inviteData = JsonConvert.DeserializeObject<List<InviteData>>(_data);
            inviteData.Reverse();

            long amount = 0;
            for (int i = 0; i < inviteData.Count; i++)
            {
                amount += inviteData[i].amount;
                _children += 1;
                CreateObject(inviteData[i]);
            }
            inviteData.Clear();

            if (ticketAmount.IsActive())
            {
                // Amounts are formatted by slicing digits, which truncates rather than rounds.
                // 1,234,567 gives "1.23M", 12,345,678 gives "12.3M", and 123,456,789 gives 123 by
                // integer division, shown as "123M". Below one million, AddCommas is used.
                if (amount >= 1000000 && amount < 10000000)
                    ticketAmount.text = amount.ToString().Substring(0, 1) + "." + amount.ToString().Substring(1, 2) + "M";
                else if (amount >= 10000000 && amount < 100000000)
                    ticketAmount.text = amount.ToString().Substring(0, 2) + "." + amount.ToString().Substring(2, 1) + "M";
                else if (amount >= 100000000)
                    ticketAmount.text = (amount / 1000000).ToString() + "M";
                else
                    ticketAmount.text = TALNETRO.Conversion.AddCommas(amount);
            }
        }

        if (dollarAmount != null)
        {
            // The dollar amount is the row count times CashConstantAmount, shown to two decimals.
            // For example, 4 rows at 0.25 give "$1.00".
            float dollar = _children * Constants.CASH_DATA.CashConstantAmount;
            dollarAmount.text = "$" + string.Format("{0:0.00}", dollar);
        }
        RefreshLayout();
    }

    void CreateObjectEarned(EarnedList inviteData)
    {
        GameObject go = Instantiate(referralItemPrefab);
        // SetParent keeps the world transform, so the local position, rotation and scale are reset
        // afterwards to seat the row under the layout.
        go.transform.SetParent(myRectTransform.transform);
        go.transform.localPosition = Vector3.zero;
        go.transform.localEulerAngles = Vector3.zero;
        go.transform.localScale = Vector3.one;

        ReferralItem referralComponent = go.GetComponent<ReferralItem>();
        referralComponent.SetupInfo(inviteData);
        _referral.Add(referralComponent);
    }

    void CreateObject(InviteData inviteData)
    {
        GameObject go = Instantiate(referralItemPrefab);
        go.transform.SetParent(myRectTransform.transform);
        go.transform.localPosition = Vector3.zero;
        go.transform.localEulerAngles = Vector3.zero;
        go.transform.localScale = Vector3.one;

        ReferralItem referralComponent = go.GetComponent<ReferralItem>();
        referralComponent.SetupInfo(_type, inviteData);
        _referral.Add(referralComponent);
    }

    void RefreshLayout()
    {
        // With itemHeight 215 and spacing 10, three rows give 645 + 20 = 665, which doesn't exceed
        // MAX_HEIGHT, so scrolling stays off. Four rows give 880 and turn it on.
        float newHeight = itemHeight * _children + layout.spacing * (_children - 1);
        if (newHeight > MAX_HEIGHT)
        {
            scrollRect.vertical = true;
        } else
        {
            scrollRect.vertical = false;
        }
        // Resets the content's anchored position, so a reloaded list isn't left scrolled.
        myRectTransform.anchoredPosition = Vector2.zero;
        myRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newHeight);
    }
}
