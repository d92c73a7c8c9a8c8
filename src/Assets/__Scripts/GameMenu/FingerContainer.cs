/*
 * Plays one animated tutorial finger on the UI. Initialize takes a GameHelpFinger, turns its
 * viewport positions into local positions through the midground camera and presets the sprite and
 * movement animations; Play then starts them. The two animations hand control to each other
 * through their onDonePlaying events: press forward, then drag, tap or hold, then release
 * backward, then stop or repeat after _stopFor seconds when the finger loops. Initialize must run
 * before Play or any done handler, since they all read _fingerInfo.
 */
using UnityEngine;
using System.Collections;

public class FingerContainer : MonoBehaviour
{
    /// <summary>
    /// The tap ripple sits this many local units left of and above the finger sprite.
    /// </summary>
    private const float kTapEffectOffset = 25f;
    /// <summary>
    /// Seconds a finger that is neither drag, tap nor release stays pressed: it is the ripple
    /// duration and the WaitForHold delay.
    /// </summary>
    private const float kHoldTime = 1.5f;

    private Camera _cameraUI;
    private TapEffect _tapEffect;
    private AnimatedImageUI _spriteAnimation;
    private MovementImageUI _movementAnimation;
    private GameHelpFinger _fingerInfo;
    /// <summary>
    /// Pause before a looping finger repeats; Initialize overwrites it, with 1 second when the
    /// caller passes none.
    /// </summary>
    private float _stopFor = 0.5f;

    #region MonoBehaviours
    private void Awake()
    {
        _spriteAnimation = GetComponentInChildren<AnimatedImageUI>();
        _movementAnimation = GetComponentInChildren<MovementImageUI>();
        _tapEffect = transform.Find("TapEffect").GetComponent<TapEffect>();

        _cameraUI = GameObject.Find("MidgroundCamera").GetComponent<Camera>();


        // In CreationStation, frame rate and speed are divided by the current timeScale, so at
        // timeScale 0.5 a FramePerSec of 20 becomes 40. The int cast truncates, and with timeScale
        // 0 both are left unchanged.
        if ((ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.gameInfo.Id == GameId.CreationStation) ||
            (!ExclusiveConstants.SINGLE_GAME_PLATFORM && SceneManager.Instance.gameInfo.Id == GameId.CreationStation))
        {
            if (Time.timeScale > 0f)
            {
                _spriteAnimation.FramePerSec = (int)(_spriteAnimation.FramePerSec / Time.timeScale);
                _movementAnimation.Speed = (int)(_movementAnimation.Speed / Time.timeScale);
            }
        }
    }

    /// <summary>
    /// The handlers are attached only while enabled, so enable and disable cycles neither stack nor
    /// leave subscriptions behind.
    /// </summary>
    private void OnEnable()
    {
        _spriteAnimation.onDonePlaying += DonePlayingSprite;
        _movementAnimation.onDonePlaying += DonePlayingMovement;
    }

    private void OnDisable()
    {
        _spriteAnimation.onDonePlaying -= DonePlayingSprite;
        _movementAnimation.onDonePlaying -= DonePlayingMovement;
    }
    #endregion

    #region Separate Animation behaviours
    /// <summary>
    /// Runs when the press sprite finishes. After a forward press, a drag starts moving, a tap
    /// shows a ripple and releases at once, a release marks the sprite backward, and any other type
    /// shows a kHoldTime ripple; release and the other types then pass through WaitForHold. After
    /// the backward release every type either loops through WaitForRepeat or stops.
    /// </summary>
    private void DonePlayingSprite()
    {
        if (!_spriteAnimation.IsBackward)
        {
            if (_fingerInfo.Type == TUTORIAL_TYPE.DRAG)
            {
                _movementAnimation.IsBackward = false;
                _movementAnimation.StartUpdate();
            }
            else if (_fingerInfo.Type == TUTORIAL_TYPE.TAP)
            {
                _tapEffect.ShowTap(0f, false, 10f);
                _spriteAnimation.IsBackward = true;
                _spriteAnimation.IsLoop = false;
                _spriteAnimation.StartUpdate();
            }
            else
            {
                if (_fingerInfo.Type == TUTORIAL_TYPE.RELEASE)
                {
                    _spriteAnimation.IsBackward = true;
                }
                else
                {
                    _tapEffect.ShowTap(kHoldTime, false, 10f);
                }
                StartCoroutine(WaitForHold());
            }
        }
        else
        {
            if (_fingerInfo.Type == TUTORIAL_TYPE.DRAG)
            {
                if (_fingerInfo.loop)
                {
                    StartCoroutine(WaitForRepeat());
                }
                else
                {
                    StopUpdate();
                }
            }
            else if (_fingerInfo.Type == TUTORIAL_TYPE.TAP)
            {
                if (_fingerInfo.loop)
                {
                    StartCoroutine(WaitForRepeat());
                }
                else
                {
                    StopUpdate();
                }
            }
            else
            {
                if (_fingerInfo.loop)
                {
                    StartCoroutine(WaitForRepeat());
                }
                else
                {
                    StopUpdate();
                }
            }
        }
    }

    /// <summary>
    /// Keeps the finger pressed for kHoldTime, then plays the sprite backward once; StopUpdate
    /// cancels a pending wait through StopAllCoroutines.
    /// </summary>
    IEnumerator WaitForHold()
    {
        yield return new WaitForSeconds(kHoldTime);
        _spriteAnimation.IsBackward = true;
        _spriteAnimation.IsLoop = false;
        _spriteAnimation.StartUpdate();
    }

    /// <summary>
    /// Waits _stopFor seconds, moves a drag finger back to its first position and replays the press
    /// forward. That press ends in DonePlayingSprite again, which restarts the cycle.
    /// </summary>
    IEnumerator WaitForRepeat()
    {
        yield return new WaitForSeconds(_stopFor);
        if (_fingerInfo.Type == TUTORIAL_TYPE.DRAG)
        {
            _movementAnimation.SetStartPosition(); // Go to first position
        }
        _spriteAnimation.IsLoop = false;
        _spriteAnimation.IsBackward = false; // Start over again
        _spriteAnimation.StartUpdate();
    }

    /// <summary>
    /// Only the end of a forward drag matters: it lifts the finger by playing the sprite backward.
    /// A finished backward movement does nothing here.
    /// </summary>
    private void DonePlayingMovement()
    {
        if (!_movementAnimation.IsBackward)
        {
            if (_fingerInfo.Type == TUTORIAL_TYPE.DRAG)
            {
                _spriteAnimation.IsBackward = true;
                _spriteAnimation.IsLoop = false;
                _spriteAnimation.StartUpdate();
            }
        }
    }
#endregion

    /// <summary>
    /// Positions are viewport coordinates, so (0.5, 0.5) is the centre of the camera view. Each is
    /// turned into a world point by the midground camera, then into this object's local space with
    /// z cleared. A drag uses every position as its path; other types use only Positions[0], which
    /// must exist.
    /// </summary>
    public void Initialize(GameHelpFinger fingerInfo, float stopFor = 1f)
    {
        _fingerInfo = fingerInfo;
        _stopFor = stopFor;
        transform.localScale = _fingerInfo.Scale;
        if (_fingerInfo.Type == TUTORIAL_TYPE.DRAG)
        {
            Vector3[] moveLocalPositions = new Vector3[_fingerInfo.Positions.Length];
            for (int i = 0; i < _fingerInfo.Positions.Length; i++)
            {
                Vector3 position3d = transform.InverseTransformPoint(_cameraUI.ViewportToWorldPoint(_fingerInfo.Positions[i]));
                position3d.z = 0;
                moveLocalPositions[i] = position3d;
            }
            _movementAnimation.UseLerp = _fingerInfo.lerp;
            // The movement pause is fixed at 0.5 s, separate from the stopFor argument.
            _movementAnimation.StopFor = 0.5f;
            _movementAnimation.MoveLocalPositions = moveLocalPositions;
            _movementAnimation.SetStartPosition();
            _spriteAnimation.IsBackward = false;
            _spriteAnimation.IsLoop = false;
        }
        else
        {
            Vector3 position3d = transform.InverseTransformPoint(_cameraUI.ViewportToWorldPoint(_fingerInfo.Positions[0]));
            position3d.z = 0;
            _spriteAnimation.transform.localPosition = position3d;
            if (_fingerInfo.Type == TUTORIAL_TYPE.RELEASE)
            {
                _spriteAnimation.IsBackward = true;
            }
            else
            {
                _spriteAnimation.IsBackward = false;
            }
            _spriteAnimation.IsLoop = false;
        }

        // Change tap effect position
        _tapEffect.transform.localPosition = new Vector3(_spriteAnimation.transform.localPosition.x - kTapEffectOffset, 
            _spriteAnimation.transform.localPosition.y + kTapEffectOffset,
            _spriteAnimation.transform.localPosition.z);

        // Visibility depends on type: NONE stops and hides everything, MARKER hides the finger
        // sprite, RELEASE hides the ripple, and every other type shows the finger.
        if (_fingerInfo.Type == TUTORIAL_TYPE.NONE)
        {
            StopUpdate();
            _spriteAnimation.gameObject.SetActive(false);
            _tapEffect.gameObject.SetActive(false);
        }
        else if (_fingerInfo.Type == TUTORIAL_TYPE.MARKER)
        {
            _spriteAnimation.gameObject.SetActive(false);
        }
        else
        {
            if (_fingerInfo.Type == TUTORIAL_TYPE.RELEASE)
            {
                _tapEffect.gameObject.SetActive(false);
            }
            _spriteAnimation.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Also ends pending WaitForHold and WaitForRepeat coroutines, so a queued wait cannot restart
    /// the cycle after a stop.
    /// </summary>
    public void StopUpdate()
    {
        StopAllCoroutines();
        _spriteAnimation.StopUpdate();
        _movementAnimation.StopUpdate();
        _tapEffect.StopTap();
    }

    /// <summary>
    /// Starts the step set up by Initialize. NONE stays hidden and MARKER only plays a ripple.
    /// Every other type starts the forward press sprite, whose end drives DonePlayingSprite.
    /// </summary>
    public void Play()
    {
        if (_fingerInfo.Type == TUTORIAL_TYPE.NONE)
        {
            StopUpdate();
            _spriteAnimation.gameObject.SetActive(false);
            _tapEffect.gameObject.SetActive(false);
        }
        else if (_fingerInfo.Type == TUTORIAL_TYPE.MARKER)
        {
            _spriteAnimation.gameObject.SetActive(false);
            _tapEffect.gameObject.SetActive(true);
            _tapEffect.ShowTap(0f, true, 5f);
        }
        else
        {
            _spriteAnimation.gameObject.SetActive(true);
            if (_fingerInfo.Type == TUTORIAL_TYPE.RELEASE)
            {
                _tapEffect.gameObject.SetActive(false);
            }
            else
            {
                _tapEffect.gameObject.SetActive(true);
            }
            _spriteAnimation.StartUpdate();
        }
    }
}
