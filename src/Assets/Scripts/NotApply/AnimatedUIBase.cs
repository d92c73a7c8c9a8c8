/*
 * Drives frame-based UI animation for subclasses. While playing, Update calls UpdateData; while
 * paused, it counts seconds in _deltaTime until StopFor passes and then calls
 * UpdateDataAfterPause. Subclasses share _deltaTime, _pause and _isStopPlaying with this loop, and
 * ResetData, run from Start or StartUpdate, arms playback.
 */
using UnityEngine;

[RequireComponent(typeof(UnityEngine.UI.Image))]
public abstract class AnimatedUIBase : MonoBehaviour
{
    protected UnityEngine.UI.Image _image;
    protected float _deltaTime;
    protected bool _isStart;

    void OnEnable()
    {
        if (_image == null)
            _image = GetComponent<UnityEngine.UI.Image>();
    }

    void Awake()
    {
        if (_image == null)
            _image = GetComponent<UnityEngine.UI.Image>();
    }

    void Start()
    {
        ResetData();
        _isStopPlaying = !AutoPlaying;
    }

    void Update()
    {
        if (!_isStopPlaying)
        {
            if (!_pause)
            {
                if (_image != null && _isStart)
                    UpdateData();
            }
            else
            {
                _deltaTime += Time.deltaTime;
                // Example: with StopFor at 0.5, the hold ends on the first frame where the
                // accumulated time exceeds 0.5 s.
                if (_deltaTime > StopFor)
                {
                    _pause = false;
                    _deltaTime = 0.0F;
                    UpdateDataAfterPause();
                }
            }
        }
    }

    protected abstract void UpdateData();

    public void StartUpdate()
    {
        // The Image is fetched here as well, so a restart also works before Awake has run.
        if (_image == null)
            _image = GetComponent<UnityEngine.UI.Image>();
        ResetData();
        _isStopPlaying = false;
    }

    public void StopUpdate()
    {
        _isStopPlaying = true;
    }

    protected virtual void ResetData()
    {
        _deltaTime = 0.0F;
        // A positive StopFor makes each run begin with a hold.
        if (StopFor > 0F)
            _pause = true;
        else
            _pause = false;

        _isStart = true;
    }

    protected abstract void UpdateDataAfterPause();

    public bool AutoPlaying = true;
    public bool IsBackward = false;
    public bool IsLoop = true;
    [Range(0F, 10F)]
    public float StopFor = 0.5F;

    protected bool _isStopPlaying = true;
    protected bool _pause = true;
}
