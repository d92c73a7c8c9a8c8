/*
 * Shows or hides each configured free-reward button based on stored player preferences, then
 * resizes this panel's RectTransform to fit only the visible buttons. RefreshLayout runs in Start,
 * again on every later enable, and whenever FreeButton.onRefresh fires while the panel is enabled.
 * The height is the visible count times itemHeight plus the layout spacing between them.
 */
using UnityEngine;
using UnityEngine.UI;
using TALNETRO;

[RequireComponent(typeof(VerticalLayoutGroup))]
public class FreePanelContent : MonoBehaviour
{
    /// <summary>
    /// Height of one visible button row. For example, with 250 and a layout spacing of 10, three
    /// visible buttons give 3×250 + 2×10 = 770.
    /// </summary>
    public float itemHeight = 250f;

    public FreeButton[] freeButtons;

    RectTransform _rectTransform;
    VerticalLayoutGroup _layout;
    /// <summary>
    /// Count of active buttons, rebuilt from zero on every refresh.
    /// </summary>
    int _children;
    bool _isInit;

    void OnEnable()
    {
        // On the first enable, Start hasn't run yet, so _isInit is false and the refresh is left
        // to Start. Later enables refresh at once, because the preferences may have changed while
        // the panel was disabled.
        if (_isInit)
        {
            RefreshLayout();
        }

        // This subscription is paired with the removal in OnDisable, so only enabled panels react
        // to FreeButton.onRefresh.
        FreeButton.onRefresh += RefreshLayout;
    }

    void OnDisable()
    {
        FreeButton.onRefresh -= RefreshLayout;
    }

    void Awake()
    {
        _layout = GetComponent<VerticalLayoutGroup>();
        _rectTransform = GetComponent<RectTransform>();
        _children = 0;
    }

    void Start()
    {
        RefreshLayout();

        if (!_isInit)
        {
            _isInit = true;
        }
    }

    public void RefreshLayout()
    {
        _children = 0;
        for (int i=0; i<freeButtons.Length; i++)
        {
            // Each case decides one button kind's visibility from PlayerPrefs. TWEET leaves its
            // button's active state as it is.
            switch (freeButtons[i].ButtonType)
            {
                case FreeButton.TYPE.INVITE_50:
                {
                    // The invite button is shown only when the Facebook-user flag equals exactly
                    // 1.
                    if (PlayerPrefs.GetInt("BigTimeFacebookUser", 0) != 1)
                    {
                        freeButtons[i].gameObject.SetActive(false);
                    } else
                    {
                        freeButtons[i].gameObject.SetActive(true);
                    }
                    break;
                }
                case FreeButton.TYPE.FOLLOW_TWEET:
                {
                    // Each default is the encryption of 0 under the same key and salt used to
                    // decrypt it below. An absent preference therefore decrypts to 0, meaning not
                    // followed.
                    string foll0Twit = Encryption.Encrypt("ENCRYPTION_KEY_PLACEHOLDER", "follTwit", 0);
                    string followedC = PlayerPrefs.GetString("BigTimePlayerFollowedUsOnTwitter", foll0Twit);
                    string foll1Twit = Encryption.Encrypt("ENCRYPTION_KEY_PLACEHOLDER", "foll1Twit", 0);
                    string followedT = PlayerPrefs.GetString("btfut", foll1Twit);
                    string foll2Twit = Encryption.Encrypt("ENCRYPTION_KEY_PLACEHOLDER", "foll2Twet", 0);
                    string followed = PlayerPrefs.GetString("pft", foll2Twit);
                    // The same preference name is read both as a plain int and as an encrypted
                    // string, covering both stored forms.
                    int oldKey = PlayerPrefs.GetInt("BigTimePlayerFollowedUsOnTwitter", 0);
                    int oldTwit = Encryption.DecryptInt("ENCRYPTION_KEY_PLACEHOLDER", "follTwit", followedC);
                    int freeT = Encryption.DecryptInt("ENCRYPTION_KEY_PLACEHOLDER", "foll1Twit", followedT);
                    int free = Encryption.DecryptInt("ENCRYPTION_KEY_PLACEHOLDER", "foll2Twet", followed);

                    // When neither encrypted flag is set, the plain-named preference is deleted.
                    // If it had recorded a follow in either form, 1 is carried into both encrypted
                    // preferences so the button stays hidden.
                    if (freeT == 0 && free == 0)
                    {
                        PlayerPrefs.DeleteKey("BigTimePlayerFollowedUsOnTwitter");
                        if (oldKey == 1 || oldTwit == 1)
                        {
                            string freeFreeT = Encryption.Encrypt("ENCRYPTION_KEY_PLACEHOLDER", "foll1Twit", 1);
                            string freeFree = Encryption.Encrypt("ENCRYPTION_KEY_PLACEHOLDER", "foll2Twet", 1);
                            PlayerPrefs.SetString("btfut", freeFreeT);
                            PlayerPrefs.SetString("pft", freeFree);
                            freeT = 1;
                            free = 1;
                        }
                    }

                    // Either encrypted flag being nonzero hides the follow button.
                    if (freeT != 0 || free != 0)
                    {
                        freeButtons[i].gameObject.SetActive(false);
                    } else
                    {
                        freeButtons[i].gameObject.SetActive(true);
                    }
                    break;
                }
                case FreeButton.TYPE.TWEET:
                {
                    break;
                }
                case FreeButton.TYPE.LIKE_FB:
                {
                    if (PlayerPrefs.GetInt("BigTimePlayerLikedUsOnFacebook", 0) != 0)
                    {
                        freeButtons[i].gameObject.SetActive(false);
                    } else
                    {
                        freeButtons[i].gameObject.SetActive(true);
                    }
                    break;
                }
                case FreeButton.TYPE.SHARE_FB:
                {
                    if (PlayerPrefs.GetInt("BigTimeFacebookUser", 0) != 1)
                    {
                        freeButtons[i].gameObject.SetActive(false);
                    } else
                    {
                        freeButtons[i].gameObject.SetActive(true);
                    }
                    break;
                }
                case FreeButton.TYPE.CONNECT_FB:
                {
                    // The connect button is hidden for Facebook users. Otherwise it is shown only
                    // while no guest ID is stored, and hidden once one exists.
                    if (PlayerPrefs.GetInt("BigTimeFacebookUser", 0) == 1)
                    {
                        freeButtons[i].gameObject.SetActive(false);
                    } else
                    {
                        if (PlayerPrefs.GetString("BigTimeGuestID", string.Empty) == string.Empty)
                        {
                            if (!freeButtons[i].gameObject.activeSelf)
                                freeButtons[i].gameObject.SetActive(true);
                        } else
                        {
                            freeButtons[i].gameObject.SetActive(false);
                        }
                    }
                    break;
                }
            }
        }

        // Counting runs after all the SetActive calls, so the height matches what was just shown.
        // activeSelf ignores the parents' state.
        for (int i=0; i<freeButtons.Length; i++)
        {
            if (freeButtons[i].gameObject.activeSelf)
            {
                _children += 1;
            }
        }

        // Max clamps the spacing term, so zero visible buttons give a height of 0 rather than a
        // negative value.
        float newHeight = itemHeight * _children + _layout.spacing * Mathf.Max(_children - 1, 0);
        _rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newHeight);
    }
}
