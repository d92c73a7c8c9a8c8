/*
 * Loads the mini-game prefab under this object and finds its GameManager and the BlurOptimized
 * effect on that manager's camera. The mini-game object is switched on and off along with this
 * component. FadeOut and FadeIn work out a per-frame step for downsample, blur size and iteration
 * count, and Update then sets the blur from the remaining time each frame until the fade ends.
 * FadeOut ramps the blur to zero and disables the effect, while FadeIn re-enables it and ramps
 * toward the stored targets. A new fade call replaces whichever fade is running.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using TALNETRO.MiniGame;

public class GameUIController : MonoBehaviour
{
    public GameManager MiniGame;
    public BlurOptimized BlurEffect;

    /// <summary>
    /// Target blur settings: FadeIn ends on these values, and FadeOut starts its ramp from them.
    /// </summary>
    private int _blurDownsample = 2;
    private float _blurSize = 5.0f;
    private int _blurIterations = 1;

    private bool _fadeOut;
    private bool _fadeIn;
    private float _timeToFade;

    /// <summary>
    /// An assumed frame length of 1/60 s, used to turn a fade duration into a number of steps.
    /// </summary>
    private float _deltaTime = 0.016666668f;
    private float _deltaDownSampleInterval;
    private float _deltaBlurSizeInterval;
    private float _deltaBlurIterationInterval;

    private void Awake()
    {
        var root = Resources.Load<GameObject>("Prefab/MiniGame");
        var go = Instantiate(root, transform);
        if (go != null)
        {
            // The GameManager may sit on the prefab root or on one of its children, so both are
            // searched.
            MiniGame = go.GetComponent<GameManager>();
            if (MiniGame == null)
            {
                MiniGame = go.GetComponentInChildren<GameManager>();
            }

            if (MiniGame != null)
            {
                // The blur is looked up only when a manager was found, because it comes from the
                // manager's _camera.
                BlurEffect = MiniGame._camera.GetComponent<BlurOptimized>();
                if (BlurEffect != null)
                {
                    BlurEffect.enabled = true;
                }
            }
        }
    }

    private void OnEnable()
    {
        if (MiniGame != null)
        {
            MiniGame.gameObject.SetActive(true);
        }
    }

    private void OnDisable()
    {
        if (MiniGame != null)
        {
            MiniGame.gameObject.SetActive(false);
        }
    }

    public void FadeOut(float time)
    {
        if (BlurEffect != null)
        {
            _fadeOut = true;
            _fadeIn = false;
            _timeToFade = time;

            // Each step is the full value divided by the number of assumed frames. For example,
            // time 0.5 gives 0.5 / 0.016666668 ≈ 30 steps, so the downsample step is 2/30 ≈ 0.067,
            // the size step is 5/30 ≈ 0.167 and the iteration step is 1/30.
            _deltaDownSampleInterval = _blurDownsample / (_timeToFade / _deltaTime);
            _deltaBlurSizeInterval = _blurSize / (_timeToFade / _deltaTime);
            _deltaBlurIterationInterval = _blurIterations / (_timeToFade / _deltaTime);
        }
    }

    public void FadeIn(float time)
    {
        if (BlurEffect != null)
        {
            // The effect is enabled first, because FadeOut's end state leaves it disabled.
            BlurEffect.enabled = true;

            _fadeIn = true;
            _fadeOut = false;
            _timeToFade = time;

            // The step covers only the gap between the current and target values, so a fade-in
            // from a partly blurred state takes the same time in smaller steps. For example,
            // current size 2.5 over 0.5 s gives (5 - 2.5) / 30 ≈ 0.083 per step.
            _deltaDownSampleInterval = (_blurDownsample - BlurEffect.Downsample) / (_timeToFade / _deltaTime);
            _deltaBlurSizeInterval = (_blurSize - BlurEffect.BlurSize) / (_timeToFade / _deltaTime);
            _deltaBlurIterationInterval = (_blurIterations - BlurEffect.BlurIterations) / (_timeToFade / _deltaTime);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (BlurEffect != null)
        {
            if (_fadeOut)
            {
                // Counts down by real frame time, while the values are scaled through the fixed
                // _deltaTime. For a FadeOut of 0.5 s with 0.25 s left, size = 0.167 * 0.25 /
                // 0.016666668 ≈ 2.5, which is half of 5.
                _timeToFade -= Time.deltaTime;
                if (_timeToFade > 0)
                {
                    // Iterations and downsample are integer settings, so they are rounded each
                    // frame and change in whole jumps.
                    BlurEffect.BlurIterations = Mathf.RoundToInt(_deltaBlurIterationInterval * _timeToFade / _deltaTime);
                    BlurEffect.BlurSize = _deltaBlurSizeInterval * _timeToFade / _deltaTime;
                    BlurEffect.Downsample = Mathf.RoundToInt(_deltaDownSampleInterval * _timeToFade / _deltaTime);
                }
                else
                {
                    // Once the time runs out, the values are snapped to exactly zero and the
                    // effect is disabled, so no blur pass remains.
                    _timeToFade = 0;
                    _fadeOut = false;

                    BlurEffect.BlurIterations = 0;
                    BlurEffect.BlurSize = 0;
                    BlurEffect.Downsample = 0;

                    BlurEffect.enabled = false;
                }
            }
            else if (_fadeIn)
            {
                _timeToFade -= Time.deltaTime;
                if (_timeToFade > 0)
                {
                    // Sets each value to the target minus the remaining share of the gap. For a
                    // size fade from 2.5 over 0.5 s with 0.25 s left, this gives 5 - 0.083 * 15 ≈
                    // 3.75.
                    BlurEffect.BlurIterations = Mathf.RoundToInt(_blurIterations - _deltaBlurIterationInterval * _timeToFade / _deltaTime);
                    BlurEffect.BlurSize = _blurSize - _deltaBlurSizeInterval * _timeToFade / _deltaTime;
                    BlurEffect.Downsample = Mathf.RoundToInt(_blurDownsample - _deltaDownSampleInterval * _timeToFade / _deltaTime);
                }
                else
                {
                    _timeToFade = 0;
                    _fadeIn = false;
                    // The fade ends on the exact targets, and the effect stays enabled.
                    BlurEffect.BlurIterations = _blurIterations;
                    BlurEffect.BlurSize = _blurSize;
                    BlurEffect.Downsample = _blurDownsample;
                }
            }
        }
    }
}
