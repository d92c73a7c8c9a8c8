/*
 * Sets every Image under this object, including its own, straight to fully transparent or fully
 * opaque, with no gradual fade.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameTitleUI : MonoBehaviour
{
    public void FadeOut()
    {
        Image[] fadeImages = gameObject.GetComponentsInChildren<Image>();
        foreach (Image v in fadeImages)
        {
            v.SetAlpha(0.0f);
        }
    }

    public void FadeIn()
    {
        Image[] fadeImages = gameObject.GetComponentsInChildren<Image>();
        foreach (Image v in fadeImages)
        {
            v.SetAlpha(1.0f);
        }
    }

    void Update()
    {
    }
}
