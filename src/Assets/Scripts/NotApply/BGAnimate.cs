/*
 * Scrolls a RectTransform sideways in a loop by stepping its local x through InvokeRepeating.
 */
using UnityEngine;
using TALNETRO;

[RequireComponent(typeof(RectTransform))]
public class BGAnimate : MonoBehaviour
{
    const float START_X = -304.0F;
    const float LIMIT_X = 300.0F;
    private RectTransform _rectTransForm;
    private float _currentX;

    void OnDestroy()
    {
        CancelInvoke("MoveBG");
    }

    void Awake()
    {
        _rectTransForm = GetComponent<RectTransform>();

        _currentX = START_X;
    }

    void Start()
    {
        _rectTransForm.SetLocalX(_currentX);

        // After 0.5 s, steps of 0.5 every 0.01 s carry x from -304 to 300 in 1208 steps, and then
        // x jumps back.
        InvokeRepeating("MoveBG", 0.5F, 0.01F);
    }

    void MoveBG()
    {
        if (_currentX >= LIMIT_X)
        {
            _currentX = START_X;
        }
        else
        {
            _currentX += 0.5F;
        }

        _rectTransForm.SetLocalX(_currentX);
    }
}
