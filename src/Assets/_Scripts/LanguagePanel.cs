/*
 * Lists the available languages as buttons and switches the app language when one is pressed.
 * Awake builds the buttons once from the localization manager's language list. When that list is
 * null, it builds a single button for the supported system language, then sizes the scroll
 * content. OnEnable subscribes to language changes, and the handler shows the native name it
 * receives. AddListeners wires each button to a language by index, so button order must match the
 * language list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using SmartLocalization;
using UnityEngine.Events;

public class LanguagePanel : Panel
{
    /// <summary>
    /// Height per language button, used to size the scroll content.
    /// </summary>
    private const float BUTTON_SIZE = 164f;
    /// <summary>
    /// Grey step per button out of 255: button i gets (5 + 18*i)/255, so button 0 is 5/255 and
    /// button 3 is 59/255.
    /// </summary>
    private const float COLOR_INCREASE = 18f;

    public Text CurrentLanguage;
    public GameObject ButtonLanguage;

    private List<Button> _allButtons;
    private VerticalLayoutGroup _layoutGroup;

    public Button backButton;
    public RectTransform content;
    public ScrollRect scorllRect;

    private void OnEnable()
    {
        base.OnEnabled();
        if (_layoutGroup == null)
        {
            _layoutGroup = content.GetComponent<VerticalLayoutGroup>();
        }
        LocalizationManager.OnChangeLanguageEvent += OnLanguageChanged;
        // Subscribing before this call lets any change event it raises reach OnLanguageChanged.
        LocalizationManager.Instance.UpdateLanguage();
    }

    private void OnDisable()
    {
        LocalizationManager.OnChangeLanguageEvent -= OnLanguageChanged;
    }

    private void OnLanguageChanged(string nativeName)
    {
        CurrentLanguage.text = nativeName;
    }

    private void Awake()
    {
        // The null check means the buttons are built once per component, however often Awake's
        // work could be reached.
        if (_allButtons == null)
        {
            _allButtons = new List<Button>();
            if (LocalizationManager.Instance.GetAvailableLanguage != null)
            {
                for (int i = 0; i < LocalizationManager.Instance.GetAvailableLanguage.Count; i++)
                {
                    GameObject buttonLang = Instantiate(ButtonLanguage);
                    buttonLang.transform.SetParent(content.transform);
                    // Resets the local transform after parenting, so each button starts at the
                    // content origin, unscaled and unrotated, before the layout places it.
                    buttonLang.transform.localPosition = Vector3.zero;
                    buttonLang.transform.localScale = Vector3.one;
                    buttonLang.transform.localRotation = Quaternion.identity;

                    // Uses the first Text found, including inactive children, as the label.
                    Text lanNativeText = buttonLang.GetComponentsInChildren<Text>(true)[0];
                    lanNativeText.text = LocalizationManager.Instance.GetAvailableLanguage[i].nativeName;

                    Image image = buttonLang.GetComponent<Image>();
                    float color = (5f + COLOR_INCREASE * i) / 255f;
                    image.color = new Color(color, color, color);

                    Button button = buttonLang.GetComponent<Button>();
                    _allButtons.Add(button);
                }
            }
            else
            {
                // Fallback single button for the system language; unlike the list buttons, it gets
                // no grey tint.
                SmartCultureInfo systemLanguage = LanguageManager.Instance.GetSupportedSystemLanguage();
                GameObject buttonLang = Instantiate(ButtonLanguage);
                buttonLang.transform.SetParent(content.transform);
                buttonLang.transform.localPosition = Vector3.zero;
                buttonLang.transform.localScale = Vector3.one;
                buttonLang.transform.localRotation = Quaternion.identity;

                Text lanNativeText = buttonLang.GetComponentsInChildren<Text>(true)[0];
                lanNativeText.text = systemLanguage.nativeName;

                Button button = buttonLang.GetComponent<Button>();
                _allButtons.Add(button);
            }

            UpdateButtons();
        }
    }

    public override void Init()
    {
        base.Init();
        _panelType = PANEL.LANGUAGE;
        _isShowStripPanel = true;
    }

    public override void OnPanelReady()
    {
        base.OnPanelReady();
    }

    public override void AddListeners()
    {
        base.AddListeners();
        //set button listeners
        if (_allButtons != null && _allButtons.Count > 0)
        {
            for (int i = 0; i < _allButtons.Count; i++)
            {
                // Copies the loop index so each lambda keeps its own value. The language is looked
                // up at click time from the same list, or from the system language when the list
                // is null.
                int index = i;
                _allButtons[index].onClick.AddListener(()=>
                {
                    ForegroundManager.Instance.PlayTouchEffectForwardSound();
                    LocalizationManager.Instance.ChangeLanguage(LocalizationManager.Instance.GetAvailableLanguage != null ? LocalizationManager.Instance.GetAvailableLanguage[index].languageCode : LanguageManager.Instance.GetSupportedSystemLanguage().languageCode);
                });
            }
        }
        backButton.onClick.AddListener(ClickBack);
    }

    public override void RemoveListeners()
    {
        if (_allButtons != null && _allButtons.Count > 0)
        {
            for (int i = 0; i < _allButtons.Count; i++)
            {
                _allButtons[i].onClick.RemoveAllListeners();
            }
        }
        backButton.onClick.RemoveAllListeners();
    }

    #region private methods

    private void ClickBack()
    {
        ForegroundManager.Instance.PlayTouchEffectBackwardSound();
        OpenPanel(PANEL.ACCOUNT);
    }

    #endregion

    private void UpdateButtons()
    {
        if (_layoutGroup == null)
        {
            _layoutGroup = content.GetComponent<VerticalLayoutGroup>();
        }

        // For example, 3 languages with spacing 10 give 3*164 + 3*10 = 522.
        float groupHeight = _allButtons.Count * BUTTON_SIZE + _allButtons.Count * _layoutGroup.spacing;
        content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, groupHeight);
        // Scrolls the list back to its top so the first language shows.
        scorllRect.normalizedPosition = Vector2.one;
    }
}
