/*
 * One tab of an invite-status panel, for either earned or pending referrals. When enabled it
 * requests its list from NetworkCommunication, listens for the result, and shows the list or a
 * placeholder. Results are cached: a request is made only when the tab isn't loaded yet, and every
 * fifth disable, or a global pending-update flag, forces a refetch. The earned tab also reacts to
 * cash claims, ticket transfers and cash updates by refreshing its three balance labels, and it
 * refetches its list after a transfer.
 */
using UnityEngine;
using UnityEngine.UI;
using TALNETRO;

public class InviteStatusToggle : MonoBehaviour
{
    /// <summary>
    /// Number of disables after which the next enable refetches the list.
    /// </summary>
    const int LOAD_TIME = 5;

    public GameObject listObject;
    public GameObject defaultObject;
    public InviteStatusContent content;
    public INVITE_STATUS type;
    public Text balance;
    public Text processing;
    public Text cashedout;

    /// <summary>
    /// Set before a post-transfer refetch, so that OnSucceed hides the loader when the list
    /// arrives.
    /// </summary>
    bool _isReload;
    bool _isLoaded;
    /// <summary>
    /// Counts disables since the last forced reload.
    /// </summary>
    int count;

    InviteStatus _panel;

    void Awake()
    {
        _panel = GetComponentInParent<InviteStatus>();
        count = 0;
        _isLoaded = false;
        _isReload = false;
    }

    void OnEnable()
    {
        if (gameObject.activeSelf)
        {
            _panel.ShowButtons(type);

            // Once 5 disables have passed, the cache is dropped so the list is fetched again.
            if (count >= LOAD_TIME)
            {
                count = 0;
                _isLoaded = false;
            }

            // The earned tab requests its list and the user info only when not loaded, but it
            // re-subscribes on every enable, matching the unconditional removals in OnDisable.
            if (type == INVITE_STATUS.EARN)
            {
                if (!_isLoaded)
                {
                    _isLoaded = true;
                    _isReload = false;
                    ForegroundManager.Instance.ShowLoader(true);
                    NetworkCommunication.Instance.GetEarnedList();
                    NetworkCommunication.Instance.GetUserInfo();
                }
                NetworkCommunication.OnEarnedListSucceed += OnSucceed;
                NetworkCommunication.OnEarnedListFailed += OnFailed;
                StripPanel.onUpdateCash += OnUpdateCash;
                NetworkCommunication.OnCashClaim += HandleOnCashClaim;
                NetworkCommunication.OnTransferTicket += HandleOnTransferTicket;
            } else
            {
                // The global flag forces one refetch of the pending list and is cleared here.
                if (_isLoaded && Constants.NEED_PENDING_UPDATE)
                {
                    Constants.NEED_PENDING_UPDATE = false;
                    _isLoaded = false;
                }

                // Pending handlers are subscribed only when a request is made. OnDisable's
                // removals do nothing when nothing was added.
                if (!_isLoaded)
                {
                    _isLoaded = true;
                    NetworkCommunication.Instance.GetPendingReferralList();
                    NetworkCommunication.OnPendingListSucceed += OnSucceed;
                    NetworkCommunication.OnPendingListFailed += OnFailed;
                }
            }
        }
    }

    void OnDisable()
    {
        if (type == INVITE_STATUS.EARN)
        {
            NetworkCommunication.OnEarnedListSucceed -= OnSucceed;
            NetworkCommunication.OnEarnedListFailed -= OnFailed;
            StripPanel.onUpdateCash -= OnUpdateCash;
            NetworkCommunication.OnCashClaim -= HandleOnCashClaim;
            NetworkCommunication.OnTransferTicket -= HandleOnTransferTicket;
        } else
        {
            NetworkCommunication.OnPendingListSucceed -= OnSucceed;
            NetworkCommunication.OnPendingListFailed -= OnFailed;
        }
        count += 1;
    }

    void HandleOnCashClaim(bool success)
    {
        if (success)
        {
            Constants.CASH_DATA.UpdateCashData();
            OnUpdateCash(true);
        } else
        {
            ForegroundManager.Instance.HideLoader();
            ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo("err_problem"), null, null, null, null, TextAnchor.UpperCenter, BUTTON_NUM.NONE);
        }
    }

    void HandleOnTransferTicket(bool success)
    {
        if (success)
        {
            // The ticket cost is subtracted from the decrypted draw points. The re-encrypted
            // result is stored in the profile and the offline cache, which is then saved, and
            // CashConstantAmount is credited to the cash balance.
            long balance = Encryption.DecryptLong("ENCRYPTION_KEY_PLACEHOLDER", "awesome-application", PlayerProfile.DrawPoints) - Constants.CASH_DATA.CashConstantTicket;
            PlayerProfile.DrawPoints = Encryption.Encrypt("ENCRYPTION_KEY_PLACEHOLDER", "awesome-application", balance);
            OfflineCache.Instance.Data.DrawPoints = PlayerProfile.DrawPoints;
            OfflineCache.Instance.SaveSerializeOnly("bigtime-offline");
            ForegroundManager.Instance.stripPanel.UpdateTicketOnly(true);

            Constants.CASH_DATA.AddCashBalance(Constants.CASH_DATA.CashConstantAmount);

            OnUpdateCash(true);

            // OnUpdateCash has just hidden the loader, so it is shown again for the earned-list
            // reload.
            ForegroundManager.Instance.ShowLoader(true);
            _isReload = true;
            NetworkCommunication.Instance.GetEarnedList();
        } else
        {
            ForegroundManager.Instance.HideLoader();
        }
    }



    void OnUpdateCash(bool success)
    {
        // The three labels are rewritten only on success; the loader is hidden either way.
        if (success)
        {
            if (balance != null)
            {
                balance.text = "$ " + string.Format("{0:0.00}", Constants.CASH_DATA.CashBalance);
            }

            if (processing != null)
            {
                processing.text = "$ " + string.Format("{0:0.00}", Constants.CASH_DATA.PendingBalance);
            }

            if (cashedout != null)
            {
                cashedout.text = "$ " + string.Format("{0:0.00}", Constants.CASH_DATA.CashedOutBalance);
            }

        }

        ForegroundManager.Instance.HideLoader();
    }

    void OnSucceed(string data)
    {
        // "[]" is an empty JSON array response.
        if (data != "[]")
        {
            listObject.SetActive(true);
            defaultObject.SetActive(false);
            content.LoadItem(type, data);

            if (_isReload)
            {
                _isReload = false;
                ForegroundManager.Instance.HideLoader();
            } else
            {
                // On a first earned-list load, the loader is left showing here; pending loads hide
                // it.
                if (type == INVITE_STATUS.PENDING)
                    ForegroundManager.Instance.HideLoader();
            }
        } else
        {
            // An empty pending list shows the placeholder. An empty earned list still shows the
            // list view and refreshes the cash labels, which also hides the loader.
            if (type == INVITE_STATUS.PENDING)
            {
                defaultObject.SetActive(true);
                listObject.SetActive(false);
                ForegroundManager.Instance.HideLoader();
            } else
            {
                listObject.SetActive(true);
                defaultObject.SetActive(false);
                OnUpdateCash(true);
            }
        }
    }

    void OnFailed()
    {
        Debug.Log("Failed");
        defaultObject.SetActive(true);
        listObject.SetActive(false);

        // _isLoaded is cleared only when offline, so the next enable retries. Any other failure
        // stays cached until a reload is forced.
        if (!NetworkListener.Instance.Connected)
        {
            _isLoaded = false;
        }
    }
}
