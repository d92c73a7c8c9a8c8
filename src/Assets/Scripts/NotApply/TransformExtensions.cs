/*
 * Changes only a Transform's local x; the changed Vector3 copy must be assigned back.
 */
using UnityEngine;

namespace TALNETRO
{
    public static class TransformExtensions
    {
        public static void SetLocalX(this Transform transform, float x)
        {
            Vector3 pos = transform.localPosition;
            pos.x = x;
            transform.localPosition = pos;
        }
    }
}
