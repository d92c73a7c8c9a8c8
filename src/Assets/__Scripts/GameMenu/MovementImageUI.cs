/*
 * Walks the transform through MoveLocalPositions one segment at a time, first to last, or last to
 * first when IsBackward. Each UpdateData call advances the segment by Speed × deltaTime over its
 * length, so the pace stays at Speed units a second whatever the segment's length. At the last
 * point it stops and raises onDonePlaying. ResetData and SetStartPosition restart from the first
 * point.
 */
using UnityEngine;

/// <summary>
/// Moves the tutorial finger along local points (forward or backward) at Speed units a second; eased when UseLerp.
/// </summary>
public class MovementImageUI : AnimatedUIBase
{
    public delegate void OnDonePlaying();
    public event OnDonePlaying onDonePlaying;

    public float Speed = 500f;
    public bool UseLerp;
    public Vector3[] MoveLocalPositions;

    private int _index;
    private float _t;

    protected override void UpdateData()
    {
        if (MoveLocalPositions == null)
        {
            _isStopPlaying = true;
            return;
        }

        // Fewer than two points also ends here at once, because index 0 is already at or past
        // Length - 1.
        if (_index >= MoveLocalPositions.Length - 1)
        {
            _isStopPlaying = true;
            if (onDonePlaying != null)
                onDonePlaying();
            return;
        }

        Vector3 from = Point(_index);
        Vector3 to = Point(_index + 1);
        float length = Vector3.Distance(from, to);
        // Example: a segment 250 long at Speed 500 with deltaTime 0.1 adds 0.2 per call, so it
        // takes 5 calls. A zero-length segment finishes in one call.
        _t = length > 0f ? Mathf.Min(_t + Speed * Time.deltaTime / length, 1f) : 1f;

        // Smoothstep: the same endpoints, slower near each point.
        float t = UseLerp ? _t * _t * (3f - 2f * _t) : _t;
        transform.localPosition = Vector3.Lerp(from, to, t);

        if (_t >= 1f)
        {
            _index++;
            _t = 0f;
        }
    }

    protected override void ResetData()
    {
        _index = 0;
        _t = 0f;
        base.ResetData();
    }

    protected override void UpdateDataAfterPause()
    {
    }

    public void SetStartPosition()
    {
        _index = 0;
        _t = 0f;
        transform.localPosition = Point(0);
    }

    private Vector3 Point(int i)
    {
        return MoveLocalPositions[IsBackward ? MoveLocalPositions.Length - 1 - i : i];
    }
}
