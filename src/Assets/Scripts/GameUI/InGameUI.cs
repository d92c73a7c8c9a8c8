/*
 * A ticket and booster display used during gameplay, built on BoosterImageUpdate. On enable it
 * resets the ticket counter, rewires the pause button, makes sure a booster glow particle exists
 * under ParticleCamera, and refreshes the booster display when the current scene is GAME.
 * AddVisualTicketDisplay adds tickets to a long counter and to a string-held twin, multiplied by
 * the booster influence unless told not to. It then updates the label and plays the ticket
 * animator and the top ticket particle. Update refreshes the booster countdown text while the
 * inherited countdown flag is set.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TALNETRO;

public class InGameUI : BoosterImageUpdate
{
    public Animator ticketAnimator;
    public Animator boosterTimeAnimator;
    public ParticleSystem boosterParticle;
    public Text ticketText;
    public Text boosterTime;
    public Button pauseButton;

    private float _boosterSeconds;
    private long _inGameTicket;
    private string _debugInGameTicket;

    private bool _isEnabled = false;
    private GameObject _particleCamera;
    private AutoActiveParticle _particleTicket;
    /// <summary>
    /// Returns the smaller of the long counter and the string counter parsed with Convert.ToInt64,
    /// the same value GetInGameTicket gives.
    /// </summary>
    public long inGameTicket
    {
        get
        {
            return (Convert.ToInt64(_debugInGameTicket) < _inGameTicket) ? Convert.ToInt64(_debugInGameTicket) : _inGameTicket;
        }
    }

    public void ToggleBoosterParticle(bool isEnable)
    {
        // Acts only when a booster is active; otherwise the particle's state is left as it is.
        if (boosterParticle != null && BoosterManager.Instance.ActiveBooster != null)
        {
            if (isEnable)
            {
                boosterParticle.Play(true);
            }
            else
            {
                boosterParticle.Stop();
            }

            boosterParticle.gameObject.SetActive(isEnable);
        }
    }

    private long GetInGameTicket()
    {
        return (Convert.ToInt64(_debugInGameTicket) < _inGameTicket) ? Convert.ToInt64(_debugInGameTicket) : _inGameTicket;
    }

    public void RemoveBooseterParticle()
    {
        if (boosterParticle != null)
        {
            boosterParticle.Stop();
            Destroy(boosterParticle.gameObject);
            // Set to null so that CreateBoosterParticle builds a fresh particle on the next Awake
            // or OnEnable.
            boosterParticle = null;
        }
    }

    private void CreateBoosterParticle()
    {
        if(boosterParticle == null)
        {
            // The glow is placed under ParticleCamera at a fixed local transform and on that
            // camera's layer. It is then stopped, cleared and hidden until the booster logic shows
            // it.
            var desParticle = Resources.Load<GameObject>("TALNETRO/Particle/Booster_Glow");
            var particle = Instantiate(desParticle);
            particle.transform.SetParent(_particleCamera.transform);
            particle.transform.localPosition = new Vector3(2.7f, 9f, 50f);
            particle.transform.localEulerAngles = new Vector3(-90, 0, 0);
            particle.transform.localScale = new Vector3(1f, 1f, 1f);
            particle.layer = _particleCamera.layer;

            boosterParticle = particle.GetComponent<ParticleSystem>();
            boosterParticle.Stop();
            boosterParticle.Clear();
            boosterParticle.gameObject.SetActive(false);
        }
    }

    private void Awake()
    {
        if(_particleCamera == null)
        {
            _particleCamera = GameObject.Find("ParticleCamera");
        }
        
        CreateBoosterParticle();

        if(_particleTicket == null)
            _particleTicket = ForegroundManager.Instance.ticketParticleTop;
    }

    private void OnEnable()
    {
        _isEnabled = true;
        // Every enable starts the ticket count from zero.
        ResetTicket(true);

        if (_particleCamera == null)
        {
            _particleCamera = GameObject.Find("ParticleCamera");
        }

        // Clearing listeners before adding keeps repeated enables from stacking ClickPause
        // handlers.
        pauseButton.onClick.RemoveAllListeners();
        pauseButton.onClick.AddListener(ClickPause);

        CreateBoosterParticle();
        if (boosterParticle != null && BoosterManager.Instance.ActiveBooster != null)
        {
            // The booster display is refreshed only in the GAME scene of whichever manager the
            // platform mode selects.
            if((ExclusiveConstants.SINGLE_GAME_PLATFORM 
                && PlatformPanelManager.Instance.currentScene == SCENE.GAME)
                ||(!ExclusiveConstants.SINGLE_GAME_PLATFORM
                && SceneManager.Instance.currentScene == SCENE.GAME))
            {
                UpdateBooster(boosterParticle, boosterTimeAnimator, boosterTime);
            }
        }

        if(_particleTicket == null)
            _particleTicket = ForegroundManager.Instance.ticketParticleTop;

        if (_particleTicket != null)
        {
            // The top ticket particle stays hidden until tickets are added.
            _particleTicket.ToggleParticle(false);
        }
    }

    private void OnDisable()
    {
        // The glow is stopped and hidden but kept, so the next enable can reuse it.
        if (boosterParticle != null)
        {
            boosterParticle.Stop();
            boosterParticle.Clear();
            boosterParticle.gameObject.SetActive(false);
        }

        _isEnabled = false;
        pauseButton.onClick.RemoveAllListeners();
    }

    private void ClickPause()
    {
        if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
        {
            // Nothing happens during a tutorial. Otherwise the touch sound plays even when the
            // pause conditions below fail.
            if (!PlatformPanelManager.Instance.CheckTutorial())
            {
                ForegroundManager.Instance.PlayTouchEffectForwardSound();
                // Pauses only in the GAME scene, with no panel open and the game not already over.
                if ((PlatformPanelManager.Instance.currentScene == SCENE.GAME) && (PanelManager.Instance.type == PANEL.NONE) && !PlatformPanelManager.Instance.GameIsAlreadyOver)
                {
                    PlatformPanelManager.Instance.Pause(true);
                }
            }
        }
        else {
            if (!SceneManager.Instance.CheckTutorial())
            {
                ForegroundManager.Instance.PlayTouchEffectForwardSound();
                if (SceneManager.Instance.currentScene == SCENE.GAME && (PanelManager.Instance.type == PANEL.NONE))
                {
                    Debug.Log(" SceneManager.Instance.GameIsAlreadyOver " + SceneManager.Instance.GameIsAlreadyOver);

                    if (!SceneManager.Instance.GameIsAlreadyOver)
                    {
                        SceneManager.Instance.Pause(true);
                    }
                }
            }
        }
    }

    private void Update()
    {
        if (_isEnabled)
        {
            // _isStartCountDown comes from BoosterImageUpdate.
            if(_isStartCountDown)
            {
                _boosterSeconds = BoosterManager.Instance.GetActiveBoosterTimeSeconds();
                // When the booster time reaches zero, the display is refreshed once more and the
                // countdown stops.
                if (_boosterSeconds <= 0)
                {
                    UpdateBooster(boosterParticle, boosterTimeAnimator, boosterTime);
                    _isStartCountDown = false;
                }
                else
                {
                    boosterTime.text = Conversion.TimeSecToMinNoMilisec(_boosterSeconds);
                }
            }      
        }
    }

    private void PlayEffect()
    {
        if (_isEnabled)
        {
            if (_particleTicket != null)
            {
                // Above timeScale 1, the animator speed is divided by the time scale so the ticket
                // animation keeps its real-time pace; timeScale 2 gives speed 0.5. Below 1, the
                // speed is left unchanged.
                if(Time.timeScale > 1)
                {
                    ticketAnimator.speed = 1 / Time.timeScale;
                }
                else if(Time.timeScale == 1)
                {
                    ticketAnimator.speed = 1f;
                }

                ticketAnimator.Play("Open");

                // Only the particle's y position is changed; x and z are kept.
                _particleTicket.transform.localPosition = new Vector3(_particleTicket.transform.localPosition.x,
                    8.85f, _particleTicket.transform.localPosition.z);

                _particleTicket.ToggleParticle(true);
                // No callback is passed, so the coroutine only waits for the particle to
                // deactivate.
                StartCoroutine(WaitForParticle(_particleTicket));
            }
        }
    }

    public void ResetTicket(bool updateBooster = true)
    {
        // Both counters are reset together so that their minimum starts at zero.
        _inGameTicket = 0;
        _debugInGameTicket = "0";
        ticketText.text = _inGameTicket.AddCommas();

        if(updateBooster)
        {
            UpdateBooster(boosterParticle, boosterTimeAnimator, boosterTime);
        }
    }

    public void AddVisualTicketDisplay(long amt, Vector3[] positions, bool ignoreBoosters = false)
    {
        if (!_isEnabled)
            return;

        UpdateTicketAmount(amt, ignoreBoosters);

        if (positions != null)
        {
            // The label and effect wait for PlayFlyTicket's callback, while the counters have
            // already been updated above.
            ForegroundManager.Instance.PlayFlyTicket(positions, () => {
                ticketText.text = GetInGameTicket().AddCommas();
                PlayEffect();
            });
        }
        else
        {
            ticketText.text = GetInGameTicket().AddCommas();
            PlayEffect();
        }
    }

    public void AddVisualTicketDisplay(long amt, bool ignoreBoosters = false)
    {
        if (!_isEnabled)
            return;

        UpdateTicketAmount(amt, ignoreBoosters);

        // This overload shows _inGameTicket directly rather than the minimum of the two counters.
        ticketText.text = _inGameTicket.AddCommas();
        PlayEffect();
    }

    private void UpdateTicketAmount(long amt, bool ignoreBoosters = false)
    {
        // The booster is refreshed before _boosterInfluence is read, so the multiplier matches the
        // current booster. For example, amt 10 with influence 2 adds 20.
        UpdateBooster(boosterParticle, boosterTimeAnimator, boosterTime);

        if (!ignoreBoosters)
        {
            amt *= _boosterInfluence;
        }
        _inGameTicket += amt;
        // The string counter is parsed, increased by the same amount and stored back as text.
        _debugInGameTicket = string.Empty + (Convert.ToInt64(_debugInGameTicket) + amt);
    }

    private IEnumerator WaitForParticle(AutoActiveParticle particle, Action<bool> callback = null, bool value = false)
    {
        // Checks once per frame, at end of frame, until the particle object deactivates, then
        // passes value to the optional callback.
        while (particle.gameObject.activeSelf)
        {
            yield return new WaitForEndOfFrame();
        }

        if (callback != null)
            callback.Invoke(value);
    }
}
