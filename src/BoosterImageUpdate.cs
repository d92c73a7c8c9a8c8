/*
 * Refreshes a booster indicator from the booster that the booster manager currently reports as
 * active. It reads that booster's influence, then swaps sprites, toggles the active and inactive
 * booster objects, starts or stops an optional particle effect and plays an optional timer
 * animator. Which of two layouts is used depends on whether influenceText is assigned. Without it,
 * the idle sprite is always boosterFrendal. With it, the idle sprite follows the current character
 * and the multiplier is printed. _isStartCountDown records whether a boost is being shown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BoosterImageUpdate : MonoBehaviour
{
    public Text influenceText;

    public GameObject inactiveBooster;
    public GameObject activeBooster;

    public Image boosterImage;

    public Sprite boosterFrendal;
    public Sprite boosterFlora;
    public Sprite boosterBoady;
    public Sprite boosterGeorge;
    public Sprite boosterAyce;

    public Sprite boosterSuper;
    public Sprite boosterMega;
    public Sprite boosterEpic;

    /// <summary>
    /// True only from an UpdateBooster call that found a boost until the next call that finds none.
    /// </summary>
    protected bool _isStartCountDown = false;

    private Booster _booster;
    /// <summary>
    /// Multiplier of the active booster. 1 means no boost, and it is reset to 1 at the start of
    /// each UpdateBooster.
    /// </summary>
    protected int _boosterInfluence = 1;


    public BoosterImageUpdate()
    {

    }

    /// <summary>
    /// Hides only the image object; the active and inactive booster objects keep whatever state
    /// they had.
    /// </summary>
    public void HideBooster()
    {
        boosterImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// All three arguments are optional, and each is touched only when non-null, so callers pass
    /// just the parts their layout has. boosterImage must be assigned, because every path uses it.
    /// </summary>
    protected void UpdateBooster(ParticleSystem particle = null, Animator boosterTimeAnimator = null, Text boosterTime = null)
    {
        _boosterInfluence = 1;
        // Check update influenceBooster  
        _booster = null;

        // Read again on every call rather than cached, so the display follows a booster that has
        // changed or gone since the last refresh.
        _booster = BoosterManager.Instance.ActiveBooster;

        // A booster whose Type is NONE counts as no boost whatever its influence. A booster whose
        // Influence is 1 also takes the no-boost path below.
        if (_booster != null && _booster.Type != BoosterType.NONE)
        {
            _boosterInfluence = _booster.Influence;
        }

        if (influenceText == null)
        {
            // Reaching the else branch implies _booster is non-null with a type other than NONE,
            // since only then can the influence differ from 1.
            if (_boosterInfluence == 1) // NO BOOST
            {
                _isStartCountDown = false;
                if (boosterTimeAnimator != null)
                {
                    boosterTimeAnimator.Play("Closed");
                }
                if (particle != null)
                {
                    particle.Stop();
                    particle.Clear();
                    particle.gameObject.SetActive(false);
                }
                if (boosterTime != null)
                {
                    boosterTime.text = "0:00";
                }
                // Without an idle sprite the image is hidden, rather than left showing the
                // previous booster sprite.
                if (boosterFrendal == null)
                {
                    boosterImage.gameObject.SetActive(false);
                }
                else
                {
                    if (boosterImage.gameObject.activeSelf == false)
                    {
                        boosterImage.gameObject.SetActive(true);
                    }
                    boosterImage.sprite = boosterFrendal;
                }
                // Resizes the image's RectTransform to the sprite's own pixel size, because the
                // idle and booster sprites may differ in size.
                boosterImage.SetNativeSize();
                
                // activeBooster is toggled only when inactiveBooster is also assigned.
                if (inactiveBooster != null)
                {
                    inactiveBooster.SetActive(true);
                    if (activeBooster != null)
                    {
                        activeBooster.SetActive(false);
                    }
                }

            }
            else
            {
                if (inactiveBooster != null)
                {
                    inactiveBooster.SetActive(false);
                    if (activeBooster != null)
                    {
                        activeBooster.SetActive(true);
                    }
                }

                if (boosterImage.gameObject.activeSelf == false)
                {
                    boosterImage.gameObject.SetActive(true);
                }
                // A type other than SUPER, MEGA or EPIC keeps the previous sprite and gets a white
                // particle color. In this layout MEGA uses RGB (0, 75/255, 1), while the other
                // layout uses Color.blue.
                Color color = Color.white;
                switch (_booster.Type)
                {
                    case BoosterType.SUPER:
                        boosterImage.sprite = boosterSuper;
                        color = Color.green;
                        break;
                    case BoosterType.MEGA:
                        boosterImage.sprite = boosterMega;
                        color = new Color(0,75f/255f,1);
                        break;
                    case BoosterType.EPIC:
                        boosterImage.sprite = boosterEpic;
                        color = Color.red;
                        break;
                }

                if (particle != null)
                {
                    // The particle is started only while the game scene is current. That scene is
                    // read from the platform panel manager on a single-game platform and from the
                    // scene manager otherwise. The start color is set even outside the game scene.
                    if ((ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == SCENE.GAME) ||
                        (!ExclusiveConstants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene == SCENE.GAME))
                    {
                        particle.gameObject.SetActive(true);
                        particle.Play(true);
                    }

                    // MainModule is a struct that wraps the particle system, so assigning through
                    // this local copy still changes the particle.
                    ParticleSystem.MainModule main = particle.main;
                    main.startColor = color;
                }

                if (boosterTimeAnimator != null)
                {
                    boosterTimeAnimator.Play("Open");
                }                    
                boosterImage.SetNativeSize();

                _isStartCountDown = true;
            }
        }
        else
        {
            if (_boosterInfluence == 1) // NO BOOST
            {
                _isStartCountDown = false;
                if (boosterTimeAnimator != null)
                {
                    boosterTimeAnimator.Play("Closed");
                }
                if (particle != null)
                {
                    particle.Stop();
                    particle.Clear();
                    particle.gameObject.SetActive(false);
                }
                if (boosterTime != null)
                {
                    boosterTime.text = "0:00";
                }
                // A character outside the five listed leaves the sprite from the previous call in
                // place.
                switch (PlayerProfile.currentCharacter)
                {
                    case CHARACTER.Frendal:
                        boosterImage.sprite = boosterFrendal;
                        break;
                    case CHARACTER.Flora:
                        boosterImage.sprite = boosterFlora;
                        break;
                    case CHARACTER.Boady:
                        boosterImage.sprite = boosterBoady;
                        break;
                    case CHARACTER.George:
                        boosterImage.sprite = boosterGeorge;
                        break;
                    case CHARACTER.Ayce:
                        boosterImage.sprite = boosterAyce;
                        break;
                }
                boosterImage.SetNativeSize();
                if (inactiveBooster != null)
                {
                    inactiveBooster.SetActive(true);
                    if (activeBooster != null)
                    {
                        activeBooster.SetActive(false);
                    }
                }

            }
            else
            {
                if (inactiveBooster != null)
                {
                    inactiveBooster.SetActive(false);
                    if (activeBooster != null)
                    {
                        activeBooster.SetActive(true);
                    }
                }

                Color color = Color.white;
                switch (_booster.Type)
                {
                    case BoosterType.SUPER:
                        boosterImage.sprite = boosterSuper;
                        color = Color.green;
                        break;
                    case BoosterType.MEGA:
                        boosterImage.sprite = boosterMega;
                        color = Color.blue;
                        break;
                    case BoosterType.EPIC:
                        boosterImage.sprite = boosterEpic;
                        color = Color.red;
                        break;
                }

                if (particle != null)
                {
                    if ((ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == SCENE.GAME) ||
                        (!ExclusiveConstants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene == SCENE.GAME))
                    {
                        particle.gameObject.SetActive(true);
                        particle.Play(true);
                    }

                    ParticleSystem.MainModule main = particle.main;
                    main.startColor = color;
                }
                boosterImage.SetNativeSize();
                if (boosterTimeAnimator != null)
                {
                    boosterTimeAnimator.Play("Open");
                }
                _isStartCountDown = true;
            }
            // Written on both paths. For example, an influence of 3 gives "3x" and no boost gives
            // "1x".
            influenceText.text = _boosterInfluence.ToString() + "x";
        }

       
    }
}
