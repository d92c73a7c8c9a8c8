/*
 * Shows and hides the Panel components found under the scene object named MidgroundCanvas, through
 * a singleton that is found or created on first access. Awake collects every Panel, inactive ones
 * included, and calls Init on each, first instantiating a fixed set of prefabs when the
 * single-game platform flag is set. OpenPanel(PANEL) finds a panel by type: one without an
 * Animator becomes current at once, while an animated one goes through OpenPanel(Animator), which
 * starts closing the open panel, waits in WaitForClose until _open is cleared, then sets the Open
 * bool, fades in and calls OnPanelReady. Closing clears the Open bool, and DisablePanelDeleyed
 * waits for the Closed state, then records _lastPanel and clears _open and _currentPanel. Because
 * overlapping transitions share these fields, the animated open and both close methods stop all
 * coroutines first, and ForegroundManager is told at each step.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PanelManager : MonoBehaviour
{
    /// <summary>
    /// Hash of the animator bool "Open", computed in OnEnable; every open and close drives panel
    /// animators through this one parameter.
    /// </summary>
    private int _openParameterId;
    /// <summary>
    /// Animator of the panel that is open or closing; null means none, which isPanelClose reports
    /// and WaitForClose waits for before opening the next panel.
    /// </summary>
    private Animator _open;
    /// <summary>
    /// Selection captured just before a panel opens and handed back to SetSelected when that panel
    /// closes.
    /// </summary>
    private GameObject _previouslySelected;
    /// <summary>
    /// Set by DisablePanelDeleyed when a close finishes, to the panel that just closed;
    /// OpenLastPanel reopens it by type.
    /// </summary>
    private Panel _lastPanel = null;
    private Panel _currentPanel = null;
    /// <summary>
    /// Every Panel under MidgroundCanvas, inactive ones included; stays null until some scan finds
    /// the canvas.
    /// </summary>
    private Panel[] _allPanels = null;
    private GameObject _midgroundCanvas = null;

    private static PanelManager _instance;

    //Check if the panel is close    
    public bool isPanelClose
    {
        // Reflects animated panels only: it stays true while a panel without an Animator is
        // current.
        get { return _open == null; }
    }

    public Panel currentPanel
    {
        get { return _currentPanel; }
    }

    public Panel lastPanel
    {
        get { return _lastPanel; }
    }

    /// <summary>
    /// Falls back to PANEL.NONE once a finished close has cleared the current panel.
    /// </summary>
    public PANEL type
    {
        get
        {
            if (_currentPanel != null)
            {
                return _currentPanel.type;
            } else
            {
                return PANEL.NONE;
            }
        }
    }

    public PANEL lastType
    {
        get
        {
            if (_lastPanel != null)
            {
                return _lastPanel.type;
            }
            else
            {
                return PANEL.NONE;
            }
        }
    }

    public static PanelManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // If no PanelManager exists in the scene, one is built on a new GameObject, whose
                // Awake then scans the canvas.
                _instance = FindObjectOfType(typeof(PanelManager)) as PanelManager;
                if (_instance == null)
                {
                    _instance = new GameObject("PanelManager").AddComponent<PanelManager>();
                }
            }

            return _instance;
        }
    }

    private void Awake()
    {
        if (_midgroundCanvas == null)
        {
            DestroyImmediate(_midgroundCanvas);
            _midgroundCanvas = null;
        }

        // GameObject.Find matches active objects by name only, so an inactive or renamed canvas
        // leaves _allPanels unset here.
        _midgroundCanvas = GameObject.Find("MidgroundCanvas");
        if (_midgroundCanvas != null)
        {
            // Each block below adds a prefab from Resources/Prefab/UIPanel under the canvas unless
            // a child of that exact name exists; renaming the clone to the plain name keeps a
            // later Awake from adding it twice, and a prefab that fails to load is skipped.
            if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
            {
                Transform mngPanel = _midgroundCanvas.gameObject.transform.Find("Agreement_MiniGame");
                if(mngPanel == null)
                {
                    GameObject obj = Resources.Load<GameObject>("Prefab/UIPanel/Agreement_MiniGame");
                    if(obj != null)
                    {
                        var panelobj = GameObject.Instantiate(obj, _midgroundCanvas.gameObject.transform);
                        panelobj.name = "Agreement_MiniGame";
                    }
                }

                mngPanel = _midgroundCanvas.gameObject.transform.Find("EmailLogin_MiniGame");
                if (mngPanel == null)
                {
                    GameObject obj = Resources.Load<GameObject>("Prefab/UIPanel/EmailLogin_MiniGame");
                    if (obj != null)
                    {
                        var panelobj = GameObject.Instantiate(obj, _midgroundCanvas.gameObject.transform);
                        panelobj.name = "EmailLogin_MiniGame";
                    }
                }

                mngPanel = _midgroundCanvas.gameObject.transform.Find("EmailRegister_MiniGame");
                if (mngPanel == null)
                {
                    GameObject obj = Resources.Load<GameObject>("Prefab/UIPanel/EmailRegister_MiniGame");
                    if (obj != null)
                    {
                        var panelobj = GameObject.Instantiate(obj, _midgroundCanvas.gameObject.transform);
                        panelobj.name = "EmailRegister_MiniGame";
                    }
                }

                mngPanel = _midgroundCanvas.gameObject.transform.Find("FreeStuff");
                if (mngPanel == null)
                {
                    GameObject obj = Resources.Load<GameObject>("Prefab/UIPanel/FreeStuff");
                    if (obj != null)
                    {
                        var panelobj = GameObject.Instantiate(obj, _midgroundCanvas.gameObject.transform);
                        panelobj.name = "FreeStuff";
                    }
                }

                mngPanel = _midgroundCanvas.gameObject.transform.Find("FTTutorialPanel_MiniGame");
                if (mngPanel == null)
                {
                    GameObject obj = Resources.Load<GameObject>("Prefab/UIPanel/FTTutorialPanel_MiniGame");
                    if (obj != null)
                    {
                        var panelobj = GameObject.Instantiate(obj, _midgroundCanvas.gameObject.transform);
                        panelobj.name = "FTTutorialPanel_MiniGame";
                    }
                }

                mngPanel = _midgroundCanvas.gameObject.transform.Find("GameSelection_MiniGame");
                if (mngPanel == null)
                {
                    GameObject obj = Resources.Load<GameObject>("Prefab/UIPanel/GameSelection_MiniGame");
                    if (obj != null)
                    {
                        var panelobj = GameObject.Instantiate(obj, _midgroundCanvas.gameObject.transform);
                        panelobj.name = "GameSelection_MiniGame";
                    }
                }

                mngPanel = _midgroundCanvas.gameObject.transform.Find("GuestLogin_MiniGame");
                if (mngPanel == null)
                {
                    GameObject obj = Resources.Load<GameObject>("Prefab/UIPanel/GuestLogin_MiniGame");
                    if (obj != null)
                    {
                        var panelobj = GameObject.Instantiate(obj, _midgroundCanvas.gameObject.transform);
                        panelobj.name = "GuestLogin_MiniGame";
                    }
                }

                mngPanel = _midgroundCanvas.gameObject.transform.Find("LoginChoice_MiniGame");
                if (mngPanel == null)
                {
                    GameObject obj = Resources.Load<GameObject>("Prefab/UIPanel/LoginChoice_MiniGame");
                    if (obj != null)
                    {
                        var panelobj = GameObject.Instantiate(obj, _midgroundCanvas.gameObject.transform);
                        panelobj.name = "LoginChoice_MiniGame";
                    }
                }

                mngPanel = _midgroundCanvas.gameObject.transform.Find("MiniGameForegroundPanel");
                if (mngPanel == null)
                {
                    GameObject obj = Resources.Load<GameObject>("Prefab/UIPanel/MiniGameForegroundPanel");
                    if (obj != null)
                    {
                        var panelobj = GameObject.Instantiate(obj, _midgroundCanvas.gameObject.transform);
                        panelobj.name = "MiniGameForegroundPanel";
                    }
                }
            }

            // Passing true includes inactive children, so closed panels are found too; scanning
            // after the instantiation above picks up the added prefabs.
            _allPanels = _midgroundCanvas.GetComponentsInChildren<Panel>(true);
            if (_allPanels != null && _allPanels.Length > 0)
            {
                for (int i = 0; i < _allPanels.Length; i++)
                {
                    if (_allPanels[i] != null)
                    {
                        _allPanels[i].Init();
                    }
                }
            }
        }
    }

    void Start()
    {
      
    }

    void OnEnable()
    {
        _openParameterId = Animator.StringToHash("Open");
    }

    public void EnableButtons()
    {
        if (_currentPanel != null)
        {
            _currentPanel.EnabledDisabledButtons(true);
        }
    }

    public void DisabledButtons()
    {
        if (_currentPanel != null)
        {
            _currentPanel.EnabledDisabledButtons(false);
        }
    }

    /// <summary>
    /// Reopens by type, so the first panel in _allPanels with that type is opened, which is
    /// _lastPanel itself unless types repeat.
    /// </summary>
    public void OpenLastPanel()
    {
        if (_lastPanel != null)
        {
            OpenPanel(_lastPanel.type);
        }
    }

    /// <summary>
    /// Rescans the canvas and re-runs Init on every panel without adding the platform prefabs, for
    /// when the set of panels under MidgroundCanvas has changed.
    /// </summary>
    public void CheckPanelAgain()
    {
        _midgroundCanvas = GameObject.Find("MidgroundCanvas");
        if (_midgroundCanvas != null)
        {
            _allPanels = _midgroundCanvas.GetComponentsInChildren<Panel>(true);
            if (_allPanels != null && _allPanels.Length > 0)
            {
                for (int i = 0; i < _allPanels.Length; i++)
                {
                    _allPanels[i].Init();
                }
            }
        }
    }

    public void OpenPanel(PANEL panel)
    {
        // Lazy scan for when Awake found no canvas, so a panel can still be opened once the canvas
        // exists.
        if (_allPanels == null)
        {
            _midgroundCanvas = GameObject.Find("MidgroundCanvas");
            if (_midgroundCanvas != null)
            {
                _allPanels = _midgroundCanvas.GetComponentsInChildren<Panel>(true);
                if (_allPanels != null && _allPanels.Length > 0)
                {
                    for (int i = 0; i < _allPanels.Length; i++)
                    {
                        _allPanels[i].Init();
                    }
                }
            }
        }
        
        if (_allPanels != null)
        {
            for (int i = 0; i < _allPanels.Length; i++)
            {
                // The first panel whose type matches wins; with no match nothing changes.
                if (_allPanels[i].type == panel)
                {
                    if (_allPanels[i].animator == null)
                    {
                        //we should only accept one panel without animator
                        _currentPanel = _allPanels[i];

                        // Without an Animator nothing is closed first: the panel just becomes
                        // current, ForegroundManager is told it is shown, and OnPanelReady runs at
                        // once.
                        ForegroundManager.Instance.CheckPanel(_currentPanel, true, null);

                        _currentPanel.OnPanelReady();

                        break;
                    }
                    else
                    {
                        if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
                        {
                            PlatformPanelManager.Instance.SwitchingToPanel(panel);
                        }
                        //update current panel to newly selected panel
                        _currentPanel = _allPanels[i];
                        // Cleanup runs before the open animation starts; _currentPanel already
                        // points at the new panel, which CloseCurrent compares against the closing
                        // one.
                        _currentPanel.Cleanup();

                        OpenPanel(_allPanels[i].animator);

                        break;
                    }
                }
            }
        }
    }

    public void OpenPanel(Animator anim)
    {
        // Stops a pending WaitForClose or DisablePanelDeleyed so only one transition drives _open;
        // a stopped close never clears _open, which the check below handles.
        StopAllCoroutines();

        if (_open == anim)
        {
            // A panel whose Open bool is still true is already open or opening, so it is left as
            // it is.
            if (anim.GetBool(_openParameterId))
                return;
            //reopened while closing: its close was stopped above, so open it again
            _open = null;
        }

        Animator newPanelAnimator = anim;
        // Activated before anything closes so its Animator can run, and moved last among its
        // siblings so it draws above them.
        newPanelAnimator.gameObject.SetActive(true);
        // Read before CloseCurrent restores the older selection, so this captures what was
        // selected while the previous panel was up.
        GameObject go = EventSystem.current.currentSelectedGameObject;
        newPanelAnimator.transform.SetAsLastSibling();

        // With an animated panel open, CloseCurrent starts its close coroutine and WaitForClose
        // polls until that coroutine clears _open; with none open, WaitForClose proceeds on its
        // first check.
        CloseCurrent();

        _previouslySelected = go;

        StartCoroutine(WaitForClose(anim));
    }

    System.Collections.IEnumerator WaitForClose(Animator anim)
    {
        // Polls once per frame end until the previous panel's close coroutine sets _open to null.
        while (_open != null)
        {
            yield return new WaitForEndOfFrame();
        }

        _open = anim;

        // If the animator carries no Panel, _currentPanel keeps the panel OpenPanel(PANEL)
        // assigned.
        Panel newPanel = _open.GetComponent<Panel>();
        if (newPanel != null)
        {
            _currentPanel = newPanel;
        }

        _currentPanel.FadeIn();

        ForegroundManager.Instance.CheckPanel(_currentPanel, true, null);

        _open.SetBool(_openParameterId, true);

        // Picks the first active, interactable Selectable in hierarchy order, or null when there
        // is none.
        GameObject go = FindFirstEnabledSelectable(anim.gameObject);

        SetSelected(go);

        if (_currentPanel != null)
        {

            // OnPanelReady waits until FadeIn has brought the canvas group alpha to exactly 1.0;
            // stopping coroutines before then means it is not called for this open.
            while (_currentPanel.canvasGroup.alpha != 1.0f)
            {
                yield return new WaitForEndOfFrame();
            }

            _currentPanel.OnPanelReady();
        }
    }

    /// <summary>
    /// Searches inactive children too, but IsActive filters them out, so only a visible control can
    /// be returned.
    /// </summary>
    static GameObject FindFirstEnabledSelectable(GameObject gameObject)
    {
        GameObject go = null;
        var selectables = gameObject.GetComponentsInChildren<Selectable>(true);
        foreach (var selectable in selectables)
        {
            if (selectable.IsActive() && selectable.IsInteractable())
            {
                go = selectable.gameObject;
                break;
            }
        }
        return go;
    }

    /// <summary>
    /// Closes whatever _open refers to; the callback runs when the close finishes, or at once when
    /// nothing animated is open and the current panel is not a non-animated one.
    /// </summary>
    public void CloseCurrentPanel(System.Action callback=null)
    {
        StopAllCoroutines();

        CloseCurrent(callback);
    }

    /// <summary>
    /// Forces the given animator into _open first, so that specific panel is closed even when it is
    /// not the one tracked as open.
    /// </summary>
    public void CloseCurrentPanel(Animator anim, System.Action callback=null)
    {
        StopAllCoroutines();
        _open = anim;

        CloseCurrent(callback);
    }

    void CloseCurrent(System.Action callback=null)
    {
        //this special case is when you have a panel without animtor, then you want to open the new panel. 
        //when we close the panel which does not have animator, there will be some parameter less
        if (_open == null)
        {
            // A current panel without an Animator is closed through ForegroundManager, which
            // receives the callback; otherwise there is nothing to close and the callback runs
            // immediately.
            if (_currentPanel != null && _currentPanel.animator == null)
            {
                ForegroundManager.Instance.CheckPanel(_currentPanel, false, callback);
            }
            else
            {
                if (callback != null)
                {
                    callback();
                }
            }
            return;
        }

        Panel openingPanel = _open.GetComponent<Panel>();
        bool animationBetweenShowPanel = false;
        // True only when switching between two different panels that both show the strip; e.g. new
        // panel A and closing panel B, both with isShowStripPanel and of differing types, pass
        // true to ForegroundManager.
        if (_currentPanel != null && _currentPanel.isShowStripPanel && openingPanel != null && openingPanel.isShowStripPanel && _currentPanel.type != openingPanel.type)
        {
            animationBetweenShowPanel = true;
        }

        if (openingPanel != null)
        {
            // _currentPanel is pointed back at the closing panel so FadeOut and ForegroundManager
            // act on it; WaitForClose sets it to the new panel afterwards.
            _currentPanel = openingPanel;
        }

        _currentPanel.FadeOut();

        ForegroundManager.Instance.CheckPanel(_currentPanel, animationBetweenShowPanel,null);

        _open.SetBool(_openParameterId, false);

        // Hands selection back to what was selected when this panel was opened.
        SetSelected(_previouslySelected);

        // The coroutine, not this method, clears _open, which is what releases a waiting
        // WaitForClose.
        StartCoroutine(DisablePanelDeleyed(_open,callback));
    }

    System.Collections.IEnumerator DisablePanelDeleyed(Animator anim,System.Action callback=null)
    {
        bool closedStateReached = false;
        bool wantToClose = true;
        // Checked each frame: the loop ends once layer 0 rests in the "Closed" state outside a
        // transition, or as soon as the Open bool turns true again because the panel was reopened.
        while (!closedStateReached && wantToClose)
        {
            if (!anim.IsInTransition(0))
                closedStateReached = anim.GetCurrentAnimatorStateInfo(0).IsName("Closed");

            wantToClose = !anim.GetBool(_openParameterId);

            yield return null;
        }

        // The callback runs in both cases, including a close cut short by a reopen.
        if (callback != null)
        {
            callback();
        }

        // A reopened panel stays active.
        if (wantToClose)
            anim.gameObject.SetActive(false);

        // _currentPanel still refers to the closing panel here, since WaitForClose cannot take
        // over until _open is cleared on the next line.
        _lastPanel = _currentPanel;
        _open = null;
        //updata ForgroundManager
        _currentPanel = null;
        ForegroundManager.Instance.UpdateIcon();

    }


    void SetSelected(GameObject go)
	{
		EventSystem.current.SetSelectedGameObject(go);

		// The as cast yields null for any other module type, so selection is kept only under a
		// StandaloneInputModule.
		var standaloneInputModule = EventSystem.current.currentInputModule as StandaloneInputModule;

		if (standaloneInputModule != null)
		{
			// input module is active so we are in controller input mode
			return;
		}

		// toggle the control off if we selected something with the mouse
		EventSystem.current.SetSelectedGameObject(null);
	}
}
