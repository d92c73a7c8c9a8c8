/*
 * Detects a double click on a UI element from pointer down and up events, and raises onDoubleClick
 * at most once until Init or isTrigger clears the trigger.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DoubleClickButton : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
{
    private const float TIME_BTW_CLICK = 1f;

    public delegate void OnDoubleClick();
    public event OnDoubleClick onDoubleClick;

    private int _clickCount;
    private float _startClick;
    private bool _isTrigger;

    public bool isTrigger
    {
        get { return _isTrigger; }
        set { _isTrigger = value; }
    }

    public void Init()
    {
        _clickCount = 0;
        _isTrigger = false;
        _startClick = Time.time;
    }
    
    /// <summary>
    /// Down events flip the count between 0 and 1: a down at 0 sets it to 1, and a down at 1 resets
    /// it to 0.
    /// </summary>
    public void OnPointerDown(PointerEventData data)
    {
        if (_clickCount == 1)
        {
            _clickCount = 0;
            return;
        }

        _clickCount++;
    }

    /// <summary>
    /// An up with the count at 0 stores the time. An up with the count at 1 fires if less than 1 s
    /// has passed since that stored time. For example, an up at 3.0 s stores 3.0, the next down
    /// sets the count to 1, and an up at 3.6 s measures 0.6 s and fires.
    /// </summary>
    public void OnPointerUp(PointerEventData data)
    {
        if (_clickCount == 1)
        {
            float elapsedTime = Time.time - _startClick;
            if (elapsedTime < TIME_BTW_CLICK && !_isTrigger)
            {
                _isTrigger = true;
                if (onDoubleClick != null)
                {
                    onDoubleClick();
                }
            }
        }
        else
        {
            _startClick = Time.time;
        }
    }
}
