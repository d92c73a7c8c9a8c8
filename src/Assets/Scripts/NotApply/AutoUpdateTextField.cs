/*
 * Shows a count in a Text and resizes its RectTransform width to fit the string.
 */
using UnityEngine;
using UnityEngine.UI;
using TALNETRO;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(Text))]
public class AutoUpdateTextField : MonoBehaviour
{
    const float CHAR_START_SIZE = 140f;
    const float CHAR_SIZE = 50f;
    public Text textField;
    public RectTransform rectTransform;

    private long _count;

    void Awake()
    {
        if (rectTransform == null)
            rectTransform = GetComponent<RectTransform>();

        if (textField == null)
            textField = GetComponent<Text>();
    }

    public void UpdateAverageTicket(long newCount, bool isShow = true)
    {
        _count = newCount;
        string toText = Conversion.AddCommas(_count);

        // The width grows by 50 per character over a base of 140, so five characters give 4 × 50 +
        // 140 = 340. The width is applied even when the text is then cleared.
        var setSize = (toText.Length - 1) * CHAR_SIZE + CHAR_START_SIZE;
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, setSize);

        textField.text = toText;
        if (!isShow && _count == 0)
        {
            textField.text = string.Empty;
        }
    }
}
