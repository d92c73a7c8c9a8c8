/*
 * Runs the in-game pause panel: an animated overlay, the current character's illustration, a badge
 * for the active booster and a live average-ticket text. OnEnable loads the illustration from
 * Resources or, when that returns null, from an asset bundle, while Update keeps the booster badge
 * and ticket text in step every frame. FadeIn opens the overlay through the "Open" animator bool
 * whose hash Init caches, so Init must run first. FadeOut closes the overlay only after
 * ClickResume has set _isFadeOut, and WaitForClose deactivates it once the Closed state is
 * reached. During the first-time tutorial only the resume button is wired.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// The UI in pause of the game.
public class Pause : Panel
{
	private const string IMAGE_PATH = "TALNETRO/DialogImage/";
	
	public Animator overlay;
	public GameObject boosterSuper;
	public GameObject boosterMega;
	public GameObject boosterEpic;
	public Image character;
	public AutoUpdateTextField autoUpdateText;
	public Button homeButton;
	public Button resumeButton;
	public Button freeStuffButton;
	
	private CHARACTER _currentChar;
	private Sprite _sprite;
	
	private BoosterType _currentBooster;
	
	private int _avgTicket;
	
	private int _openParameterId;
	/// <summary>
	/// Gates FadeOut: only ClickResume sets it true; OnEnable, ClickHome and ClickFreeStuff set it
	/// false, so leaving by those routes keeps the overlay shown.
	/// </summary>
	private bool _isFadeOut;
	
	private void OnEnable()
	{
		OnEnabled();
		
		_isFadeOut = false;
		// The illustration is reloaded when nothing is shown or cached, or when the player's
		// character has changed since the last load.
		if (character.sprite == null || _sprite == null)
		{
			if (_sprite != null)
			{
				// The old sprite reference is dropped before UnloadUnusedAssets so the previous
				// illustration is no longer referenced from here and can be freed.
				_sprite = null;
				Resources.UnloadUnusedAssets();
			}
			_currentChar = PlayerProfile.currentCharacter;
			LoadImage();
		}
		else if (_currentChar != PlayerProfile.currentCharacter)
		{
			if (_sprite != null)
			{
				_sprite = null;
				Resources.UnloadUnusedAssets();
			}
			_currentChar = PlayerProfile.currentCharacter;
			LoadImage();
		}
		
		boosterSuper.SetActive(false);
		boosterMega.SetActive(false);
		boosterEpic.SetActive(false);
		CheckBooster();
		
		autoUpdateText.UpdateAverageTicket(Pots.Instance.AvgTicket, true);
	}
	
	private void OnDisable()
	{
		// On the single-game platform, once the scene is back at MAIN, the overlay is hidden
		// directly instead of through the close animation.
		if (ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == SCENE.MAIN)
		{
			overlay.gameObject.SetActive(false);
		}
	}
	
	private void CheckBooster()
	{
		boosterSuper.SetActive(false);
		boosterMega.SetActive(false);
		boosterEpic.SetActive(false);
		
		// With no active booster all three badges stay hidden; a type other than SUPER, MEGA or
		// EPIC also leaves them hidden.
		if (BoosterManager.Instance.ActiveBooster != null)
		{
			_currentBooster = BoosterManager.Instance.ActiveBooster.Type;
			
			switch (_currentBooster)
			{
				case BoosterType.SUPER:
					boosterSuper.SetActive(true);
					break;
				case BoosterType.MEGA:
					boosterMega.SetActive(true);
					break;
				case BoosterType.EPIC:
					boosterEpic.SetActive(true);
					break;
			}
		}
	}
	
	private void LoadImage()
	{
		string imageName = string.Empty;
		switch (_currentChar)
		{
			case CHARACTER.Frendal:
				imageName = "frendal_illustration";
				break;
			case CHARACTER.Flora:
				imageName = "flora_illustration";
				break;
			case CHARACTER.Boady:
				imageName = "boady_illustration";
				break;
			case CHARACTER.George:
				imageName = "george_illustration";
				break;
			case CHARACTER.Ayce:
				imageName = "ayce_illustration";
				break;
			case CHARACTER.Luna:
				imageName = "luna_illustration";
				break;
			case CHARACTER.Pops:
				imageName = "pops_illustration";
				break;
			case CHARACTER.Celeste:
				imageName = "celeste_illustration";
				break;
			case CHARACTER.Phil:
				imageName = "phil_illustration";
				break;
			case CHARACTER.Nolyc:
				imageName = "nolyc_illustration";
				break;
			case CHARACTER.Doge:
				imageName = "doge_illustration";
				break;
		}
		
		_sprite = Resources.Load<Sprite>(IMAGE_PATH + imageName);
		// A null result from Resources falls back to loading the sprite from the dialog asset
		// bundle in a coroutine.
		if (_sprite == null)
		{
			StartCoroutine(WaitForLoadImage(imageName));
		}
		else
		{
			character.sprite = _sprite;
		}
	}
	
	private IEnumerator WaitForLoadImage(string newName)
	{
		// The bundle is loaded through PlatformPanelManager on the single-game platform and
		// through SceneManager otherwise, and the load repeats until
		// AssetBundleManager.LoadedObject is non-null.
		if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
		{
			yield return StartCoroutine(PlatformPanelManager.Instance.LoadDialogBundleWithCache<Sprite>(newName));
		}
		else
		{
			yield return StartCoroutine(SceneManager.Instance.LoadDialogBundleWithCache<Sprite>(newName));
		}
		while (AssetBundleManager.LoadedObject == null)
		{
			if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
			{
				yield return StartCoroutine(PlatformPanelManager.Instance.LoadDialogBundleWithCache<Sprite>(newName));
			}
			else
			{
				yield return StartCoroutine(SceneManager.Instance.LoadDialogBundleWithCache<Sprite>(newName));
			}
		}
		
		// The as cast gives null when the loaded object is not a Sprite.
		_sprite = AssetBundleManager.LoadedObject as Sprite;
		character.sprite = _sprite;
	}
	
	private void Update()
	{
		// Polling each frame keeps the badge and average ticket current while the panel is open,
		// since nothing here subscribes to changes.
		CheckBooster();
		
		autoUpdateText.UpdateAverageTicket(Pots.Instance.AvgTicket, true);
	}
	
	/// <summary>
	/// Init this instance.
	/// </summary>
	public override void Init()
	{
		base.Init();
		
		_panelType = PANEL.PAUSE;
		_openParameterId = Animator.StringToHash("Open");
		
		_isShowStripPanel = true;
	}
	
	public override void FadeIn()
	{
		if (overlay != null)
		{
			overlay.gameObject.SetActive(true);
			overlay.SetBool(_openParameterId, true);
		}
	}
	
	public override void FadeOut()
	{
		if (_isFadeOut && overlay != null && overlay.gameObject.activeSelf)
		{
			overlay.SetBool(_openParameterId, false);
			StartCoroutine(WaitForClose());
		}
	}
	
	/// <summary>
	/// The loop ends when the overlay has settled in its Closed state or when the Open bool is true
	/// again, as FadeIn sets it; the overlay is deactivated only in the first case, so a reopen
	/// during closing leaves it visible.
	/// </summary>
	private IEnumerator WaitForClose()
	{
		bool closedStateReached = false;
		bool wantToClose = true;
		
		while (!closedStateReached && wantToClose)
		{
			if (!overlay.IsInTransition(0))
			{
				closedStateReached = overlay.GetCurrentAnimatorStateInfo(0).IsName("Closed");
			}
			
			wantToClose = !overlay.GetBool(_openParameterId);
			
			yield return new WaitForEndOfFrame();
		}
		
		if (wantToClose)
		{
			overlay.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Called when panel is fully opened.
	/// </summary>
	public override void OnPanelReady()
	{
		base.OnPanelReady();
	}
	
	#region Connections
	/// <summary>
	/// Adds any listener related to this panel.
	/// </summary>
	public override void AddListeners()
	{
		// The base call removes existing listeners first, so repeated calls do not stack handlers.
		base.AddListeners();
		
		if (!Constants.IS_FIRST_TIME_TUTORIAL)
		{
			homeButton.interactable = true;
			resumeButton.interactable = true;
			freeStuffButton.interactable = true;
			
			homeButton.onClick.AddListener(ClickHome);
			resumeButton.onClick.AddListener(ClickResume);
			freeStuffButton.onClick.AddListener(ClickFreeStuff);
		}
		else
		{
			// In the first-time tutorial home and free stuff are made non-interactable and left
			// without handlers; only resume works.
			homeButton.interactable = false;
			resumeButton.interactable = true;
			freeStuffButton.interactable = false;
			
			resumeButton.onClick.AddListener(ClickResume);
		}
	}
	
	/// <summary>
	/// Removes all listeners related to this panel.
	/// </summary>
	public override void RemoveListeners()
	{
		homeButton.onClick.RemoveAllListeners();
		resumeButton.onClick.RemoveAllListeners();
	    freeStuffButton.onClick.RemoveAllListeners();
	}
	#endregion
	
	#region Actions
	private void ClickHome()
	{
		ForegroundManager.Instance.PlayTouchEffectForwardSound();
		
		// Queued credit and booster particles are cleared before the scene switch to the game
		// selection panel; the single-game platform also quits the game first.
		ScoreManager.Instance.ResetQueueCredit();
		
		_isFadeOut = false;
		
		ForegroundManager.Instance.ingameUI.ToggleBoosterParticle(false);
		ForegroundManager.Instance.ingameUI.RemoveBooseterParticle();
		
		if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
		{
			PlatformPanelManager.Instance.QuitGame();
			PlatformPanelManager.Instance.SwitchScene(SCENE.MAIN, PANEL.GAME_SELECTION);
		}
		else
		{
			SceneManager.Instance.SwitchScene(SCENE.MAIN, PANEL.GAME_SELECTION);
		}
	}
	
	private void ClickResume()
	{
		ForegroundManager.Instance.PlayTouchEffectBackwardSound();
		
		_isFadeOut = true;
		// The resume call runs as the close callback, so play continues only after the panel has
		// closed.
		PanelManager.Instance.CloseCurrentPanel(delegate {
			if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
			{
				PlatformPanelManager.Instance.Resume();
			}
			else
			{
				SceneManager.Instance.Resume();
			}
		});
	}
	
	private void ClickFreeStuff()
	{
		ForegroundManager.Instance.PlayTouchEffectForwardSound();
		
		_isFadeOut = false;
		PanelManager.Instance.OpenPanel(PANEL.FREE_STUFF);
	}
	#endregion
}
