/*
 * An XP bar with a level label and an icon for the next level's booster. Init fills both sliders
 * from PlayerProfile.GetXpPercent, sets the label, remembers the level on the first call, and
 * picks the booster sprite for level + 1. UpdateLevelBar either snaps the bar through ResetSlider
 * or, when XP grew or the level rose, shows old XP on baseSlider and new XP on bgSlider and sets
 * _startAnimate. The next Update moves both sliders to the new value and plays a sound and the
 * particle. Once the particle dies, DisableLevel compares levels and raises the static onLevelUp
 * event. isUpdateOldExp controls whether the particle is hidden afterwards and which path raises
 * onLevelUp.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TALNETRO;

public class LevelSlider : MonoBehaviour
{
    public bool isUpdateOldExp = false;
    public delegate void OnLevelUp(bool isLevelup);
    /// <summary>
    /// The event is static, so subscribers hear it from every LevelSlider instance.
    /// </summary>
    public static event OnLevelUp onLevelUp;

    private const float SPEED = 20f;

    private float _oldExperience;
    private float _currentExperience;
    private long _oldLevel;

    private bool _isInit;
    private bool _startAnimate;
    public Slider baseSlider;
    public Slider bgSlider;

    public string particleName;
    public ParticleSystem particle;
    public Text levelText;
    public Image boosterImage;
    public Sprite boosterSuper;
    public Sprite boosterMega;
    public Sprite boosterEpic;

    private void OnEnable()
    {
        if (particle == null)
        {
            // The particle is looked up by name only when none is assigned in the inspector.
            var go = GameObject.Find(particleName);
            if (go != null)
            {
                particle = go.GetComponent<ParticleSystem>();
            }
        }

        if (particle != null)
        {
            particle.Stop();
            // When isUpdateOldExp is true, the particle object stays active while stopped.
            if (!isUpdateOldExp)
            {
                particle.gameObject.SetActive(false);
            }
        }
    }

    private void Awake()
    {
        _startAnimate = false;
        _oldLevel = 0;
        _oldExperience = 0;
        _currentExperience = 0;
    }

    private void Update()
    {
        if (_startAnimate)
        {
            // Both sliders jump to the new XP in a single frame; the visible effect is the sound
            // and particle.
            baseSlider.value = _currentExperience;
            bgSlider.value = _currentExperience;
            _oldExperience = _currentExperience;

            // Cleared before the effects start, so they run once per UpdateLevelBar call.
            _startAnimate = false;
            if (particle != null)
            {
                AudioManager.Play("Audio/SFX/Shell/LevelSlider", SoundType.SFX, 0.5f);
                particle.gameObject.SetActive(true);
                particle.Play(true);
                StartCoroutine(WaitForParticle());
            }
            else
            {
                // With no particle, the level check runs at once.
                DisableLevel();
            }
        }
    }

    private IEnumerator WaitForParticle()
    {
        // Waits at end of frame until the particle system reports it is no longer alive.
        while (particle.IsAlive())
        {
            yield return new WaitForEndOfFrame();
        }

        particle.Stop();
        if (!isUpdateOldExp)
        {
            particle.gameObject.SetActive(false);
        }

        DisableLevel();
    }

    private void DisableLevel()
    {
        levelText.text = PlayerProfile.LevelName;
        // The level number is stored encrypted and is decrypted with fixed key names before it is
        // compared.
        long level = Encryption.DecryptLong("PLAYERPREFS_PASS", "PLAYERPREFS_BASE_PASS", PlayerProfile.Level.Number);

        // A level-up means the level rose since the last remembered one. _oldLevel is updated in
        // both branches, and the event fires only when isUpdateOldExp is false.
        if (_oldLevel < level)
        {
            _oldLevel = level;

            if (!isUpdateOldExp && onLevelUp != null)
            {
                onLevelUp(true);
            }
        }
        else
        {
            _oldLevel = level;
            if (!isUpdateOldExp && onLevelUp != null)
            {
                onLevelUp(false);
            }
        }
    }

    public void Init()
    {
        var currentXP = PlayerProfile.GetXpPercent();
        // A negative XP percent skips all setup.
        if (currentXP >= 0)
        {
            _currentExperience = currentXP;
            baseSlider.value = _currentExperience;
            bgSlider.value = _currentExperience;
            _oldExperience = _currentExperience;
            levelText.text = PlayerProfile.LevelName;

            var level = Encryption.DecryptLong("PLAYERPREFS_PASS", "PLAYERPREFS_BASE_PASS", PlayerProfile.Level.Number);

            // _oldLevel is seeded only on the first Init, so later calls keep the previous level
            // for level-up detection.
            if (!_isInit)
            {
                _isInit = true;
                _oldLevel = level;
            }

            if (boosterImage != null)
            {
                long nextLevel = (long)Mathf.Min(level + 1, long.MaxValue);

                BoosterType boosterType = BoosterManager.Instance.GetBoosterForNextLevel(nextLevel);

                // Other booster types leave the sprite unchanged, but SetNativeSize still resizes
                // the image to it.
                switch (boosterType)
                {
                    case BoosterType.SUPER:
                        boosterImage.sprite = boosterSuper;
                        break;
                    case BoosterType.MEGA:
                        boosterImage.sprite = boosterMega;
                        break;
                    case BoosterType.EPIC:
                        boosterImage.sprite = boosterEpic;
                        break;
                }

                boosterImage.SetNativeSize();
            }
        }
    }

    public void UpdateLevelBar(bool isShowAnimation = true)
    {
        _startAnimate = false;
        _currentExperience = PlayerProfile.GetXpPercent();

        // An XP percent of zero or less snaps the bar without any animation.
        if (_currentExperience > 0)
        {
            // For example, old 0.3 and current 0.5 with animation set baseSlider to 0.3 and
            // bgSlider to 0.5, and the next Update moves both to 0.5.
            if (_oldExperience < _currentExperience)
            {
                if (isShowAnimation)
                {
                    levelText.text = PlayerProfile.LevelName;
                    baseSlider.value = _oldExperience;
                    bgSlider.value = _currentExperience;
                    _startAnimate = true;
                }
                else
                {
                    ResetSlider();
                }
            }
            else
            {
                // XP did not grow, but a higher level still triggers the effect. For example, old
                // 0.8 and new 0.2 show base 0.8 and bg 0.2.
                var level = Encryption.DecryptLong("PLAYERPREFS_PASS", "PLAYERPREFS_BASE_PASS", PlayerProfile.Level.Number);
                if (_oldLevel < level)
                {
                    levelText.text = PlayerProfile.LevelName;
                    baseSlider.value = _oldExperience;
                    bgSlider.value = _currentExperience;
                    _startAnimate = true;
                }
                else
                {
                    ResetSlider();
                }
            }
        }
        else
        {
            ResetSlider();
        }
    }

    private void ResetSlider()
    {
        baseSlider.value = _currentExperience;
        bgSlider.value = _currentExperience;
        _oldExperience = _currentExperience;
        levelText.text = PlayerProfile.LevelName;
        // The remembered level and XP are brought up to date, so the next comparison finds no
        // change.
        _oldLevel = Encryption.DecryptLong("PLAYERPREFS_PASS", "PLAYERPREFS_BASE_PASS", PlayerProfile.Level.Number);

        // Only this path raises onLevelUp when isUpdateOldExp is true, and it always passes false.
        if (isUpdateOldExp && onLevelUp != null)
        {
            onLevelUp(false);
        }
    }
}
