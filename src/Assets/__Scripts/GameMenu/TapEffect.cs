/*
 * Runs one tap coroutine at a time: ShowTap stops any running tap and hides the ring before
 * starting a new one. Each round shows the ring at full alpha and grows its scale from 0 to 1. It
 * waits holdTime, then fades alpha to 0 at the same rate, so speed 2 means half a second to grow
 * and half a second to fade. With loop it repeats until StopTap.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// The ring under the tutorial finger: grows in, stays for the hold time, fades out; again and again when looping.
/// </summary>
[RequireComponent(typeof(Image))]
public class TapEffect : MonoBehaviour
{
    private Image _image;

    private void Awake()
    {
        _image = GetComponent<Image>();
    }

    public void ShowTap(float holdTime, bool loop, float speed)
    {
        StopTap();
        StartCoroutine(Tap(holdTime, loop, speed));
    }

    public void StopTap()
    {
        // This stops every coroutine on this component; Tap is the only one started here.
        StopAllCoroutines();
        SetAlpha(0f);
    }

    IEnumerator Tap(float holdTime, bool loop, float speed)
    {
        do
        {
            float t = 0f;
            SetAlpha(1f);
            while (t < 1f)
            {
                t = Mathf.Min(t + speed * Time.deltaTime, 1f);
                transform.localScale = Vector3.one * t;
                yield return null;
            }

            yield return new WaitForSeconds(holdTime);

            // During the fade the scale stays at 1 and only alpha falls.
            while (t > 0f)
            {
                t = Mathf.Max(t - speed * Time.deltaTime, 0f);
                SetAlpha(t);
                yield return null;
            }
        } while (loop);
    }

    private void SetAlpha(float alpha)
    {
        Color color = _image.color;
        color.a = alpha;
        _image.color = color;
    }
}
