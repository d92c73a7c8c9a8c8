/*
 * The first time a cloud becomes visible, it drifts toward x = 4 or -4 at a random, speed-based
 * rate between 0 and 0.03.
 */
using UnityEngine;
using DG.Tweening;

public class Cloud : MonoBehaviour
{
    public Rigidbody2D rigidbody2D;
    private bool moving;

    private void OnBecameVisible()
    {
        if (!moving)
        {
            float dest = Random.value > 0.5f ? 4 : -4;
            rigidbody2D.DOMoveX(dest, Random.Range(0f, 0.03f)).SetSpeedBased(true).SetEase(Ease.Linear);
            moving = true;
        }
    }
}
