/*
 * Plays a sprite array on the base class's UI Image, forward or backward, looping or once. The
 * base Update calls UpdateData each frame while playing and not paused, and UpdateData advances at
 * most one frame per call once the FramePerSec interval has passed. When a loop wraps, the base's
 * pause flag is set, so the base holds the frame for StopFor seconds using the shared _deltaTime.
 * ResetData must run before playback, because it computes the interval and shows the first frame.
 */
using UnityEngine;

public class AnimatedImageUI : AnimatedUIBase
{
    public delegate void OnDonePlaying();
    /// <summary>
    /// Fired when a non-looping run passes its end. The base stops calling UpdateData after that,
    /// so this fires once per run.
    /// </summary>
    public event OnDonePlaying onDonePlaying;

    public Sprite[] sprites;
    public int FramePerSec = 60;

    private int _index;
    private int _frameCount;
    private float _updateTime;

    protected override void UpdateData()
    {
        _frameCount++;
        _deltaTime += Time.deltaTime;
        // Subtracting the interval keeps the leftover time, so the timing does not drift. At 60
        // frames per second the interval is 1/60 ≈ 0.0167 s.
        if (_deltaTime > _updateTime)
        {
            _frameCount = 0;
            _deltaTime -= _updateTime;
            if (IsBackward)
            {
                _index--;
                if (IsLoop)
                {
                    if (_index < 0)
                    {
                        // Clearing _deltaTime makes the base count the StopFor hold from zero. A
                        // StopFor of 0 still skips one Update.
                        if (StopFor >= 0.0F)
                        {
                            _pause = true;
                            _deltaTime = 0.0F;
                        }

                        _index = sprites.Length - 1;
                    }
                }
                else
                {
                    if (_index < 0)
                    {
                        _index = 0;
                        _isStopPlaying = true;

                        if (onDonePlaying != null)
                            onDonePlaying();
                    }
                }
            }
            else
            {
                _index++;
                if (IsLoop)
                {
                    if (_index >= sprites.Length)
                    {
                        if (StopFor >= 0.0F)
                        {
                            _pause = true;
                            _deltaTime = 0.0F;
                        }

                        _index = 0;
                    }
                }
                else
                {
                    if (_index >= sprites.Length)
                    {
                        _index = sprites.Length - 1;
                        _isStopPlaying = true;

                        if (onDonePlaying != null)
                            onDonePlaying();
                    }
                }
            }

            _image.sprite = sprites[_index];
        }
    }

    protected override void ResetData()
    {
        if (IsBackward)
            _index = sprites.Length - 1;
        else
            _index = 0;
        _frameCount = 0;
        _updateTime = 1.0F / FramePerSec;
        _image.sprite = sprites[_index];

        base.ResetData();
    }

    protected override void UpdateDataAfterPause()
    {
    }

    public void SetSpriteFrame(int index)
    {
        // Only the upper bound is checked, so an index at or past sprites.Length is ignored.
        if (index < sprites.Length)
        {
            _index = index;
            _image.sprite = sprites[_index];
        }
    }

    void Start()
    {
        ResetData();
        _isStopPlaying = !AutoPlaying;
    }
}
