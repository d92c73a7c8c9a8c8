/*
 * Panel for spending rewards: converting tickets into cash and cashing out a cash balance, with
 * ShowButtons choosing which actions are visible. The transfer flow checks the transaction window,
 * confirms in a two-button popup, then decrypts the player's ticket balance and sends an encrypted
 * ticket count to the server. The cash-out flow requires a minimum balance and asks for an email.
 * It validates the email and stores it in the shared cash data before calling the claim. Both
 * server calls show the loader first.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class InviteStatus : Panel
{
    private const long kTransferAmount = 10000;
    /// <summary>
    /// Minimum cash balance needed before the cash-out email prompt is offered.
    /// </summary>
    private const float kMinCash = 10;

    public Toggle earnedButton;
    public Toggle pendingButton;
    public Button backButton;
    public Button paypalButton;
    public Button transferButton;

    private void OnEnable()
    {
        base.OnEnabled();
        // Each enable resets the toggles to the earned view.
        earnedButton.isOn = true;
        pendingButton.isOn = false;
    }

    public override void Init()
    {
        base.Init();
        _panelType = PANEL.INVITE_STATUS;
        _isShowStripPanel = true;
    }

    public override void OnPanelReady()
    {
        base.OnPanelReady();
    }

    public override void AddListeners()
    {
        base.AddListeners();
        backButton.onClick.AddListener(ClickBack);
        paypalButton.onClick.AddListener(ClickPaypal);
        transferButton.onClick.AddListener(ClickTransfer);
    }

    public override void RemoveListeners()
    {
        backButton.onClick.RemoveAllListeners();
        paypalButton.onClick.RemoveAllListeners();
        transferButton.onClick.RemoveAllListeners();
    }

    #region private methods

    private void ClickTransfer()
    {
        // While SkipTransactions is true the transfer stops at an info popup, before any sound or
        // confirmation.
        if (ForegroundManager.Instance.SkipTransactions())
        {
            ForegroundManager.Instance.OpenPopup1Btn(POPUP.TICKET_EARNED, "The wallet is offline for 15 minutes around the draw time. All will be up and running again soon. Good luck tonight!", "Info", "Ok");
            return;
        }
        ForegroundManager.Instance.PlayTouchEffectBackwardSound();
        // The ticket count is encrypted when the button is pressed and captured by the confirm
        // callback, so the amount sent is the one read at that moment.
        string encryptValue = TALNETRO.Encryption.Encrypt("<encryption-code-word>", "<encryption-password>", Constants.CASH_DATA.CashConstantTicket);
        string convertedTickets = TALNETRO.Conversion.AddCommas(Constants.CASH_DATA.CashConstantTicket);        
        string convertedAmounts = string.Format("{0:0.00}", Constants.CASH_DATA.CashConstantAmount);
        ForegroundManager.Instance.OpenPopup2Btn(POPUP.SIMPLE_DIALOG, "Convert <color=#ffcc00>" + convertedTickets + "</color> tickets \ninto <color=#ffcc00>$" + convertedAmounts + "</color>?", "Convert Tickets", "Ok", "Cancel", (string str) =>
        {
            // The balance is decrypted only after confirmation. For example, a balance of 12,000
            // against a conversion of 10,000 tickets passes, while 9,000 gets the not-enough
            // popup.
            long playerBalance = TALNETRO.Encryption.DecryptLong("<encryption-code-word>", "<encryption-password>", PlayerProfile.DrawPoints);
            if (playerBalance >= Constants.CASH_DATA.CashConstantTicket)
            {
                // A conversion amount of 0 passes the balance check for any balance, so it is
                // caught here and no request is sent.
                if (Constants.CASH_DATA.CashConstantTicket == 0)
                {
                    ForegroundManager.Instance.OpenPopup1Btn(POPUP.VERSION_AVAILABLE, "Sorry we are unable to convert 0 tickets at this time.", "Info", "Ok");
                }
                else
                {
                    ForegroundManager.Instance.ShowLoader(true);
                    NetworkCommunication.Instance.TransferCash(encryptValue);                   
                }
            }
            else
            {
                ForegroundManager.Instance.OpenPopup1Btn(POPUP.VERSION_AVAILABLE, "You don't have enough tickets, watch videos or play more games for tickets!", "Info", "Ok");
            }
        });
    }

    private void ClickBack()
    {
        ForegroundManager.Instance.PlayTouchEffectBackwardSound();
        OpenPanel(PANEL.GAME_SELECTION);
    }

    private void ClickPaypal()
    {
        ForegroundManager.Instance.PlayTouchEffectBackwardSound();
        // For example, a balance of 9.99 is below 10 and shows the minimum message with "10.00",
        // while 10 or more opens the email prompt.
        if(Constants.CASH_DATA.CashBalance >= kMinCash)
        {
            string[] messages = new string[]{"Please enter your Paypal account" + Environment.NewLine + "email address.", "The funds will be deposited within" + Environment.NewLine + "7 days."};     
            ForegroundManager.Instance.OpenCashOutPopup(messages, "Cashed Out", "Awesome", "Cancel", (string email) => 
            {
                // An empty or badly formed email opens the invalid-email popup and sends nothing;
                // a valid one is stored in the shared cash data before CashClaim is called.
                if(!string.IsNullOrEmpty(email) && ValidateEmail(email))
                {
                    ForegroundManager.Instance.ShowLoader(true);
                    Constants.CASH_DATA.CashEmail = email;
                    NetworkCommunication.Instance.CashClaim();
                }
                else
                {
                    ForegroundManager.Instance.OpenPopupSpecial(POPUP.EMAIL_FAIL, Constants.GetSpecialInfo("email_invalid"));
                }
            });
        }
        else
        {
            string minCashText = string.Format("{0:0.00}", kMinCash);
            ForegroundManager.Instance.OpenPopup1Btn(POPUP.SIMPLE_DIALOG, "You must have a minimum balance of $" + minCashText + " to cash out.", "Info", "Ok");
        }
    }

    public void ShowButtons(INVITE_STATUS status)
    {
        // INVITES shows all three buttons; TICKETS and any other value leave only the back button
        // visible.
        switch (status)
        {
            case INVITE_STATUS.INVITES:
                {
                    backButton.gameObject.SetActive(true);
                    paypalButton.gameObject.SetActive(true);
                    transferButton.gameObject.SetActive(true);
                }
                break;
            case INVITE_STATUS.TICKETS:
            default:
                {
                    backButton.gameObject.SetActive(true);
                    paypalButton.gameObject.SetActive(false);
                    transferButton.gameObject.SetActive(false);
                }
                break;
        }
    }

    #endregion
}
