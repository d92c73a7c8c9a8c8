using DG.Tweening;
using UnityEngine;

public class RestackPickup : MonoBehaviour {

    // Use this for initialization
    void Start ()
    {
        // Pulses between the starting scale and 1.25 every 0.5 s, forever.
        transform.DOScale(1.25f, 0.5f).SetLoops(-1, LoopType.Yoyo);
    }
}
