/*
 * A selectable friend row that extends ImageLoader. Each click toggles a checkmark and raises the
 * static onSelectFriend event with the row and its new state. SetupInfo fills the row from a
 * FacebookFriend and resets the load flags, so that a later CanLoadInOrder call can start the
 * image step.
 */
using UnityEngine;
using UnityEngine.UI;
using LanlaTix;

[RequireComponent(typeof(Button))]
public class FriendList : ImageLoader
{
    public Image Checkmark;
    public Image Overlay;
    /// <summary>
    /// Raised after each click with the row and its new selection state. Because it is static, one
    /// listener sees every row.
    /// </summary>
    public delegate void OnSelectFriend(FriendList friend, bool isOn);
    public static event OnSelectFriend onSelectFriend;

    Button _button;
    int _index;
    bool _isSelected;
    string _name = string.Empty;
    string _id = string.Empty;
    string _email = string.Empty;

    public int Index {
        get {
            return _index;
        }

        set {
            _index = value;
        }
    }

    public string Name
    {
        get {
            return _name;
        }
    }

    public string Id
    {
        get {
            return _id;
        }
    }

    public string Email
    {
        get {
            return _email;
        }
    }

    /// <summary>
    /// Setting this updates the checkmark but, unlike a click, doesn't raise onSelectFriend.
    /// </summary>
    public bool IsSelected
    {
        get {
            return _isSelected;
        }

        set {
            _isSelected = value;
            Checkmark.gameObject.SetActive(_isSelected);
        }
    }

    /// <summary>
    /// The overlay is shown exactly while the button is not interactable.
    /// </summary>
    public bool Interactable
    {
        get {
            return _button.interactable;
        }

        set {
            _button.interactable = value;
            if (_button.interactable)
            {
                Overlay.gameObject.SetActive(false);
            }
            else
            {
                Overlay.gameObject.SetActive(true);
            }
        }

    }

    void Awake()
    {
        _isPause = false;
        _isSelected = false;
        // Friend rows keep the loading spinner hidden during image loads.
        _showLoader = false;
        _button = GetComponent<Button>();
        Overlay.gameObject.SetActive(false);
    }

    void OnEnable()
    {
        // Removing all listeners before adding keeps OnClick registered once, no matter how often
        // the row is enabled.
        _button.onClick.RemoveAllListeners();
        _button.onClick.AddListener(OnClick);
    }

    void OnDisable()
    {
        _button.onClick.RemoveAllListeners();
    }

    private void OnClick()
    {
        ForegroundManager.Instance.PlayTouchEffectForwardSound();
        _isSelected = !_isSelected;
        Checkmark.gameObject.SetActive(_isSelected);

        if (onSelectFriend != null)
        {
            onSelectFriend(this, _isSelected);
        }
    }

    #region PUBLIC FUNCTIONS

    public void SetupInfo(FacebookFriend data, bool isSelected = false)
    {
        _id = data.id;
        _name = data.name;
        _email = data.email;
        _isSelected = isSelected;
        CheckingName(data.name);

        Checkmark.gameObject.SetActive(_isSelected);

        // Resetting both load flags lets CanLoadInOrder start a fresh image step for the new
        // friend.
        _isLoaded = false;
        _isLoading = false;
    }

    public bool CanLoadInOrder()
    {
        // Acts only for an active row that is neither loaded nor loading. With an empty path and
        // id, CheckingLoadImage shows the default image and clears _isLoading again.
        if (gameObject.activeSelf && !_isLoaded && !_isLoading)
        {
            _isLoading = true;
            CheckingLoadImage(string.Empty, string.Empty);
            return true;
        }
        return false;
    }
    #endregion
}
