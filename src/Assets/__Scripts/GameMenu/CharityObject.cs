/*
 * Shows one charity as a clickable button built on ImageLoader. SetupInfo fills it with a
 * highlight colour, a multi-line name and an image. A click stores the slot index in
 * Constants.CURRENT_CHARITY and opens the charity scroll panel. The owning CharityPick passes
 * itself in through AddListeners, and OnClick removes this button's listeners and asks that panel
 * to remove its own before the panel switch.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class CharityObject : ImageLoader
{
    [Range(0f, 3f)]
    public int index;
    public Image background; // For charity pick highlight
    private CharityPick _panel;

    private Button _button;
    private string _fullName;
    private int _ticket;
    private string _id;

    private void Awake()
    {
        if (_button == null)
        {
            _button = GetComponent<Button>();
        }
    }

    #region UI functions
    /// <summary>
    /// Stores the panel for OnClick and subscribes OnClick, fetching the button lazily in case
    /// Awake has not run yet. Each call adds one more listener, so two calls without
    /// RemoveAllListeners in between make one click run OnClick twice.
    /// </summary>
    public void AddListeners(CharityPick panel)
    {
        _panel = panel;
        if (_button == null)
        {
            _button = GetComponent<Button>();
        }

        if (_button != null)
        {
            _button.onClick.AddListener(OnClick);
        }
    }

    public void RemoveAllListeners()
    {
        if (_button == null)
        {
            _button = GetComponent<Button>();
        }

        if (_button != null)
        {
            _button.onClick.RemoveAllListeners();
        }
    }

    private void OnClick()
    {
        RemoveAllListeners();
        _panel.RemoveListeners();
        ForegroundManager.Instance.PlayTouchEffectBackwardSound();
        // Publishes the slot index through a static, not the charity id; the Range attribute keeps
        // it between 0 and 3 in the inspector.
        Constants.CURRENT_CHARITY = index;
        PanelManager.Instance.OpenPanel(PANEL.CHARTIY_SCROLL);
    }
    #endregion

    #region Private Functions
    /// <summary>
    /// The charity whose id matches PlayerProfile.CharityID gets a purple background with white
    /// text, and every other one gets lavender with black text. With updatePickOnly true only these
    /// colours change, so a refresh after a new pick skips the name and image work.
    /// </summary>
    public void SetupInfo(string name, string url, long ticket, string id, bool updatePickOnly = false)
    {
        _id = id;
        if (_id == PlayerProfile.CharityID)
        {
            background.color = new Color(111/255f, 83/255f, 200/255f);
            userName.color = Color.white;
        }
        else
        {
            background.color = new Color(165/255f, 165/255f, 225/255f);
            userName.color = Color.black;
        }

        if (!updatePickOnly)
        {
            CheckingName(name);
            CheckingLoadImage(url);
        }
    }

    /// <summary>
    /// Each '|' starts a new line and every part is trimmed, so "A | B" becomes "A" and "B" on two
    /// lines.
    /// </summary>
    protected override void CheckingName(string name)
    {
        string[] names = name.Split('|');

        _fullName = names[0].Trim();
        for (int i = 1; i < names.Length; i++)
        {
            _fullName += System.Environment.NewLine + names[i].Trim();
        }
        userName.text = _fullName;
    }

    /// <summary>
    /// An empty path shows the default image. _link is only assigned while it is null, so a later
    /// call with a different url still loads the link stored first.
    /// </summary>
    protected override void CheckingLoadImage(string imagePath, string fbId = "")
    {
        if (imagePath != string.Empty)
        {
            if (_link == null)
            {
                _link = imagePath;
            }
            LoadImage();
        }
        else
        {
            ShowDefault();
        }
    }
    #endregion
}
