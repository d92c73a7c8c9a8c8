/*
 * Plays a group of particle systems once and hides the GameObject when they finish, or keeps it
 * hidden until asked. Awake collects every ParticleSystem on this object and its children,
 * inactive ones included. ToggleParticle(true) activates the object, plays the systems and starts
 * a coroutine that deactivates the object once the last collected system is no longer alive.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ParticleSystem))]
public class AutoActiveParticle : MonoBehaviour
{
    public bool playOnAwake;

    private ParticleSystem[] _particles;

    void Awake()
    {
        _particles = GetComponentsInChildren<ParticleSystem>(true);
    }

    void Start()
    {
        if(!playOnAwake)
        {
            for(int i = 0;i < _particles.Length;i++)
            {
                _particles[i].Stop();
                _particles[i].Clear();
            }
            gameObject.SetActive(false);
        }
        else
        {
            ToggleParticle(true);
        }
    }

    public void CleanupParticle()
    {
        for (int i = 0; i < _particles.Length; i++)
        {
            _particles[i].Stop();
            _particles[i].Clear();
        }
        gameObject.SetActive(false);
    }

    public void ToggleParticle(bool isEnable)
    {
        if (isEnable)
        {
            // Activation comes first because a coroutine cannot start on an inactive GameObject.
            gameObject.SetActive(true);
        }

        for (int i = 0; i < _particles.Length; i++)
        {
            if (isEnable)
            {
                // Above a time scale of 1 the simulation speed is divided back down, so a time
                // scale of 2 gives 0.5. Below 1 the current speed is kept.
                if (Time.timeScale > 1.0F)
                {
                    var main = _particles[i].main;
                    main.simulationSpeed = 1.0F / Time.timeScale;
                }
                else if (Time.timeScale == 1.0F)
                {
                    var main = _particles[i].main;
                    main.simulationSpeed = 1.0F;
                }
                _particles[i].Play();
            }
            else
            {
                _particles[i].Stop();
                _particles[i].Clear();
            }
        }

        if (isEnable)
        {
            StartCoroutine(WaitForParticle());
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    IEnumerator WaitForParticle()
    {
        // Polls once per frame.
        while (_particles[_particles.Length - 1].IsAlive())
        {
            yield return new WaitForEndOfFrame();
        }

        for (int i = 0; i < _particles.Length; i++)
        {
            _particles[i].Stop();
            _particles[i].Clear();
        }
        gameObject.SetActive(false);
    }
}
