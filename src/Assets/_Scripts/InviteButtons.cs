/*
 * Shows the invite channels and sizes their vertical layout to fit the buttons left visible.
 * OnEnable hides the Facebook and WhatsApp buttons when the native layer reports they can't send,
 * and it subscribes to the contact-list events. SMS and email clicks record the contact type and
 * ask the native layer for contacts. The reply arrives in OnGetContactLists, which hands the data
 * and type to ContactLists through static fields before opening the contact list panel. Facebook
 * and WhatsApp clicks send a referral message directly.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class InviteButtons : Panel
{
    /// <summary>
    /// Height given to each invite button when the group height is computed.
    /// </summary>
    private const float BUTTON_HEIGHT = 160f;

    public Button smsButton;
    public Button emailButton;
    public Button facebookButton;
    public Button whatsAppButton;
    public RectTransform layoutGroup;
    public Button backButton;

    #region private vars
    private CONTACT_TYPE _contactType;
    /// <summary>
    /// Visible button count, reset to 4 on every enable and lowered by one for each hidden channel.
    /// </summary>
    private int _buttonCount = 4;

    private VerticalLayoutGroup _verticalLayout;
    #endregion

    private void OnEnable()
    {
        base.OnEnabled();
        _buttonCount = 4;
        if (_verticalLayout == null)
        {
            _verticalLayout = layoutGroup.GetComponent<VerticalLayoutGroup>();
        }
        if (NativeManager.Instance.CanSendFBMessage() == false)
        {
            _buttonCount--;            
            facebookButton.gameObject.SetActive(false);
        }
        
        if (NativeManager.Instance.CanSendWhatsAppMessage() == false)
        {
            _buttonCount--;            
            whatsAppButton.gameObject.SetActive(false);
        }

        // SMS and email contact requests reply through the same handler, and _contactType tells
        // them apart; OnDisable unsubscribes so a disabled panel gets no replies.
        NativeManager.getContactListSMSEvent += OnGetContactLists;
        NativeManager.getContactListEMAILEvent += OnGetContactLists;

        UpdateButtons();
    }

    private void OnDisable()
    {
        NativeManager.getContactListSMSEvent -= OnGetContactLists;
        NativeManager.getContactListEMAILEvent -= OnGetContactLists;
    }

    private void OnGetContactLists(string data)
    {
        Debug.Log("OnGetContactLists = " + data);
        // A native reply of "error" and an empty JSON array "[]" both open the same contact-list
        // popup; any other text is treated as contact data.
        if (data == "error")
        {
            //popup
            ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo("contact_list"));
        }
        else if (data == "[]")
        {
            //popup
            ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo("contact_list"));
        }
        else
        {
            // These static fields carry the data to the contact list panel, so they are set before
            // OpenPanel.
            ContactLists.TYPE = _contactType;
            ContactLists.DATA = data;
            PanelManager.Instance.OpenPanel(PANEL.CONTACT_LIST);
        }
    }

    private void UpdateButtons()
    {
        // Buttons plus the gaps between them: with 4 buttons and spacing 20, 4*160 + 3*20 = 700;
        // with both optional channels hidden, 2*160 + 20 = 340.
        float groupHeight = _buttonCount * BUTTON_HEIGHT + (_buttonCount - 1) * _verticalLayout.spacing;
        layoutGroup.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, groupHeight);
    }

    public override void Init()
    {
        base.Init();
        _panelType = PANEL.INVITE_BUTTONS;
        _isShowStripPanel = true;
    }

    public override void OnPanelReady()
    {
        base.OnPanelReady();
    }

    public override void AddListeners()
    {
        base.AddListeners();
        smsButton.onClick.AddListener(OnSMSClick);
        emailButton.onClick.AddListener(OnEmailClick);
        facebookButton.onClick.AddListener(OnFacebookClick);
        whatsAppButton.onClick.AddListener(OnWhatsAppClick);
        backButton.onClick.AddListener(ClickBack);
    }

    public override void RemoveListeners()
    {
        smsButton.onClick.RemoveAllListeners();
        emailButton.onClick.RemoveAllListeners();
        facebookButton.onClick.RemoveAllListeners();
        whatsAppButton.onClick.RemoveAllListeners();
        backButton.onClick.RemoveAllListeners();
    }

    #region private methods

    private void OnSMSClick()
    {
        ForegroundManager.Instance.PlayTouchEffectForwardSound();
        _contactType = CONTACT_TYPE.SMS;
        NativeManager.Instance.AskForContactSMS();
    }

    private void OnEmailClick()
    {
        ForegroundManager.Instance.PlayTouchEffectForwardSound();
        _contactType = CONTACT_TYPE.EMAIL;
        NativeManager.Instance.AskForContactEMAIL();
    }

    private void OnFacebookClick()
    {
        ForegroundManager.Instance.PlayTouchEffectForwardSound();
        // Sends only while the button's object is active.
        if (facebookButton.gameObject.activeSelf)
        {
            // Message built from the invite ticket amount and the current pot's end size.
            string message = Constants.REFERRAL_MSG(Constants.INVITE_TICKET_AMOUNT, Pots.Instance.CurrentPot.EndSize, true);
            NativeManager.Instance.SendFBMessage(Constants.LINK_CODE, message, string.Empty, "https://images.example/s/img/game_BT.jpg", message);
        }
    }

    private void OnWhatsAppClick()
    {
        ForegroundManager.Instance.PlayTouchEffectForwardSound();
        if (whatsAppButton.gameObject.activeSelf)
        {
            string message = Constants.REFERRAL_MSG(Constants.INVITE_TICKET_AMOUNT, Pots.Instance.CurrentPot.EndSize, true);
            NativeManager.Instance.SendWhatsAppMessage(message);
        }
    }

    private void ClickBack()
    {
        ForegroundManager.Instance.PlayTouchEffectBackwardSound();
        PanelManager.Instance.OpenPanel(PANEL.INVITE_FRIENDS);
    }

    #endregion
}
