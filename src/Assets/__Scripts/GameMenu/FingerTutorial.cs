/*
 * Shows the step-by-step finger help for the current game. Awake parses the game's help JSON into
 * GameHelpData steps. FadeIn sets the step's localized text and a pool of FingerContainer
 * children, and Update fades the CanvasGroup in before playing them or out before stopping them.
 * The manager drives it through static events: a finished step fades the help out, and the end of
 * the tutorial can show the in-game challenge and then destroys this object. SINGLE_GAME_PLATFORM
 * picks PlatformPanelManager or SceneManager throughout.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

[RequireComponent(typeof(CanvasGroup))]
public class FingerTutorial : MonoBehaviour
{
    /// <summary>
    /// Alpha changes by this much each frame, not scaled by frame time, so a full fade takes about
    /// ten frames.
    /// </summary>
    private const float kAlphaFade = .1f;

    public GameObject FingerPrefab;
    [Range(0f, 10f)]
    public float StopFor = .5f;

    private GameHelpData[] _helpSteps;
    private List<FingerContainer> _fingerContainers;

    private CanvasGroup _canvasGroup;
    private LocalizedTextUI _text;
    private bool _isUpdating;
    private bool _isShow;
    private bool _isReady;

    /// <summary>
    /// Index of the step being shown, set by FadeIn and used to build the text key and pick the
    /// fingers.
    /// </summary>
    private int _count;
    
    /// <summary>
    /// Whether the in-game challenge is offered at the end; overwritten by each manager event.
    /// </summary>
    private bool _isShowChallenge = true;

    public int MaxStep
    {
        get
        {
            if (_helpSteps == null)
            {
                return 0;
            }
            return _helpSteps.Length;
        }
    }
    
    public bool IsReady
    {
        get { return _isReady; }
    }

    #region MonoBehaviours
    private void Awake()
    {
        _canvasGroup = GetComponent<CanvasGroup>();
        _text = GetComponentInChildren<LocalizedTextUI>();

        _count = 0;
        _canvasGroup.alpha = 0f;
        _isShow = false;
        _isUpdating = false;
        _isReady = false;

        if (_helpSteps == null) // only deserialize once
        {
            if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
            {
                _helpSteps = JsonConvert.DeserializeObject<GameHelpData[]>(PlatformPanelManager.Instance.gameHelpData);
            }
            else
            {
                _helpSteps = JsonConvert.DeserializeObject<GameHelpData[]>(SceneManager.Instance.gameHelpData);
            }
        }
    }

    /// <summary>
    /// The events are static, so unsubscribing in OnDisable keeps a disabled or destroyed tutorial
    /// from still receiving them.
    /// </summary>
    private void OnEnable()
    {
        if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
        {
            PlatformPanelManager.onFinishedStepTutorial += DoneStep;
            PlatformPanelManager.onFinishedTutorial += Done;
        }
        else
        {
            SceneManager.onFinishedStepTutorial += DoneStep;
            SceneManager.onFinishedTutorial += Done;
        }
    }

    private void OnDisable()
    {
        if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
        {
            PlatformPanelManager.onFinishedStepTutorial -= DoneStep;
            PlatformPanelManager.onFinishedTutorial -= Done;
        }
        else
        {
            SceneManager.onFinishedStepTutorial -= DoneStep;
            SceneManager.onFinishedTutorial -= Done;
        }
    }

    #endregion

    /// <summary>
    /// A finished step only starts the fade-out; the end of that fade in Update may report back to
    /// the manager.
    /// </summary>
    private void DoneStep(bool showChallenge)
    {
        _isShowChallenge = showChallenge;
        FadeOut();
    }

    private void Done(bool showChallenge)
    {
        _isShowChallenge = showChallenge;
        if (_isShowChallenge)
        {
            if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
            {
                PlatformPanelManager.Instance.ShowInGameChallenge();
            }
            else
            {
                SceneManager.Instance.ShowInGameChallenge();
            }
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// Runs the fade each frame. Fading in adds kAlphaFade (0.1, 0.2, …) until alpha reaches 1,
    /// then clamps it, plays the fingers and sets IsReady. Fading out subtracts until alpha reaches
    /// 0, then stops the fingers. When the manager's tutorialStep equals maxTutorialStep, it calls
    /// FinishedStepTutorial with the stored challenge flag.
    /// </summary>
    private void Update()
    {
        if (_isUpdating)
        {
            if (_isShow)
            {
                if (_canvasGroup.alpha < 1)
                {
                    _canvasGroup.alpha += kAlphaFade;
                }
                else
                {
                    _canvasGroup.alpha = 1;
                    _isShow = false;
                    _isUpdating = false;
                    Play();
                }
            }
            else
            {
                if (_canvasGroup.alpha > 0)
                {
                    _canvasGroup.alpha -= kAlphaFade;
                }
                else
                {
                    _canvasGroup.alpha = 0;
                    _isShow = true;
                    _isUpdating = false;
                    Stop();

                    if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
                    {
                        if (PlatformPanelManager.Instance.tutorialStep == PlatformPanelManager.Instance.maxTutorialStep)
                        {
                            PlatformPanelManager.Instance.FinishedStepTutorial(_isShowChallenge);
                        }
                    }
                    else
                    {
                        if (SceneManager.Instance.tutorialStep == SceneManager.Instance.maxTutorialStep)
                        {
                            SceneManager.Instance.FinishedStepTutorial(_isShowChallenge);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Moves the step's first finger to one viewport point, such as (0.5, 0.5) for the view centre.
    /// This overwrites the parsed positions for that step, so later FadeIn calls on it reuse the
    /// point. The step must have at least one finger.
    /// </summary>
    public void FadeInWithLocation(Vector3 viewPort, int step = 0)
    {
        _helpSteps[step].fingers[0].Positions = new Vector3[] { viewPort };
        FadeIn(step);
    }

    /// <summary>
    /// Lays out the fingers while alpha is 0, before the fade starts; step must be a valid index
    /// into the help data.
    /// </summary>
    public void FadeIn(int step = 0)
    {
        _count = step;
        Initialize();
        _canvasGroup.alpha = 0f;
        _isShow = true;
        _isUpdating = true;
    }

    /// <summary>
    /// Starts from full alpha whatever the current value, and IsReady turns false at once, before
    /// the fade ends.
    /// </summary>
    public void FadeOut()
    {
        _isReady = false;
        _canvasGroup.alpha = 1f;
        _isShow = false;
        _isUpdating = true;
    }

    /// <summary>
    /// The text key is built from the game id and the step, so step 2 gives a key ending in
    /// ".Step2". Containers are pooled and the list only grows: new ones are made only when this
    /// step needs more than exist, and extra ones are stopped and disabled. Each new child is reset
    /// to local origin and unit scale after parenting.
    /// </summary>
    private void Initialize()
    {
        string key = string.Empty;
        if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
        {
            key = "TALNETRO.Game." + PlatformPanelManager.Instance.gameInfo.IdAsString + ".Step" + _count;
        }
        else
        {
            key = "TALNETRO.Game." + SceneManager.Instance.gameInfo.Id.ToString() + ".Step" + _count;
        }
        _text.UpdateKey(key);

        if (_fingerContainers == null)
        {
            _fingerContainers = new List<FingerContainer>();
        }

        if (_fingerContainers.Count < _helpSteps[_count].fingers.Length)
        {
            int numberNew = _helpSteps[_count].fingers.Length - _fingerContainers.Count;
            if (numberNew > 0)
            {
                for (int i = 0; i < numberNew; i++)
                {
                    GameObject finger = Instantiate(FingerPrefab) as GameObject;
                    finger.transform.SetParent(transform);
                    finger.transform.localPosition = Vector3.zero;
                    finger.transform.localScale = Vector3.one;
                    FingerContainer fingerContainer = finger.GetComponent<FingerContainer>();
                    _fingerContainers.Add(fingerContainer);
                }
            }
        }
        for (int i = 0; i < _fingerContainers.Count; i++)
        {
            if (i < _helpSteps[_count].fingers.Length)
            {
                _fingerContainers[i].gameObject.SetActive(true);
                _fingerContainers[i].Initialize(_helpSteps[_count].fingers[i], StopFor);
            }
            else
            {
                _fingerContainers[i].gameObject.SetActive(false);
                _fingerContainers[i].StopUpdate();
            }
        }
    }

    /// <summary>
    /// Only active containers play, which are the ones Initialize kept for this step; IsReady
    /// becomes true once they have started.
    /// </summary>
    private void Play()
    {
        for (int i = 0; i < _fingerContainers.Count; i++)
        {
            if (_fingerContainers[i].gameObject.activeSelf)
            {
                _fingerContainers[i].Play();
            }
        }
        _isReady = true;
    }

    private void Stop()
    {
        for (int i = 0; i < _fingerContainers.Count; i++)
        {
            if (_fingerContainers[i].gameObject.activeSelf)
            {
                _fingerContainers[i].StopUpdate();
            }
        }
    }
}
