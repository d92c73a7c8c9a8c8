using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// Base for all panels in the game.
[RequireComponent(typeof(CanvasGroup))]
public abstract class Panel : MonoBehaviour
{
	/// <summary>
	/// Minimum length ValidatePassword accepts, so a password of exactly 3 characters passes.
	/// </summary>
	protected const int PASSWORD_MIN_CHAR = 3;
	
	/// The type of the panel.
	protected PANEL _panelType;
	/// Animator used to manipulate this panel.
	protected Animator _animator;
	/// Used to change this panel's CanvasGroup.
	protected CanvasGroup _canvasGroup;
	/// The buttons for this panel.
	protected Button[] _buttons;
	
	/// Whether to show the strip panel or not.
	protected bool _isShowStripPanel;
	protected bool _isConnect;
	
	#region Properties
	/// <summary>
	/// Gets the type of the panel.
	/// </summary>
	/// <value>The type of the panel.</value>
	public PANEL type
	{
		get { return _panelType; }
	}
	
	/// <summary>
	/// Gets the animator for this panel.
	/// </summary>
	/// <value>The animator for this panel.</value>
	public Animator animator
	{
		get { return _animator; }
	}
	
	/// <summary>
	/// Gets the canvas group for this panel.
	/// </summary>
	/// <value>The canvas group of this panel.</value>
	public CanvasGroup canvasGroup
	{
		get { return _canvasGroup; }
	}
	
	/// <summary>
	/// Gets a value indicating whether to show the strip panel.
	/// </summary>
	/// <value><c>true</c> if show strip panel; otherwise, <c>false</c>.</value>
	public bool isShowStripPanel
	{
		get { return _isShowStripPanel; }
	}
	
	/// <summary>
	/// Sets a value indicating whether this instance is connect.
	/// </summary>
	/// <value><c>true</c> if is connect; otherwise, <c>false</c>.</value>
	public bool isConnect
	{
		set
		{
			_isConnect = value;
			UpdateConnection();
		}
	}
	#endregion
	
	/// <summary>
	/// Init this instance.
	/// </summary>
	public virtual void Init()
	{
		// Each lookup runs only while its field is still null, so calling Init again keeps the
		// earlier references.
		if (_animator == null)
			_animator = GetComponent<Animator>();
		
		if (_canvasGroup == null)
			_canvasGroup = GetComponent<CanvasGroup>();
		
		// Passing true includes buttons on inactive children, so buttons hidden at Init time are
		// still enabled and disabled later.
		if (_buttons == null)
			_buttons = GetComponentsInChildren<Button>(true);
	}
	
	/// <summary>
	/// Adds any listener related to this panel.
	/// </summary>
	public virtual void AddListeners()
	{
		// Clearing first means repeated AddListeners calls never stack duplicate handlers, so
		// overrides must call this before adding their own.
		RemoveListeners();
	}
	
	/// <summary>
	/// Removes all listeners related to this panel.
	/// </summary>
	public abstract void RemoveListeners();
	
	/// <summary>
	/// Called when the connection state changes.
	/// </summary>
	protected virtual void UpdateConnection()
	{
	}
	
	/// <summary>
	/// Called when panel is cleaned up.
	/// </summary>
	public virtual void Cleanup()
	{
		RemoveListeners();
		
		// Stops every coroutine on this component, including pending close or image-load waits
		// started by subclasses.
		StopAllCoroutines();
		
		EnabledDisabledButtons(false);
	}
	
	/// <summary>
	/// Raises the enabled event.
	/// </summary>
	protected virtual void OnEnabled()
	{
	}
	
	/// <summary>
	/// Called when a panel is going to open.
	/// </summary>
	public virtual void FadeIn()
	{
	}
	
	/// <summary>
	/// Called when a panel is going to close.
	/// </summary>
	public virtual void FadeOut()
	{
	}
	
	/// <summary>
	/// Called when panel is fully opened.
	/// </summary>
	public virtual void OnPanelReady()
	{
		// && binds tighter than ||, so music changes only outside the game scene of whichever
		// scene manager the platform flag selects.
		if (ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene != SCENE.GAME || !ExclusiveConstants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene != SCENE.GAME)
		{
			if (_panelType == PANEL.WINNERS || _panelType == PANEL.WINNER)
			{
				// The IsPlaying check keeps an already looping track from restarting when the
				// panel is reopened.
				if (!AudioManager.IsPlaying("Winner Page BGM Loop NORM", SoundType.MUSIC))
				{
					AudioManager.StopSoundOfType(SoundType.MUSIC);
					AudioManager.PlayLoop("Audio/BGM/Shell/Winner Page BGM Loop NORM", SoundType.MUSIC, 0.5f, false, 2f);
				}
			}
			else if (_panelType == PANEL.DAILY_BONUS)
			{
				if (!AudioManager.IsPlaying("DB BGM1 LOOP", SoundType.MUSIC))
				{
					AudioManager.StopSoundOfType(SoundType.MUSIC);
					AudioManager.PlayLoop("Audio/BGM/DailyBonus/DB BGM1 LOOP", SoundType.MUSIC, 0.5f, false, 2f);
				}
			}
			else if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
			{
				if ("Background" != string.Empty)
				{
					string path = "GameSounds/Background";
					if (!AudioManager.IsPlaying("Background", SoundType.MUSIC))
					{
						AudioManager.StopSoundOfType(SoundType.MUSIC);
						AudioManager.PlayLoop(path, SoundType.MUSIC, 0.5f, false, 2f);
					}
				}
				else if (!AudioManager.IsPlaying("BT Main Menu BGM Loop NORM", SoundType.MUSIC))
				{
					AudioManager.StopSoundOfType(SoundType.MUSIC);
					AudioManager.PlayLoop("Audio/BGM/Shell/BT Main Menu BGM Loop NORM", SoundType.MUSIC, 0.5f, false, 2f);
				}
			}
			else if (!AudioManager.IsPlaying("BT Main Menu BGM Loop NORM", SoundType.MUSIC))
			{
				AudioManager.StopSoundOfType(SoundType.MUSIC);
				AudioManager.PlayLoop("Audio/BGM/Shell/BT Main Menu BGM Loop NORM", SoundType.MUSIC, 0.5f, false, 2f);
			}
		}
		
		// Enabling buttons also re-adds listeners, so a panel's buttons respond only once it is
		// fully opened.
		EnabledDisabledButtons(true);
	}
	
	#region Panel Change
	/// <summary>
	/// Opens the panel specified by id.
	/// </summary>
	/// <param name="panelType">Panel type.</param>
	protected void OpenPanel(PANEL panelType)
	{
		Cleanup();
		
		PanelManager.Instance.OpenPanel(panelType);
	}
	
	/// <summary>
	/// Opens the panel specified by last panel.
	/// </summary>
	protected void OpenLastPanel()
	{
		Cleanup();
		
		PanelManager.Instance.OpenLastPanel();
	}
	#endregion
	
	/// <summary>
	/// Enabled or disable all buttons in the panel.
	/// </summary>
	/// <param name="value">If set to <c>true</c> value.</param>
	public void EnabledDisabledButtons(bool value)
	{
		if (_buttons != null)
		{
			for (int i = 0; i < _buttons.Length; i ++)
			{
				// Buttons without an animator are skipped, so a panel with no animated button
				// never gets listeners from this method. With several animated buttons the
				// listeners are re-registered once per button, and the removal inside AddListeners
				// still leaves a single set.
				if (_buttons[i].animator != null)
				{
					if (!value)
					{
						RemoveListeners();
					}
					else
					{
						_buttons[i].animator.enabled = true;
						AddListeners();
					}
				}
			}
		}
	}
	
	#region Validations
	public static bool ValidateEmail(string email)
	{
		return TALNETRO.Utilities.IsEmailValid(email);
	}
	
	public static bool ValidatePassword(string password)
	{
		// A null password throws NullReferenceException here rather than returning false.
		if (password.Length >= PASSWORD_MIN_CHAR)
		{
			return true;
		}
		
		return false;
	}
	
	public static bool ValidatePasswordMatch(string password1, string password2)
	{
		// String == compares by value and is case-sensitive, and two nulls count as a match.
		if (password1 == password2)
		{
			return true;
		}
		
		return false;
	}
	#endregion
	
	private IEnumerator WaitForNormalState(Animator ani)
	{
		while (!ani.isActiveAndEnabled)
		{
			yield return new WaitForEndOfFrame();
		}
		
		ani.SetTrigger("Normal");
		
		while (!ani.GetCurrentAnimatorStateInfo(0).IsName("Normal"))
		{
			yield return new WaitForEndOfFrame();
		}
		
		ani.enabled = false;
	}
}
