using UnityEngine;
using UnityEngine.UI;

/// Sets the alpha of an Image's colour.
public static class ImageExtensions
{
    public static void SetAlpha(this Image image, float alpha)
    {
        Color color = image.color;
        color.a = alpha;
        image.color = color;
    }
}
