/*
 * Moves the alpha of this object's Image and every child Image toward one target, by 0.05 each
 * frame or all in one frame when instant is set. FadeOut and FadeIn only record the target and
 * flags. Update does the stepping and clears the fading flag once every counted Image has reached
 * the target. IsHidden reads only the root Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameFadeAnimation : MonoBehaviour
{
    private bool _isFading;

    private bool _instant;

    /// <summary>
    /// One target is shared by the root and all child Images.
    /// </summary>
    private float _targetAlphaValue = 1.0f;

    /// <summary>
    /// The step is applied per frame with no time scaling, so going from alpha 1 to 0 takes 20
    /// frames whatever the frame rate.
    /// </summary>
    private float _deltaAlphaInterval = 0.05f;

    /// <summary>
    /// FadeOut and FadeIn differ only in their default target; either one moves alpha in whichever
    /// direction the target requires, so FadeOut(1.0f) raises alpha.
    /// </summary>
    public void FadeOut(float toVal = 0.0f, bool instant = false)
    {
        _targetAlphaValue = toVal;
        _isFading = true;
        _instant = instant;
    }

    public void FadeIn(float toVal = 1.0f, bool instant = false)
    {
        _targetAlphaValue = toVal;
        _isFading = true;
        _instant = instant;
    }

    /// <summary>
    /// Returns false while a fade is running or when there is no root Image, even if the alpha is
    /// already 0.
    /// </summary>
    public bool IsHidden()
    {
        Image comp = gameObject.GetComponent<Image>();
        if (comp != null && _isFading == false)
        {
            if (comp.color.a <= 0.0f)
            {
                return true;
            }
        }
        return false;
    }

    void Update()
    {
        // TotalComp counts the Images found among the children, and TotalDone counts the Images
        // that are at the target after this frame's step.
        int TotalComp = 0;
        int TotalDone = 0;
        if (_isFading == true)
        {
            Image rootImage = gameObject.GetComponent<Image>();

            if (rootImage != null)
            {
                if (rootImage.color.a != _targetAlphaValue)
                {
                    if (rootImage.color.a > _targetAlphaValue)
                    {
                        if (_instant == false)
                        {
                            // Mathf.Max clamps the step so it cannot pass the target: alpha 0.03
                            // heading to 0 becomes 0, not -0.02.
                            rootImage.SetAlpha(Mathf.Max(rootImage.color.a - _deltaAlphaInterval, _targetAlphaValue));
                        }
                        else
                        {
                            rootImage.SetAlpha(_targetAlphaValue);
                        }
                        if (rootImage.color.a <= _targetAlphaValue)
                        {
                            TotalDone++;
                        }
                    }
                    else if (rootImage.color.a < _targetAlphaValue)
                    {
                        if (_instant == false)
                        {
                            rootImage.SetAlpha(Mathf.Min(rootImage.color.a + _deltaAlphaInterval, _targetAlphaValue));
                        }
                        else
                        {
                            rootImage.SetAlpha(_targetAlphaValue);
                        }
                        if (rootImage.color.a >= _targetAlphaValue)
                        {
                            TotalDone++;
                        }
                    }
                }
                else
                {
                    TotalDone++;
                }
            }

            // GetComponentsInChildren also returns the object's own Image and, by default, skips
            // inactive children. The root is skipped below so it is not stepped twice, but it is
            // counted first so it balances the TotalDone increment made for it above.
            Image[] fadeImages = gameObject.GetComponentsInChildren<Image>();
            foreach (Image v in fadeImages)
            {
                TotalComp++;
                if (v == rootImage)
                {
                    continue;
                }
                if (v.color.a != _targetAlphaValue)
                {
                    if (v.color.a > _targetAlphaValue)
                    {
                        if (_instant == false)
                        {
                            v.SetAlpha(Mathf.Max(v.color.a - _deltaAlphaInterval, _targetAlphaValue));
                        }
                        else
                        {
                            v.SetAlpha(_targetAlphaValue);
                        }
                        if (v.color.a <= _targetAlphaValue)
                        {
                            TotalDone++;
                        }
                    }
                    else if (v.color.a < _targetAlphaValue)
                    {
                        if (_instant == false)
                        {
                            v.SetAlpha(Mathf.Min(v.color.a + _deltaAlphaInterval, _targetAlphaValue));
                        }
                        else
                        {
                            v.SetAlpha(_targetAlphaValue);
                        }
                        if (v.color.a >= _targetAlphaValue)
                        {
                            TotalDone++;
                        }
                    }
                }
                else
                {
                    TotalDone++;
                }
            }

            // If no Image is found, both counts are 0 and the fade ends on its first frame. With
            // instant set, every Image reaches the target in that same frame.
            if (TotalComp <= TotalDone)
            {
                _isFading = false;
                _instant = false;
            }
        }
    }
}
