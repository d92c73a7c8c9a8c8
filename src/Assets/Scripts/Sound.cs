/*
 * Pairs an AudioSource with its sound type and its own volume factor. UpdateVolume sets the
 * source's volume to AudioManager's master volume times the type's volume times the factor, for
 * example 0.8 × 0.5 × 1 = 0.4. It does nothing when the source is gone.
 */
using UnityEngine;

/// A sound played by AudioManager: its source, its type and its own volume factor.
public class Sound
{
	public AudioSource audioSource;
	public SoundType soundType;
	public bool isPause;
	public float volumeModifier;
	public OnDonePlaying onDonePlaying;

	public Sound(AudioSource audioSource, SoundType soundType, float volumeModifier, OnDonePlaying onDonePlaying)
	{
		this.audioSource = audioSource;
		this.soundType = soundType;
		this.volumeModifier = volumeModifier;
		this.onDonePlaying = onDonePlaying;
	}

	public void UpdateVolume()
	{
		if (audioSource == null)
		{
			return;
		}

		// A type outside the three cases keeps a factor of 1, so only the master volume and the
		// modifier apply.
		float typeVolume = 1f;
		switch (soundType)
		{
			case SoundType.MUSIC:
				typeVolume = AudioManager.MusicVolume;
				break;
			case SoundType.SFX:
				typeVolume = AudioManager.SoundEffectsVolume;
				break;
			case SoundType.VO:
				typeVolume = AudioManager.VoiceOverVolume;
				break;
		}

		audioSource.volume = AudioManager.MasterVolume * typeVolume * volumeModifier;
	}
}
