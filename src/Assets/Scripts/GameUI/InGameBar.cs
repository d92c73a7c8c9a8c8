/*
 * Abstract base for UI bars that slide in from off-screen, stay for a while, then slide out.
 * SetPosition, called from a subclass's Show, puts the bar 800 units above or left of centre at
 * zero alpha and starts the sequence. Update eases the bar to the origin while fading it in,
 * waits, then moves it to the opposite offset while fading it out, and finally calls Hide.
 * Subclasses supply Initialize, which Start runs, along with Show and Hide. SetText routes text to
 * the LocalizedTextUI found among the children.
 */
using UnityEngine;
using TALNETRO;

[RequireComponent(typeof(CanvasGroup))]
public abstract class InGameBar : MonoBehaviour
{
    /// <summary>
    /// A squared-distance threshold: 0.01 squared means the bar snaps once it is within 0.1 units
    /// of its target.
    /// </summary>
    private const float kMaxDist = 0.01f;
    private const float kOffSetPos = 800f;

    [Range(0.1f, 200f)]
    public float Speed = 20.0f;

    [Range(0.0f, 10.0f)]
    public float WaitTime = 2.0f;

    [Range(0.0f, 5.0f)]
    public float WaitForClick = 0.5f;

    public bool IsVertical = false;

    private CanvasGroup _canvasGroup;
    private LocalizedTextUI _infoText;

    private bool _isUpdating;
    private bool _isFadeOut;
    /// <summary>
    /// Starts true so that the first Update after SetPosition moves the bar instead of counting
    /// wait time.
    /// </summary>
    private bool _isFading = true;
    private float _fadeDeltaTime;
    /// <summary>
    /// Time spent resting at the centre, reset to zero each time the bar arrives there.
    /// </summary>
    private float _deltaTime = 0.0f;
    /// <summary>
    /// The exit target mirrors the start offset. Vertical bars enter from +800 y and leave toward
    /// -800 y; horizontal bars enter from -800 x and leave toward +800 x.
    /// </summary>
    private Vector3 _endPos;

    public abstract void Initialize();

    public abstract void Show();

    public abstract void Hide();

    protected void SetText(string key, string[] replaces = null, string[] colorCode = null)
    {
        // With an empty key and replacements, only substitutions are made into the current text.
        // With an empty key and no replacements, nothing changes.
        if (key != string.Empty)
        {
            if (replaces != null)
            {
                _infoText.UpdateKeyAndReplaceString(key, replaces, colorCode);
            }
            else
            {
                _infoText.UpdateKey(key);
            }
        }
        else if (replaces != null)
        {
            _infoText.ReplaceWithString(replaces, colorCode);
        }
    }

    protected void SetPosition()
    {
        if(IsVertical)
        {
            transform.localPosition = new Vector3(0, kOffSetPos, 0);
        }
        else
        {
            transform.localPosition = new Vector3(-kOffSetPos, 0, 0);
        }

        // Resets all motion state, so calling Show again restarts the slide-in from the offset.
        _canvasGroup.alpha = 0.0f;
        _fadeDeltaTime = 0;
        _isFadeOut = false;
        _isFading = true;
        _isUpdating = true;
    }

    private void Awake()
    {
        _canvasGroup = GetComponent<CanvasGroup>();
        _infoText = GetComponentInChildren<LocalizedTextUI>();

        _isUpdating = false;
        _isFadeOut = false;
        _isFading = true;

        _canvasGroup.alpha = 0.0f;
        _fadeDeltaTime = 0;

        if(IsVertical)
        {
            _endPos = new Vector3(0, -kOffSetPos, 0);
        }
        else
        {
            _endPos = new Vector3(kOffSetPos, 0, 0);
        }

        // Doubled once at Awake, so the effective lerp factor is twice the inspector value.
        Speed *= 2f;
    }

    private void Start()
    {
        Initialize();
    }

    private void Update()
    {
        if (_isUpdating)
        {
            if (_isFading)
            {
                if (!_isFadeOut)
                {
                    var dist = Vector3.SqrMagnitude(Vector3.zero - transform.localPosition);
                    if (dist > kMaxDist)
                    {
                        // The ease input grows by 5% of frame time, capped at 1. Speed * ease is
                        // the fraction of the remaining distance covered per frame, so with Speed
                        // 40 the bar jumps straight to the target once the eased value reaches
                        // 0.025.
                        _fadeDeltaTime = Mathf.Min(_fadeDeltaTime + Time.deltaTime * 0.05f, 1);

                        var se = Utilities.Ease(_fadeDeltaTime, EaseType.In);
                        transform.localPosition = Vector3.Lerp(transform.localPosition, Vector3.zero, Speed * se);
                        _canvasGroup.alpha = Mathf.Lerp(_canvasGroup.alpha, 1, Speed * se);
                    }
                    else
                    {
                        // Snaps to exact values and starts the wait timer from zero.
                        _canvasGroup.alpha = 1.0f;
                        transform.localPosition = Vector3.zero;
                        _fadeDeltaTime = 0;
                        _deltaTime = 0;
                        _isFading = false;
                    }
                }
                else
                {
                    var dist = Vector3.SqrMagnitude(_endPos - transform.localPosition);
                    if (dist > kMaxDist)
                    {
                        // The exit ease input grows at half the entry rate, 2.5% of frame time.
                        _fadeDeltaTime = Mathf.Min(_fadeDeltaTime + Time.deltaTime * 0.025f, 1);
                        var se = Utilities.Ease(_fadeDeltaTime, EaseType.Out);
                        transform.localPosition = Vector3.Lerp(transform.localPosition, _endPos, Speed * se);
                        _canvasGroup.alpha = Mathf.Lerp(_canvasGroup.alpha, 0, Speed * se);
                    }
                    else
                    {
                        _canvasGroup.alpha = 0.0f;
                        _fadeDeltaTime = 0;
                        transform.localPosition = _endPos;
                        _isUpdating = false;

                        // Hide runs after motion stops and _isUpdating is cleared, so subclasses
                        // can destroy the object here.
                        Hide();
                    }
                }
            }
            else
            {
                _deltaTime += Time.deltaTime;

                // A WaitTime of zero disables the timeout, so only a left click starts the exit.
                if (WaitTime == 0)
                {
                    if (Input.GetMouseButtonDown(0))
                    {
                        _fadeDeltaTime = 0;
                        _isFading = true;
                        _isFadeOut = true;
                    }
                }
                else if (_deltaTime >= WaitTime)
                {
                    _fadeDeltaTime = 0;
                    _isFading = true;
                    _isFadeOut = true;
                }
                else if (_deltaTime >= WaitForClick && _deltaTime < WaitTime)
                {
                    if (Input.GetMouseButtonDown(0))
                    {
                        _fadeDeltaTime = 0;
                        _isFading = true;
                        _isFadeOut = true;
                    }
                }
            }
        }
    }
}
