/*
 * Binds the music and sound-effect sliders to the AudioManager volumes, sends the back button to
 * the account panel, and shows a version label with a build number revealed by repeated taps on
 * ShowBuild. Each enable reloads the slider values and resets the tap count.
 */
using UnityEngine;
using UnityEngine.UI;

public class Settings : Panel 
{
	public Slider music;
	public Slider sfx;
	public Button backButton;
	public Text version;
	public Text build;
	
	private string _version;
	private int tapCount;
	
	private void OnEnable()
	{
		OnEnabled();
		
		// The version is written only on the first enable, and the build text is cleared only
		// then, so a revealed build number stays across later openings.
		if (_version == null)
		{
			_version = "version 1.0.2";
			version.text = _version;
			build.text = string.Empty;
		}
		
		music.value = AudioManager.MusicVolume;
		sfx.value = AudioManager.SoundEffectsVolume;
		
		tapCount = 0;
	}
	
	#region Public Method
	/// <summary>
	/// Init this instance.
	/// </summary>
	public override void Init()
	{
		base.Init();
		
		_panelType = PANEL.SETTINGS;
		
		_isShowStripPanel = true;
	}
	
	public void ShowBuild()
	{
		++ tapCount;
		
		// The strict comparison means taps one to five do nothing and the sixth and every later
		// tap loads the "build" text asset; without that asset the label stays empty.
		if (tapCount > 5)
		{
			TextAsset buildNo = Resources.Load<TextAsset>("build");
			
			if (buildNo != null)
			{
				build.text = string.Format("Build {0}", buildNo.text);
			}
		}
	}
	
	/// <summary>
	/// Called when panel is fully opened.
	/// </summary>
	public override void OnPanelReady()
	{
		base.OnPanelReady();
	}
	#endregion
	
	#region Connections
	/// <summary>
	/// Adds any listener related to this panel.
	/// </summary>
	public override void AddListeners()
	{
		base.AddListeners();
		
		backButton.onClick.AddListener(ClickBack);
		music.onValueChanged.AddListener(OnMusicValueChange);
		sfx.onValueChanged.AddListener(OnSFXValueChange);
	}
	
	/// <summary>
	/// Removes all listeners related to this panel.
	/// </summary>
	public override void RemoveListeners()
	{
		backButton.onClick.RemoveAllListeners();
		music.onValueChanged.RemoveAllListeners();
		sfx.onValueChanged.RemoveAllListeners();
	}
	#endregion
	
	#region Actions
	private void OnMusicValueChange(float value)
	{
		// The new volume is stored first and then applied through UpdateVolumes.
		AudioManager.MusicVolume = value;
		AudioManager.UpdateVolumes();
	}
	
	private void OnSFXValueChange(float value)
	{
		AudioManager.SoundEffectsVolume = value;
		AudioManager.UpdateVolumes();
	}
	
	private void ClickBack()
	{
		ForegroundManager.Instance.PlayTouchEffectBackwardSound();
		
		PanelManager.Instance.OpenPanel(PANEL.ACCOUNT);
	}
	#endregion
}
