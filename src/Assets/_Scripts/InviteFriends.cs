/*
 * Shows the player's referral code and an info line, and offers two ways to invite friends.
 * OnEnable caches the link and the upper-cased personal referral code once, then refills the info
 * text with the invite ticket amount and cash amount on every enable. Inviting opens the
 * invite-buttons panel. Sharing the code posts to Facebook for players flagged as Facebook users
 * and sends an email for everyone else. Both actions record an analytics event first.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Analytics;

public class InviteFriends : Panel
{
    public Button inviteFriends;
    public Button shareCode;
    public Button backButton;    
    public Text codeText;
    public LocalizedTextUI infoText;

    #region private vars
    private string _code;
    private string _link;

    #endregion

    private void OnEnable()
    {
        base.OnEnabled();
        if (_link == null)
        {
            _link = Constants.LINK_CODE;
        }

        // The code is set only once, and only when the profile has a non-empty one; until then
        // codeText keeps its current text and each later enable tries again.
        if (_code == null)
        {
            if(!string.IsNullOrEmpty(PlayerProfile.userRefInfo.personalRefCode))
            {
                _code = PlayerProfile.userRefInfo.personalRefCode.ToUpper();
                codeText.text = _code;
            }
        }

        // Two decimals, so 5 becomes "5.00"; the ticket amount picks the plural form, and both
        // values fill the text's placeholders.
        string cashAmountText = string.Format("{0:0.00}", Constants.CASH_DATA.CashConstantAmount);
        infoText.ReplaceWithStringAndPural(true, Constants.INVITE_TICKET_AMOUNT, new[] { TALNETRO.Conversion.AddCommas(Constants.INVITE_TICKET_AMOUNT), cashAmountText }, null, null);
    }

    public override void Init()
    {
        base.Init();
        _panelType = PANEL.INVITE_FRIENDS;
        _isShowStripPanel = true;
    }

    public override void OnPanelReady()
    {
        base.OnPanelReady();
    }

    public override void AddListeners()
    {
        base.AddListeners();
        inviteFriends.onClick.AddListener(OnInviteFriends);
        shareCode.onClick.AddListener(OnShareCode);
        backButton.onClick.AddListener(ClickBack);
    }

    public override void RemoveListeners()
    {
        inviteFriends.onClick.RemoveAllListeners();
        shareCode.onClick.RemoveAllListeners();
        backButton.onClick.RemoveAllListeners();
    }

    #region private methods

    private void OnInviteFriends()
    {
        Analytics.CustomEvent("Free Stuff", new Dictionary<string, object>
        {
            { "Type", "Offer" },
            { "Action", "Invite Friends With Code" }
        });
        ForegroundManager.Instance.PlayTouchEffectForwardSound();
        PanelManager.Instance.OpenPanel(PANEL.INVITE_BUTTONS);
    }

    private void OnShareCode()
    {
        Analytics.CustomEvent("Free Stuff", new Dictionary<string, object>
        {
            { "Type", "Offer" },
            { "Action", "Share Code With Friends" }
        });
        ForegroundManager.Instance.PlayTouchEffectForwardSound();        
        string message = Constants.REFERRAL_MSG(Constants.INVITE_TICKET_AMOUNT, Pots.Instance.CurrentPot.EndSize, false);
        string subject = PlayerProfile.FirstName + " invited you to play Big Time";
        // A stored value of 1 marks a Facebook user; a missing key or any other value falls back
        // to the email share.
        if (PlayerPrefs.GetInt("BigTimeFacebookUser", 0) == 1)
        {
            FacebookManager.Instance.ShareUsOnFacebook("https://images.example/s/img/game_BT.jpg", message, subject, Constants.LINK_CODE);
        }
        else
        {
            NativeManager.Instance.SendEmailMessage(message, subject, string.Empty, true);
        }
    }

    private void ClickBack()
    {
        ForegroundManager.Instance.PlayTouchEffectBackwardSound();
        PanelManager.Instance.OpenPanel(PANEL.ACCOUNT);
    }

    #endregion
}
