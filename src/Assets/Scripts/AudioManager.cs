/*
 * A single MonoBehaviour finds audio clips by name, plays them on AudioSource components it adds
 * to its own GameObject, and tracks them as Sound objects in two lists: soundPools for sounds
 * started at once, and audioQueue for sounds played one after another. Clips come from the
 * loadedSounds cache, then from Resources under the music, SFX and VO folder prefixes, then from
 * the bare path, and last from the asset bundle. Each clip found is cached. Category volumes are
 * clamped and stored in PlayerPrefs, and each source's volume is master × category × a per-sound
 * modifier. Coroutines on the instance fire callbacks after a clip's length, run fades and advance
 * the queue, which only starts once PlayQueuedSounds is called after Enqueue.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
	/// <summary>
	/// Middle part of every PlayerPrefs key, built as game key + this + suffix; after Init("g1")
	/// the music level is stored under "g1audio_key_music".
	/// </summary>
	public const string AUDIO_KEY = "audio_key";

	[ExecuteInEditMode]
	private static GameObject _audioObject;
	private static AudioManager _instance;

	/// <summary>
	/// Sounds played one at a time; index 0 is the one playing, and WaitForFinishedPlaying removes
	/// it and starts the next.
	/// </summary>
	private List<Sound> audioQueue = new List<Sound>();
	/// <summary>
	/// Every AudioSource added by AvailableSource; a source whose clip is null counts as free, so
	/// setting clip to null is how a source is handed back.
	/// </summary>
	private List<AudioSource> audioSources = new List<AudioSource>();
	/// <summary>
	/// Sounds started by Play, PlayLoop and PlayAndAddSound; Play and PlayLoop search it to reuse
	/// an entry with the same clip name and type.
	/// </summary>
	private List<Sound> soundPools = new List<Sound>();

	/// <summary>
	/// Last place GetAudioSourceByName looks, by the last path segment of the requested name.
	/// </summary>
	public AssetBundle bundle;

	/// <summary>
	/// Prefixes are joined to the file name with no separator, so "Music/" + "Theme" gives
	/// "Music/Theme" but "Music" gives "MusicTheme".
	/// </summary>
	public string musicFolder = string.Empty;
	public string sfxFolder = string.Empty;
	public string voFolder = string.Empty;

	/// <summary>
	/// Searched by clip name before any load; OnDestroy unloads each entry with
	/// Resources.UnloadAsset and sets the list to null.
	/// </summary>
	public List<AudioClip> loadedSounds = new List<AudioClip>();

	/// <summary>
	/// Guards only on _audioObject; adding the component runs Awake, which clears audio and reloads
	/// the stored volumes.
	/// </summary>
	public static void Create()
	{
		if (_audioObject == null)
		{
			_audioObject = new GameObject("AudioManager");
			_audioObject.AddComponent<AudioManager>();
		}
	}

	/// <summary>
	/// Lazy accessor that every static method goes through, so calling any of them creates an
	/// "AudioManager" GameObject if none exists in the scene.
	/// </summary>
	public static AudioManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(AudioManager)) as AudioManager;
				if (_instance == null)
				{
					GameObject audioManagerObject = new GameObject("AudioManager");
					_instance = audioManagerObject.AddComponent<AudioManager>();
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// Prefix for all PlayerPrefs keys; empty until Init sets it, so Awake before Init reads keys
	/// without a game prefix.
	/// </summary>
	private static string _gameKey = string.Empty;

	/// <summary>
	/// When true, Play, PlayLoop and PlayAndAddSound return -1 and PlayQueuedSounds does nothing;
	/// Enqueue still adds to the queue.
	/// </summary>
	public static bool isAudioOFF = false;

	/// <summary>
	/// Master level saved by Mute for UnMute; -1 means nothing saved, and UnMute then restores 1.
	/// </summary>
	private static float _masterVolumeOld = -1;

	private static float _masterVolume = 1f;
	private static float _musicVolume = 1f;
	private static float _soundEffectsVolume = 1f;
	private static float _voiceOverVolume = 1f;

	/// <summary>
	/// Each setter clamps to 0..1 and writes PlayerPrefs at once, e.g. 1.5 is stored as 1; it does
	/// not touch playing sources, which only UpdateVolumes refreshes.
	/// </summary>
	public static float MasterVolume
	{
		get { return _masterVolume; }
		set
		{
			_masterVolume = Mathf.Clamp01(value);
			PlayerPrefs.SetFloat(_gameKey + AUDIO_KEY + "_master", MasterVolume);
		}
	}

	public static float MusicVolume
	{
		get { return _musicVolume; }
		set
		{
			_musicVolume = Mathf.Clamp01(value);
			PlayerPrefs.SetFloat(_gameKey + AUDIO_KEY + "_music", MusicVolume);
		}
	}

	public static float SoundEffectsVolume
	{
		get { return _soundEffectsVolume; }
		set
		{
			_soundEffectsVolume = Mathf.Clamp01(value);
			PlayerPrefs.SetFloat(_gameKey + AUDIO_KEY + "_sfx", SoundEffectsVolume);
		}
	}

	public static float VoiceOverVolume
	{
		get { return _voiceOverVolume; }
		set
		{
			_voiceOverVolume = Mathf.Clamp01(value);
			PlayerPrefs.SetFloat(_gameKey + AUDIO_KEY + "_vo", VoiceOverVolume);
		}
	}

	/// <summary>
	/// Sets the key prefix, then reloads all four levels with a default of 1; going through the
	/// setters writes each value straight back.
	/// </summary>
	public static void Init(string gameKey)
	{
		_gameKey = gameKey;
		MasterVolume = PlayerPrefs.GetFloat(_gameKey + AUDIO_KEY + "_master", 1f);
		MusicVolume = PlayerPrefs.GetFloat(_gameKey + AUDIO_KEY + "_music", 1f);
		SoundEffectsVolume = PlayerPrefs.GetFloat(_gameKey + AUDIO_KEY + "_sfx", 1f);
		VoiceOverVolume = PlayerPrefs.GetFloat(_gameKey + AUDIO_KEY + "_vo", 1f);
	}

	/// <summary>
	/// Writes the field directly rather than through the setter; a second Mute sees 0 and keeps the
	/// first saved level, e.g. 0.6 stays in _masterVolumeOld.
	/// </summary>
	public static void Mute()
	{
		Debug.Log("MUTE");

		if (_masterVolume > 0.0f)
		{
			_masterVolumeOld = _masterVolume;
			_masterVolume = 0f;
		}

		// UpdateVolumes also saves the master level, so the 0 from muting is stored in
		// PlayerPrefs.
		UpdateVolumes();
	}

	/// <summary>
	/// Does nothing while master is above 0; if master reached 0 through the setter without Mute,
	/// the old value is -1 and master comes back as 1.
	/// </summary>
	public static void UnMute()
	{
		Debug.Log("UNMUTE");
		if (_masterVolume > 0f) return;
		if (_masterVolumeOld <= 0f) _masterVolumeOld = 1f;

		_masterVolume = _masterVolumeOld;

		UpdateVolumes();
	}


	/// <summary>
	/// Calls UpdateVolume on each Sound in both lists, skipping null entries, then saves all four
	/// levels; AudioSources not wrapped in a Sound are left alone.
	/// </summary>
	public static void UpdateVolumes()
	{
		foreach (var sound in Instance.soundPools)
	  {
			if (sound == null) continue;
			sound.UpdateVolume();
		}

	    foreach (var sound in Instance.audioQueue)
	    {
			if (sound == null) continue;
	        sound.UpdateVolume();
	    }

	    PlayerPrefs.SetFloat(_gameKey + AUDIO_KEY + "_master", MasterVolume);
	    PlayerPrefs.SetFloat(_gameKey + AUDIO_KEY + "_music", MusicVolume);
	    PlayerPrefs.SetFloat(_gameKey + AUDIO_KEY + "_sfx", SoundEffectsVolume);
	    PlayerPrefs.SetFloat(_gameKey + AUDIO_KEY + "_vo", VoiceOverVolume);
	}


    /// <summary>
    /// Set only by the parameterless Pause and Resume; WaitForFinishedPlaying holds the queue while
    /// it is true.
    /// </summary>
    private bool IsPaused { get; set; }

    /// <summary>
    /// Stops and detaches clips from every tracked sound and source, then unloads the cached clips.
    /// </summary>
    void OnDestroy()
	{
		foreach (Sound sound in soundPools)
		{
			if (sound.audioSource != null)
			{
				sound.audioSource.Stop();
				sound.audioSource.clip = null;
			}
		}
		soundPools.Clear();

        foreach (Sound sound in audioQueue)
		{
			if (sound.audioSource != null)
			{
				sound.audioSource.Stop();
				sound.audioSource.clip = null;
			}
		}
		audioQueue.Clear();

		foreach (AudioSource source in audioSources)
		{
			if (source != null)
			{
				source.Stop();
				source.clip = null;
			}
		}
		audioSources.Clear();

		if (loadedSounds != null)
		{
			for (int i = 0; i < loadedSounds.Count; i++)
			{
				Resources.UnloadAsset(loadedSounds[i]);
			}
			loadedSounds = null;
		}
	}

	/// <summary>
	/// Clears anything left from an earlier instance, then loads the stored levels under the
	/// current _gameKey.
	/// </summary>
	void Awake()
    {
		ClearAudio();
		MasterVolume = PlayerPrefs.GetFloat(_gameKey + AUDIO_KEY + "_master", 1f);
        MusicVolume = PlayerPrefs.GetFloat(_gameKey + AUDIO_KEY + "_music", 1f);
        SoundEffectsVolume = PlayerPrefs.GetFloat(_gameKey + AUDIO_KEY + "_sfx", 1f);
        VoiceOverVolume = PlayerPrefs.GetFloat(_gameKey + AUDIO_KEY + "_vo", 1f);
	}

    /// <summary>
    /// Losing application focus pauses everything and coming back resumes it, through the same
    /// isPause flags as manual pausing.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
       if(pause)
            Pause();
        else
            Resume();
    }

    /// <summary>
    /// Pauses only sources of this type that are playing, marking them isPause so Resume(type)
    /// restarts exactly those; IsPaused is left unchanged.
    /// </summary>
    public static void Pause(SoundType soundType)
    {
        if (Instance.soundPools.Count > 0)
        {
            for (int i = 0; i < Instance.soundPools.Count; i++)
            {
                if (Instance.soundPools[i] == null || Instance.soundPools[i].audioSource == null || Instance.soundPools[i].audioSource.clip == null) continue;
                if (Instance.soundPools[i].audioSource.isPlaying && Instance.soundPools[i].soundType == soundType)
                {
                    Instance.soundPools[i].isPause = true;
                    Instance.soundPools[i].audioSource.Pause();
                }
            }
        }

        if (Instance.audioQueue.Count > 0)
        {
            for (int i = 0; i < Instance.audioQueue.Count; i++)
            {
                if (Instance.audioQueue[i] == null || Instance.audioQueue[i].audioSource == null || Instance.audioQueue[i].audioSource.clip == null) continue;
                if (Instance.audioQueue[i].audioSource.isPlaying && Instance.audioQueue[i].soundType == soundType)
                {
                    Instance.audioQueue[i].isPause = true;
                    Instance.audioQueue[i].audioSource.Pause();
                }
            }
        }
    }

    /// <summary>
    /// Entries with no source or clip are skipped; IsPaused also holds the queue watcher until the
    /// parameterless Resume runs.
    /// </summary>
    public static void Pause()
    {
        if (Instance.soundPools.Count > 0)
        {
            for (int i = 0; i < Instance.soundPools.Count; i++)
            {
                if (Instance.soundPools[i] == null || Instance.soundPools[i].audioSource == null || Instance.soundPools[i].audioSource.clip == null) continue;
                if (Instance.soundPools[i].audioSource.isPlaying)
                {
                    Instance.soundPools[i].isPause = true;
                    Instance.soundPools[i].audioSource.Pause();
                }
            }
        }

        if (Instance.audioQueue.Count > 0)
        {
            for (int i = 0; i < Instance.audioQueue.Count; i++)
            {
                if (Instance.audioQueue[i] == null || Instance.audioQueue[i].audioSource == null || Instance.audioQueue[i].audioSource.clip == null) continue;
                if (Instance.audioQueue[i].audioSource.isPlaying)
                {
                    Instance.audioQueue[i].isPause = true;
                    Instance.audioQueue[i].audioSource.Pause();
                }
            }
        }

        Instance.IsPaused = true;
    }

    /// <summary>
    /// Restarts only sources of this type marked by a Pause call, clearing their mark; IsPaused is
    /// not cleared.
    /// </summary>
    public static void Resume(SoundType soundType)
    {
        if (Instance.soundPools.Count > 0)
        {
            for (int i = 0; i < Instance.soundPools.Count; i++)
            {
                if (Instance.soundPools[i] == null || Instance.soundPools[i].audioSource == null || Instance.soundPools[i].audioSource.clip == null) continue;
                if (Instance.soundPools[i].isPause && Instance.soundPools[i].soundType == soundType)
                {
                    Instance.soundPools[i].isPause = false;
                    Instance.soundPools[i].audioSource.Play();
                }
            }
        }

        if (Instance.audioQueue.Count > 0)
        {
            for (int i = 0; i < Instance.audioQueue.Count; i++)
            {
                if (Instance.audioQueue[i] == null || Instance.audioQueue[i].audioSource == null || Instance.audioQueue[i].audioSource.clip == null) continue;
                if (Instance.audioQueue[i].isPause && Instance.audioQueue[i].soundType == soundType)
                {
                    Instance.audioQueue[i].isPause = false;
                    Instance.audioQueue[i].audioSource.Play();
                }
            }
        }
    }

    /// <summary>
    /// Restarts every marked source in both lists and clears IsPaused so the queue can advance.
    /// </summary>
    public static void Resume()
    {
        if (Instance.soundPools.Count > 0)
        {
            for (int i = 0; i < Instance.soundPools.Count; i++)
            {
                if (Instance.soundPools[i] == null || Instance.soundPools[i].audioSource == null || Instance.soundPools[i].audioSource.clip == null) continue;
                if (Instance.soundPools[i].isPause)
                {
                    Instance.soundPools[i].isPause = false;
                    Instance.soundPools[i].audioSource.Play();
                }
            }
        }

        if (Instance.audioQueue.Count > 0)
        {
            for (int i = 0; i < Instance.audioQueue.Count; i++)
            {
                if (Instance.audioQueue[i] == null || Instance.audioQueue[i].audioSource == null || Instance.audioQueue[i].audioSource.clip == null) continue;
                if (Instance.audioQueue[i].isPause)
                {
                    Instance.audioQueue[i].isPause = false;
                    Instance.audioQueue[i].audioSource.Play();
                }
            }
        }

        Instance.IsPaused = false;
    }

    /// <summary>
    /// Matches on clip name only, using the last path segment, e.g. "Audio/SFX/click" matches a
    /// clip named "click" in either list.
    /// </summary>
    public static bool IsPlaying(string filename, SoundType type)
	{
		string lastFileName = filename.Split('/').Last();
		if (Instance.soundPools.Count > 0)
		{
			for (int i = 0; i < Instance.soundPools.Count; i++)
			{
				if (Instance.soundPools[i] == null || Instance.soundPools[i].audioSource == null || Instance.soundPools[i].audioSource.clip == null) continue;
				if (Instance.soundPools[i].audioSource.clip.name == lastFileName && Instance.soundPools[i].audioSource.isPlaying && Instance.soundPools[i].soundType == type)
				{
                    return true;
				}
			}
		}

		if (Instance.audioQueue.Count > 0)
		{
			for (int i = 0; i < Instance.audioQueue.Count; i++)
			{
				if (Instance.audioQueue[i] == null || Instance.audioQueue[i].audioSource == null || Instance.audioQueue[i].audioSource.clip == null) continue;
				if (Instance.audioQueue[i].audioSource.clip.name == lastFileName && Instance.audioQueue[i].audioSource.isPlaying && Instance.audioQueue[i].soundType == type)
				{
					  return true;
				}
			}
		}

        return false;
    }

	/// <summary>
	/// True if any source of this type in either list is playing.
	/// </summary>
	public static bool IsPlaying(SoundType type)
	{
		if (Instance.soundPools.Count > 0)
		{
			for (int i = 0; i < Instance.soundPools.Count; i++)
			{
				if (Instance.soundPools[i] == null || Instance.soundPools[i].audioSource == null || Instance.soundPools[i].audioSource.clip == null) continue;
				if (Instance.soundPools[i].audioSource.isPlaying && Instance.soundPools[i].soundType == type)
				{
					return true;
				}
			}
		}

		if (Instance.audioQueue.Count > 0)
		{
			for (int i = 0; i < Instance.audioQueue.Count; i++)
			{
				if (Instance.audioQueue[i] == null || Instance.audioQueue[i].audioSource == null || Instance.audioQueue[i].audioSource.clip == null) continue;
				if (Instance.audioQueue[i].audioSource.isPlaying && Instance.audioQueue[i].soundType == type)
				{
					return true;
				}
			}
		}

        return false;
    }

	/// <summary>
	/// True if any tracked source in either list is playing, whatever its type.
	/// </summary>
	public static bool IsPlaying()
	{
		if (Instance.soundPools.Count > 0)
		{
			for (int i = 0; i < Instance.soundPools.Count; i++)
			{
				if (Instance.soundPools[i] == null || Instance.soundPools[i].audioSource == null || Instance.soundPools[i].audioSource.clip == null) continue;
				if (Instance.soundPools[i].audioSource.isPlaying)
				{
					return true;
				}
			}
		}

		if (Instance.audioQueue.Count > 0)
		{
			for (int i = 0; i < Instance.audioQueue.Count; i++)
			{
				if (Instance.audioQueue[i] == null || Instance.audioQueue[i].audioSource == null || Instance.audioQueue[i].audioSource.clip == null) continue;
				if (Instance.audioQueue[i].audioSource.isPlaying)
				{
					return true;
				}
			}
		}

        return false;
    }

	/// <summary>
	/// Callbacks are cleared before stopping so pending wait coroutines find nothing to invoke;
	/// clips stay assigned, so these sources are not free for AvailableSource until ClearAudio
	/// clears the clips.
	/// </summary>
	public static void StopAndClearSoundPools()
	{
		foreach (Sound sound in Instance.soundPools)
		{
			sound.onDonePlaying = null;
			if (sound.audioSource != null)
			{
				sound.audioSource.Stop();
			}
		}
		Instance.soundPools.Clear();
	}

	/// <summary>
	/// Stopped pool entries stay in soundPools; queued entries of the type are stopped and removed
	/// by StopAndClearQueueByType.
	/// </summary>
	public static void StopSoundOfType(SoundType type)
	{
		foreach (Sound sound in Instance.soundPools)
		{
			if (sound.soundType == type)
			{
				sound.onDonePlaying = null;
				if (sound.audioSource != null)
				{
					sound.audioSource.Stop();
				}
			}
		}
		StopAndClearQueueByType(type);
	}

	/// <summary>
	/// Stops matching pool sounds by clip name only, of any type; queued sounds and list membership
	/// are untouched.
	/// </summary>
	public static void StopSound(string filename)
	{
		string lastFileName = filename.Split('/').Last();
		foreach (Sound sound in Instance.soundPools)
		{
			if (sound.audioSource != null && sound.audioSource.clip != null && sound.audioSource.clip.name == lastFileName)
			{
				sound.onDonePlaying = null;
				sound.audioSource.Stop();
			}
		}
	}

	/// <summary>
	/// Stops all coroutines first so no callback, fade or queue advance runs after the lists are
	/// emptied, then frees every source by clearing its clip.
	/// </summary>
	public static void ClearAudio()
	{
		Instance.StopAllCoroutines();
		StopAndClearSoundPools();
		StopAndClearQueue();

		foreach (AudioSource source in Instance.audioSources)
		{
			if (source != null)
			{
				source.Stop();
				source.clip = null;
			}
		}
		Instance.audioSources.Clear();
	}

	/// <summary>
	/// E.g. master 0.8, music 0.5 and modifier 1 give 0.4; a type not listed leaves the volume as
	/// it was.
	/// </summary>
	private static void AdjustSoundVolume(SoundType soundType, AudioSource audioSource, float volumeModifier)
	{
		switch (soundType)
		{
			case SoundType.MUSIC:
				audioSource.volume = MasterVolume * MusicVolume * volumeModifier;
				break;

			case SoundType.SFX:
				audioSource.volume = MasterVolume * SoundEffectsVolume * volumeModifier;
				break;

			case SoundType.VO:
				audioSource.volume = MasterVolume * VoiceOverVolume * volumeModifier;
				break;
		}
	}

	/// <summary>
	/// Always takes a fresh source and never reuses a pool entry; after the clip length the Sound
	/// is removed from soundPools and its AudioSource component is destroyed. Returns the clip
	/// length, or -1 when audio is off or no clip is found.
	/// </summary>
	public static float PlayAndAddSound(string fileName, SoundType soundType, float volumeModifier = 1f, OnDonePlaying onDonePlaying = null, bool ignoreTimescaleForCallback = false, bool fadeIn = false, bool fadeOut = false, float fadeInTime = 2f, float fadeOutTime = 2f)
	{
		if (isAudioOFF) return -1f;

		AudioSource audioSource = GetAudioSourceByName(fileName);
		if (audioSource == null)
		{
			return -1f;
		}

		switch (soundType)
		{
			case SoundType.MUSIC:
				if (audioSource.isPlaying)
				{
					return audioSource.clip.length;
				}
				audioSource.Stop();
				audioSource.volume = MasterVolume * MusicVolume * volumeModifier;
				break;

			case SoundType.SFX:
				audioSource.volume = MasterVolume * SoundEffectsVolume * volumeModifier;
				break;

			case SoundType.VO:
				audioSource.volume = MasterVolume * VoiceOverVolume * volumeModifier;
				break;
		}

		Sound sound = new Sound(audioSource, soundType, volumeModifier, onDonePlaying);
		Instance.soundPools.Add(sound);
		// A destroyed AudioSource compares equal to null in Unity, so AvailableSource skips it.
		Instance.StartCoroutine(Instance.WaitForDonePlayingRemoveSound(sound, ignoreTimescaleForCallback));

		if (fadeIn)
		{
			// Starting the modifier at 0 before Play makes the fade begin from silence.
			sound.volumeModifier = 0f;
			sound.UpdateVolume();
			Instance.StartCoroutine(Instance.FadeInSound(sound, fadeInTime));
		}

		if (fadeOut)
		{
			// The fade-out starts clip length minus fadeOutTime after this call.
			Instance.StartCoroutine(Instance.FadeOutSound(sound, fadeOutTime));
		}

		if (audioSource != null && audioSource.clip != null)
		{
			audioSource.Play();
			return audioSource.clip.length;
		}

		return -1f;
	}

	/// <summary>
	/// Reuses the first pool entry with the same clip name and type, otherwise claims a new source.
	/// The search returns -1 as soon as it meets an entry with no source or clip, even if a match
	/// comes later.
	/// </summary>
	public static float Play(string fileName, SoundType soundType, float volumeModifier = 1f, OnDonePlaying onDonePlaying = null, bool ignoreTimescaleForCallback = false, bool fadeIn = false, bool fadeOut = false, float fadeInTime = 2f, float fadeOutTime = 2f, float pitch = 1)
	{
		if (isAudioOFF) return -1f;

		string[] splitFileName = fileName.Split('/');
		string lastFileName = splitFileName.Last();

		if (Instance.soundPools.Count > 0)
		{
			foreach (Sound s in Instance.soundPools)
			{
				if (s.audioSource == null || s.audioSource.clip == null)
				{
					return -1f;
				}

				if (s.audioSource.clip.name == lastFileName && s.soundType == soundType)
				{
					s.onDonePlaying = onDonePlaying;
					// Clears any loop set earlier by PlayLoop so the reused sound plays once.
					s.audioSource.loop = false;
					if (s.audioSource.isPlaying && soundType == SoundType.MUSIC)
					{
						// Music already playing is not restarted; only its callback is replaced
						// and a new wait started.
						Instance.StartCoroutine(Instance.WaitForDonePlaying(s, ignoreTimescaleForCallback));
						return s.audioSource.clip.length;
					}

					if (soundType == SoundType.MUSIC)
					{
						s.audioSource.Stop();
					}

					Instance.StartCoroutine(Instance.WaitForDonePlaying(s, ignoreTimescaleForCallback));
					// Sets the source volume from the given modifier; the Sound's stored
					// volumeModifier is not changed.
					AdjustSoundVolume(soundType, s.audioSource, volumeModifier);

					if (fadeIn)
					{
						s.volumeModifier = 0f;
						s.UpdateVolume();
						Instance.StartCoroutine(Instance.FadeInSound(s, fadeInTime));
					}

					if (fadeOut)
					{
						Instance.StartCoroutine(Instance.FadeOutSound(s, fadeOutTime));
					}

                    // Pitch stays on the AudioSource after this call; PlayLoop and PlayAndAddSound
                    // do not set it.
                    s.audioSource.pitch = pitch;
					s.audioSource.Play();
					return s.audioSource.clip.length;
				}
			}
		}

		AudioSource audioSource = GetAudioSourceByName(fileName);
		if (audioSource == null)
		{
			return -1f;
		}

		switch (soundType)
		{
			case SoundType.MUSIC:
				if (audioSource.isPlaying)
				{
					return audioSource.clip.length;
				}
				audioSource.Stop();
				audioSource.volume = MasterVolume * MusicVolume * volumeModifier;
				break;

			case SoundType.SFX:
				audioSource.volume = MasterVolume * SoundEffectsVolume * volumeModifier;
				break;

			case SoundType.VO:
				audioSource.volume = MasterVolume * VoiceOverVolume * volumeModifier;
				break;
		}

		Sound sound = new Sound(audioSource, soundType, volumeModifier, onDonePlaying);
		Instance.soundPools.Add(sound);
		// Uses the non-removing wait, so sounds started here stay in soundPools for later reuse.
		Instance.StartCoroutine(Instance.WaitForDonePlaying(Instance.soundPools.Last(), ignoreTimescaleForCallback));

		if (fadeIn)
		{
			sound.volumeModifier = 0f;
			sound.UpdateVolume();
			Instance.StartCoroutine(Instance.FadeInSound(sound, fadeInTime));
		}

		if (fadeOut)
		{
			Instance.StartCoroutine(Instance.FadeOutSound(sound, fadeOutTime));
		}

		if (audioSource != null && audioSource.clip != null)
		{
			audioSource.pitch = pitch;
			audioSource.Play();
			return audioSource.clip.length;
		}

		return -1;
	}

	/// <summary>
	/// Same reuse search as Play, but the source loops and no completion callback or wait coroutine
	/// is started.
	/// </summary>
	public static float PlayLoop(string fileName, SoundType soundType, float volumeModifier = 1f, bool fadeIn = false, float fadeInTime = 2f)
	{
		if (isAudioOFF) return -1f;

		string[] splitFileName = fileName.Split('/');
		string lastFileName = splitFileName.Last();

		if (Instance.soundPools.Count > 0)
		{
			foreach (Sound s in Instance.soundPools)
			{
				if (s.audioSource == null || s.audioSource.clip == null)
				{
					return -1f;
				}

				if (s.audioSource.clip.name == lastFileName && s.soundType == soundType)
				{
					// Music already playing just gets loop switched on and keeps its position.
					if (s.audioSource.isPlaying && soundType == SoundType.MUSIC)
					{
						s.audioSource.loop = true;
						return s.audioSource.clip.length;
					}
					s.audioSource.loop = true;
					if (soundType == SoundType.MUSIC)
					{
						s.audioSource.Stop();
					}

					AdjustSoundVolume(soundType, s.audioSource, volumeModifier);
					if (fadeIn)
					{
						s.volumeModifier = 0f;
						s.UpdateVolume();
						Instance.StartCoroutine(Instance.FadeInSound(s, fadeInTime));
					}

					s.audioSource.Play();
					return s.audioSource.clip.length;
				}
			}
		}

		AudioSource audioSource = GetAudioSourceByName(fileName);
		if (audioSource == null)
		{
			return -1f;
		}
		audioSource.loop = true;

		switch (soundType)
		{
			case SoundType.MUSIC:
				if (audioSource.isPlaying)
				{
					return audioSource.clip.length;
				}
				audioSource.Stop();
				audioSource.volume = MasterVolume * MusicVolume * volumeModifier;
				break;

			case SoundType.SFX:
				audioSource.volume = MasterVolume * SoundEffectsVolume * volumeModifier;
				break;

			case SoundType.VO:
				audioSource.volume = MasterVolume * VoiceOverVolume * volumeModifier;
				break;
		}

		Sound sound = new Sound(audioSource, soundType, volumeModifier, null);
		Instance.soundPools.Add(sound);

		if (fadeIn)
		{
			sound.volumeModifier = 0f;
			sound.UpdateVolume();
			Instance.StartCoroutine(Instance.FadeInSound(sound, fadeInTime));
		}

		if (audioSource != null && audioSource.clip != null)
		{
			audioSource.Play();
			return audioSource.clip.length;
		}

		return -1;
	}

	/// <summary>
	/// Waits one clip length from when the coroutine starts, not from actual playback, so pausing
	/// does not extend it; unscaled time when asked, scaled time otherwise.
	/// </summary>
	private IEnumerator WaitForDonePlaying(Sound sound, bool ignoreTimescaleForCallback)
	{
		if (ignoreTimescaleForCallback)
		{
			ignoreTimescaleForCallback = false;
			var start = Time.realtimeSinceStartup;
			while (Time.realtimeSinceStartup < start + sound.audioSource.clip.length)
			{
				yield return null;
			}
		}
		else
		{
			// Follows Time.timeScale, e.g. at 0.5 a 2 s clip waits 4 s of real time.
			yield return new WaitForSeconds(sound.audioSource.clip.length);
		}

		if (sound.onDonePlaying != null)
		{
			sound.onDonePlaying();
		}
	}

	/// <summary>
	/// Same wait as WaitForDonePlaying, then removes the AudioSource component and the pool entry
	/// before the callback runs.
	/// </summary>
	private IEnumerator WaitForDonePlayingRemoveSound(Sound sound, bool ignoreTimescaleForCallback)
	{
		if (ignoreTimescaleForCallback)
		{
			ignoreTimescaleForCallback = false;
			var start = Time.realtimeSinceStartup;
			while (Time.realtimeSinceStartup < start + sound.audioSource.clip.length)
			{
				yield return null;
			}
		}
		else
		{
			yield return new WaitForSeconds(sound.audioSource.clip.length);
		}

		Destroy(sound.audioSource);
		Instance.soundPools.Remove(sound);

		if (sound.onDonePlaying != null)
		{
			sound.onDonePlaying();
		}
	}

	/// <summary>
	/// Plays the head if it is idle and restarts the watcher by name, so only one
	/// WaitForFinishedPlaying runs at a time.
	/// </summary>
	public static void PlayQueuedSounds()
	{
		if (Instance.audioQueue.Count <= 0 || isAudioOFF) return;

		if (!Instance.audioQueue[0].audioSource.isPlaying)
		{
			Instance.audioQueue[0].audioSource.Play();
		}
		Instance.StopCoroutine("WaitForFinishedPlaying");
		Instance.StartCoroutine("WaitForFinishedPlaying");
	}

	/// <summary>
	/// Claims the source and clip at once, but nothing plays until PlayQueuedSounds reaches this
	/// entry.
	/// </summary>
	public static void Enqueue(string fileName, SoundType soundType, float volumeModifier = 1f, OnDonePlaying onDonePlaying = null)
	{
		AudioSource audioSource = GetAudioSourceByName(fileName);
		if (audioSource == null)
		{
			return;
		}

		Instance.audioQueue.Add(new Sound(audioSource, soundType, volumeModifier, onDonePlaying));
	}

	/// <summary>
	/// Adds a silent gap to the queue with volume modifier 0.
	/// </summary>
	public static void Enqueue(float duration, SoundType soundType, OnDonePlaying onDonePlaying = null)
	{
		AudioSource audioSource = AvailableSource();
		if (audioSource == null)
		{
			return;
		}

		// 44100 samples per second mono, so a duration of 1.5 gives 66150 samples, a 1.5 s clip.
		audioSource.clip = AudioClip.Create("<PAUSE>", (int)(44100 * duration), 1, 44100, true);
		Instance.audioQueue.Add(new Sound(audioSource, soundType, 0f, onDonePlaying));
	}

	/// <summary>
	/// Sums full clip lengths, including the head even when it is partly played.
	/// </summary>
	public static float QueueDuration()
	{
		float totalDuration = 0f;
		foreach (var sound in Instance.audioQueue)
		{
			totalDuration += sound.audioSource.clip.length;
		}
		return totalDuration;
	}

	/// <summary>
	/// Matching entries get their clip nulled, which both frees their sources and marks them for
	/// RemoveAll; if the head was playing, the queue is restarted from whatever head remains.
	/// </summary>
	public static void StopAndClearQueueByType(SoundType type)
	{
		Instance.StopCoroutine("WaitForFinishedPlaying");
		if (Instance.audioQueue.Count <= 0) return;

		bool wasPlaying = Instance.audioQueue[0].audioSource.isPlaying;
		foreach (var sound in Instance.audioQueue)
		{
			if (sound.soundType == type)
			{
				if (sound.audioSource.isPlaying)
				{
					sound.audioSource.Stop();
				}
				sound.audioSource.clip = null;
			}
		}
		// Also drops any other entry whose clip was already null.
		Instance.audioQueue.RemoveAll(item => item.audioSource.clip == null);
		if (wasPlaying) PlayQueuedSounds();
	}

	/// <summary>
	/// Only the head can be playing, so only it is stopped; clearing every clip frees the sources,
	/// and no callbacks run.
	/// </summary>
	public static void StopAndClearQueue()
	{
		Instance.StopCoroutine("WaitForFinishedPlaying");
		if (Instance.audioQueue.Count <= 0) return;

		Instance.audioQueue[0].audioSource.Stop();
		foreach (var sound in Instance.audioQueue)
		{
			sound.audioSource.clip = null;
		}
		Instance.audioQueue.Clear();
	}

	/// <summary>
	/// Waits while the head plays or is marked paused, or while IsPaused is set. Then it frees the
	/// head's source, runs its callback, removes it and starts the next.
	/// </summary>
	private IEnumerator WaitForFinishedPlaying()
	{
		while ((Instance.audioQueue.Count > 0 && (Instance.audioQueue[0].audioSource.isPlaying || Instance.audioQueue[0].isPause)) || IsPaused)
		{
			yield return null;
		}
		if (Instance.audioQueue.Count <= 0) yield break;

		Instance.audioQueue[0].audioSource.clip = null;
		if (Instance.audioQueue[0].onDonePlaying != null) Instance.audioQueue[0].onDonePlaying();

		// Checked again because the callback may have cleared the queue.
		if (Instance.audioQueue.Count > 0)
		{
			Instance.audioQueue.RemoveAt(0);
			PlayQueuedSounds();
		}
	}

    /// <summary>
    /// Raises the modifier by elapsed scaled time over time each frame, e.g. time 2 at 60 fps adds
    /// about 0.008 per frame, then pins it to 1; a time of 0 or less jumps straight to 1.
    /// </summary>
    IEnumerator FadeInSound(Sound sound, float time = 2f)
    {
		StopCoroutine("FadeInSound");
		StopCoroutine("FadeOutSound");

        float count = 0;
        if (time > 0f)
        {
            while (sound.volumeModifier < 1f)
            {
                count += Time.deltaTime;
                sound.volumeModifier = count / time;
                sound.UpdateVolume();
                yield return null;
            }
        }

        sound.volumeModifier = 1f;
        sound.UpdateVolume();
    }

	/// <summary>
	/// Waits clip length minus time in scaled seconds, e.g. 8 s for a 10 s clip and time 2, then
	/// ramps the modifier from 1 down to 0 and pins it there.
	/// </summary>
	IEnumerator FadeOutSound(Sound sound, float time = 2f)
	{
		StopCoroutine("FadeInSound");
		StopCoroutine("FadeOutSound");

		float waitTime = sound.audioSource.clip.length - time;
		yield return new WaitForSeconds(waitTime);
		float count = time;
		if (time > 0f)
		{
			while (sound.volumeModifier > 0f)
			{
				count -= Time.deltaTime;
				sound.volumeModifier = count / time;
				sound.UpdateVolume();
				yield return null;
			}
		}

		sound.volumeModifier = 0f;
		sound.UpdateVolume();
	}

	/// <summary>
	/// Returns the first live source with no clip, otherwise adds a new one; the caller must assign
	/// a clip to claim it, or the next call returns the same source.
	/// </summary>
	public static AudioSource AvailableSource()
	{
		foreach (AudioSource source in Instance.audioSources)
		{
			if (source != null && source.clip == null)
			{
				return source;
			}
		}

		AudioSource newSource = Instance.gameObject.AddComponent<AudioSource>();
		Instance.audioSources.Add(newSource);

		return newSource;
	}

	/// <summary>
	/// Tries the cache by last path segment, then Resources with each folder prefix on the full
	/// name, then the bare name, then the bundle. When nothing is found it returns null and the
	/// claimed source keeps a null clip, so it stays free.
	/// </summary>
	public static AudioSource GetAudioSourceByName(string filename)
	{
		AudioSource source = AvailableSource();
		string[] splitFileName = filename.Split('/');
		string lastFileName = splitFileName.Last();

		foreach (AudioClip clip in Instance.loadedSounds)
		{
			if (clip.name == lastFileName)
			{
				source.clip = clip;
				break;
			}
		}

		if (source.clip == null)
		{
			//Check background music
			string path = GetSoundPath(SoundType.MUSIC, filename);

			source.clip = Resources.Load(path,typeof(AudioClip)) as AudioClip;

			//Check sound effects
			if (source.clip == null)
			{
				path = GetSoundPath(SoundType.SFX, filename);
				source.clip = Resources.Load(path, typeof(AudioClip)) as AudioClip;
			}

			//Check sound vo
			if (source.clip == null)
			{
				path = GetSoundPath(SoundType.VO, filename);
				source.clip = Resources.Load(path, typeof(AudioClip)) as AudioClip;
			}

			//if path of clip
			if (source.clip == null)
			{
				path = filename;
				source.clip = Resources.Load(path, typeof(AudioClip)) as AudioClip;
			}

			if (source.clip == null)
			{
				if (Instance.bundle != null)
				{
					source.clip = Instance.bundle.LoadAsset(lastFileName, typeof(AudioClip)) as AudioClip;
					if (source.clip != null)
					{
						// Bundle clips are cached so later lookups hit loadedSounds first.
						Instance.loadedSounds.Add(source.clip);
					}
					else
					{
						Debug.Log("AudioManager::Sound Not Supported");
						return null;
					}
				}
				else
				{
					Debug.Log("AudioManager::SoundNotFoundWarning - " + filename);
					return null;
				}
			}
			else
			{
				// Clips found in Resources are cached; clips found in the cache skip this branch
				// and are not added twice.
				Instance.loadedSounds.Add(source.clip);
			}
		}

		return source;
	}

	/// <summary>
	/// Prefixes the name with the folder for the type; any other type gets the bare name.
	/// </summary>
	static string GetSoundPath(SoundType type, string filename)
	{
		string path = string.Empty;
		switch(type){
		case SoundType.MUSIC:
			path = Instance.musicFolder + filename;
			break;
		case SoundType.SFX:
			path = Instance.sfxFolder + filename;
			break;
		case SoundType.VO:
			path = Instance.voFolder + filename;
			break;
		default:
			path = filename;
			break;
		}
		return path;
	}
}
