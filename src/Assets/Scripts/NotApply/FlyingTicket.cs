/*
 * Flies a ticket sprite from one local position to another, then grows it slightly and fades it
 * out before hiding the object. Play sets the position, sprite and alpha, builds optional curve
 * waypoints, and starts the movement now or after a delay. FixedUpdate then runs a moving phase
 * and a fading phase, switched by _isMoving and _isAlpha. When the fade ends, it calls the
 * callback, clears _index and deactivates the object, ready for the next Play.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using TALNETRO;

[RequireComponent(typeof(SpriteRenderer))]
public class FlyingTicket : MonoBehaviour
{
    const int MAX_SEGMENT = 30;
    const int MIN_SEGMENT = 4;
    const float SPEED = 7.0F;

    [Range(MIN_SEGMENT, MAX_SEGMENT)]
    public int segment = 10;
    public Sprite blackTicket;
    public Sprite whiteTicket;

    /// <summary>
    /// FixedUpdate runs more often per real second at higher time scales, so per-step amounts are
    /// multiplied by 1 / timeScale.
    /// </summary>
    private float _timeScale = 1.0F;
    private SpriteRenderer _sprite;
    ParticleSystem _particle;
    private bool _isMoving;
    private bool _isAlpha;
    private bool _useCurve;

    private Action _callback;
    private Vector3 _toPosition;
    private Vector3 _maxScale;
    private Vector3 _startScale;
    private List<Vector3> _curvePoints;
    /// <summary>
    /// The curve point now being approached. Point 0 is the start.
    /// </summary>
    private int _count;
    /// <summary>
    /// Selects the curve offset and the gizmo color. -1 means unassigned, and Play replaces it only
    /// then, so it stays fixed until the fade finishes.
    /// </summary>
    private int _index;

    void Awake()
    {
        _sprite = GetComponent<SpriteRenderer>();
        _particle = GetComponentInChildren<ParticleSystem>();
        _maxScale = new Vector3(1.1F, 1.1F, 1.1F);
        _startScale = new Vector3(0.8F, 0.8F, 0.8F);
    }

    // Use this for initialization
    void Start()
    {
        _isMoving = false;
        _isAlpha = false;
        _useCurve = false;
        _count = 1;
        _index = -1;
        _timeScale = 1.0F;
        transform.localScale = _startScale;

        // Start runs only on the first active frame, so the ticket hides itself once. Later Play
        // calls reactivate it without resetting these fields.
        gameObject.SetActive(false);
    }

    void FixedUpdate()
    {
        if (_isMoving)
        {
            if (_useCurve)
            {
                float dist = Vector3.SqrMagnitude(_curvePoints[_count] - transform.localPosition);
                // Within 0.1 units of a waypoint, aim at the next one, never past the last.
                if (dist <= 0.01f)
                {
                    _count = Mathf.Min(_count + 1, _curvePoints.Count - 1);
                }
                // Step length grows with the segment count. With a 0.02 s fixed step, segment 10
                // and a time scale of 1, each step moves 0.02 × 10 × 7 = 1.4 units.
                transform.localPosition = Vector3.MoveTowards(transform.localPosition, _curvePoints[_count],
                    Time.fixedDeltaTime * segment * SPEED * _timeScale);
            }
            else
            {
                // Each step covers a fixed share of the remaining gap, 0.14 at a 0.02 s step. It
                // slows near the end but never arrives, so the threshold below snaps it into
                // place.
                transform.localPosition = Vector3.Lerp(transform.localPosition, _toPosition, Time.fixedDeltaTime * SPEED * _timeScale);
            }

            float sqrMag = Vector3.SqrMagnitude(_toPosition - transform.localPosition);

            // A squared distance of 0.05 is about 0.22 units. On a curve the last point equals
            // _toPosition, so this one test ends both modes.
            if (sqrMag <= 0.05f)
            {
                if (_curvePoints != null)
                {
                    _curvePoints.Clear();
                }

                transform.localPosition = _toPosition;
                _isMoving = false;

                _particle.Stop();

                _isAlpha = true;
            }
        }
        else if (_isAlpha)
        {
            // Vector3 inequality is approximate, so the scaling stops once the scale is close to
            // 1.1.
            if (transform.localScale != _maxScale)
            {
                transform.localScale = Vector3.Lerp(transform.localScale, _maxScale, Time.fixedDeltaTime * SPEED * _timeScale);
            }
            Color tmp = _sprite.color;
            if (tmp.a <= 0.0F)
            {
                transform.localScale = _maxScale;

                tmp.a = 0.0F;
                _sprite.color = tmp;
                _isAlpha = false;

                if (_callback != null)
                    _callback();

                _index = -1;

                gameObject.SetActive(false);
            }
            else
            {
                // Starting from 0.8 at a time scale of 1, the fade takes about eight fixed steps.
                tmp.a -= 0.1F * _timeScale;
                _sprite.color = tmp;
            }
        }
    }

    public void Play(Vector3 fromPosition, Vector3 toPosition, int index, Action callback = null,
        bool useCurve = false, bool useBlackOutline = false, float delay = 0.0F)
    {
        // Example: a time scale of 2 gives 0.5. A time scale below 1 leaves the previous value in
        // place.
        if (Time.timeScale > 1.0F)
        {
            _timeScale = 1.0F / Time.timeScale;
        }
        else if (Time.timeScale == 1.0F)
        {
            _timeScale = 1.0F;
        }

        transform.localPosition = fromPosition;
        transform.localScale = _startScale;

        if (_index == -1)
        {
            _index = index;
        }
        _useCurve = useCurve;

        if (_useCurve)
        {
            _count = 1;
            GetCurveLine(fromPosition, toPosition);
        }
        _toPosition = toPosition;
        _callback = callback;

        if (useBlackOutline)
            _sprite.sprite = blackTicket;
        else
            _sprite.sprite = whiteTicket;

        // The object is activated before the delay coroutine starts, because a coroutine cannot
        // start on an inactive object. Alpha returns to 0.8 because the last fade left it at 0.
        gameObject.SetActive(true);

        Color tmp = _sprite.color;
        tmp.a = 0.8F;
        _sprite.color = tmp;

        if (delay > 0.0F)
            StartCoroutine(WaitForDelay(delay));
        else
            _isMoving = true;
    }

    IEnumerator WaitForDelay(float secs)
    {
        yield return new WaitForSeconds(secs);

        _isMoving = true;
    }

    private void OnDrawGizmos()
    {
        if (_curvePoints != null)
        {
            switch (_index)
            {
                case 0:
                    Gizmos.color = Color.white;
                    break;

                case 1:
                    Gizmos.color = Color.blue;
                    break;

                case 2:
                    Gizmos.color = Color.yellow;
                    break;

                case 3:
                    Gizmos.color = Color.red;
                    break;

                case 4:
                    Gizmos.color = Color.green;
                    break;

                case 5:
                    Gizmos.color = Color.gray;
                    break;

                case 6:
                    Gizmos.color = Color.cyan;
                    break;

                case 7:
                    Gizmos.color = Color.magenta;
                    break;

                case 8:
                    Gizmos.color = Color.black;
                    break;

                case 9:
                    Gizmos.color = Color.grey;
                    break;
            }

            if (_curvePoints.Count > 1)
            {
                Vector3 p1 = _curvePoints[0];
                for (int i = 1; i < _curvePoints.Count - 1; i++)
                {
                    // The parent's world position is added because the points are local positions.
                    Gizmos.DrawLine(p1 + transform.parent.position, _curvePoints[i + 1] + transform.parent.position);
                    p1 = _curvePoints[i + 1];
                }
            }
        }
    }

    void GetCurveLine(Vector3 start, Vector3 end, bool force2D = true)
    {
        // Shifts the midpoint by a per-index fraction of 30% of the start–end distance. Example:
        // start (0,0,0), end (10,0,0) and index 2 give dist 3 and mid (6.8, 1.2, 0). Indices
        // outside 0 to 9 leave mid unchanged.
        Vector3 mid = (start + end) * 0.5F;
        float dist = Vector3.Distance(start, end) * 0.3F;
        switch (_index)
        {
            case 0:
                mid.x += -0.6F * dist;
                mid.y += -0.4F * dist;
                break;
            case 1:
                mid.x += 0.1F * dist;
                mid.y += 0.1F * dist;
                break;
            case 2:
                mid.x += 0.6F * dist;
                mid.y += 0.4F * dist;
                break;
            case 3:
                mid.x += -0.3F * dist;
                mid.y += -0.4F * dist;
                break;
            case 4:
                mid.x += 0.3F * dist;
                mid.y += 0.4F * dist;
                break;
            case 5:
                mid.x += -0.9F * dist;
                mid.y += -0.4F * dist;
                break;
            case 6:
                mid.x += 0.9F * dist;
                mid.y += 0.4F * dist;
                break;
            case 7:
                mid.x += -0.9F * dist;
                mid.y += -0.6F * dist;
                break;
            case 8:
                mid.x += 0.9F * dist;
                mid.y += 0.6F * dist;
                break;
            case 9:
                mid.x += -0.1F * dist;
                mid.y += -0.1F * dist;
                break;
        }

        mid.z += UnityEngine.Random.Range(-0.5F, 0.5F) * dist;

        if (force2D)
            mid.z = start.z;

        Vector3 p1 = start;
        Vector3 p2 = start;
        // Holds the start point plus one sample per segment, so segment 10 gives 11 points: the
        // start, then samples at t = 0.1 through 1.0.
        _curvePoints = new List<Vector3>();
        _curvePoints.Add(p2);

        for (int i = 1; i <= segment; i++)
        {
            float t = i / (float)segment;
            p2 = Utilities.CalculateBezierPoint(t, start, mid, end);
            p1 = p2;
            _curvePoints.Add(p2);
        }
    }
}
