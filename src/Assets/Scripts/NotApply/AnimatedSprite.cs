/*
 * Cycles a sprite array on the attached SpriteRenderer at framePerSec, either looping or stopping
 * on the last frame. Playback is enabled only from Start, and Update advances at most one frame
 * per call while keeping the leftover time.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class AnimatedSprite : MonoBehaviour
{
    public Sprite[] sprites;
    public int framePerSec = 60;
    public bool isLoop = true;

    private SpriteRenderer _sprite;
    private int _index;
    private int _frameCount;
    private float _deltaTime;
    private bool _stopUpdate = true;
    private bool _isStart;

    void OnEnable()
    {
        if (_sprite == null)
            _sprite = GetComponent<SpriteRenderer>();
    }

    void Awake()
    {
        if (_sprite == null)
            _sprite = GetComponent<SpriteRenderer>();
    }

    void Start()
    {
        _index = 0;
        _frameCount = 0;
        _deltaTime = 0.0F;

        _isStart = true;
        _stopUpdate = false;
    }

    void Update()
    {
        if (!_stopUpdate)
        {
            if (_sprite != null && _isStart)
            {
                _frameCount++;
                _deltaTime += Time.deltaTime;
                // Recomputed every frame so that inspector changes apply at once. At 60 the
                // interval is 1/60 ≈ 0.0167 s.
                float updateTime = 1.0F / framePerSec;
                if (_deltaTime > updateTime)
                {
                    _frameCount = 0;
                    _deltaTime -= updateTime;
                    // The first advance shows element 1, because the renderer's starting sprite is
                    // left as it is. Element 0 appears only after a wrap.
                    _index++;

                    if (isLoop)
                    {
                        if (_index >= sprites.Length)
                        {
                            _index = 0;
                        }
                    }
                    else
                    {
                        if (_index >= sprites.Length)
                        {
                            _index = sprites.Length - 1;
                            // No later frame is shown after this.
                            _stopUpdate = true;
                        }
                    }

                    _sprite.sprite = sprites[_index];
                }
            }
        }
    }
}
