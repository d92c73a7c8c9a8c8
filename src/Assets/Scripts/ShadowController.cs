/*
 * Keeps this object at a fixed offset from target after each frame's movement, by default (-1, 0,
 * -2.25).
 */
using DG.Tweening;
using UnityEngine;
using TALNETRO.MiniGame;

public class ShadowController : MonoBehaviour
{
    public Transform target;

    public Vector3 offset = new Vector3(-1f, 0f, -2.25f);

    private void LateUpdate()
    {
        Vector3 pos = target.position;
        pos += offset;
        transform.position = pos;
    }

}
