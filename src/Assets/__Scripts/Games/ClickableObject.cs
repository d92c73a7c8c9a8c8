/*
 * Runs an end-game popup that opens with an animation, fills its TextMesh labels and closes on the
 * next mouse press once Clickable has been called. Closing plays a sound, starts the "Closing"
 * animation and hides the linked ShowEndGamePopup. It then passes the "Closed" state and CleanUp
 * to TimeManager; CleanUp destroys this object.
 */
using UnityEngine;
using TALNETRO;


[RequireComponent(typeof(Animator))]
public class ClickableObject : MonoBehaviour
{
    protected Animator _animator;
    public TextMesh[] _textMesh;

    private bool _isClickable;

    private ShowEndGamePopup _endgameScript;

    /// <summary>
    /// Labels set in the inspector are kept; otherwise every child TextMesh is collected, inactive
    /// ones included.
    /// </summary>
    protected void Init()
    {
        _animator = GetComponent<Animator>();
        if (_textMesh == null || _textMesh.Length == 0)
        {
            _textMesh = GetComponentsInChildren<TextMesh>(true);
        }

        _isClickable = false;
    }

    protected void CheckClick()
    {
        // Any left press counts, wherever it lands; clearing _isClickable first makes the close
        // run only once.
        if (_isClickable && Input.GetMouseButtonDown(0))
        {
            ForegroundManager.Instance.PlayTouchEffectForwardSound();
            _isClickable = false;
            _animator.Play("Closing");
            _endgameScript.HidePopup();

            TimeManager.Instance.AnimatorDelayed(_animator, "Closed", CleanUp, true);
        }
    }

    #region MonoBehaviours
    private void Awake()
    {
        Init();
    }

    private void Update()
    {
        CheckClick();
    }
    #endregion

    public void Open(ShowEndGamePopup endgameScript, string text)
    {
        _endgameScript = endgameScript;
        _textMesh[0].text = text;
        _animator.Play("Open");
    }

    /// <summary>
    /// text needs at least as many entries as there are labels.
    /// </summary>
    public void Open(ShowEndGamePopup endgameScript, string[] text)
    {
        _endgameScript = endgameScript;
        for (int i = 0; i < _textMesh.Length; i++)
        {
            _textMesh[i].text = text[i];
        }
        _animator.Play("Open");
    }

    public void Clickable()
    {
        _isClickable = true;
    }

    private void CleanUp()
    {
        Destroy(gameObject);
    }
}
