// Stand-in for UnityEngine audio (AudioClip, AudioSource, UnityEngine.Audio): nothing is heard; playback is timed on the simulated clock.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		int _samples;
		int _frequency = 44100;

		// seconds
		public float length { get { return _frequency > 0 ? (float)_samples / _frequency : 0f; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip._samples = lengthSamples;
			clip._frequency = frequency;
			return clip;
		}
	}

	public class AudioSource : Behaviour
	{
		AudioClip _clip;
		float _volume = 1f;
		float _pitch = 1f;
		bool _loop;
		bool _playing;
		float _startTime;
		float _oneShotEnd = -1f;

		public AudioClip clip { get { return _clip; } set { _clip = value; } }
		public float volume { get { return _volume; } set { _volume = Mathf.Clamp01(value); } }
		public float pitch { get { return _pitch; } set { _pitch = value; } }
		public bool loop { get { return _loop; } set { _loop = value; } }

		static float Now { get { return Time.realtimeSinceStartup; } }

		// True after Play until Stop/Pause, or until the clip's length has elapsed (never, while looping).
		public bool isPlaying
		{
			get
			{
				if (_oneShotEnd >= 0f && Now < _oneShotEnd)
					return true;
				if (!_playing || _clip == null)
					return false;
				if (_loop)
					return true;
				float p = Mathf.Abs(_pitch);
				if (p <= 0f)
					return true;
				return Now - _startTime < _clip.length / p;
			}
		}

		public void Play()
		{
			_playing = _clip != null;
			_startTime = Now;
		}

		public void PlayOneShot(AudioClip clip)
		{
			if (clip == null)
				return;
			float p = Mathf.Abs(_pitch) > 0f ? Mathf.Abs(_pitch) : 1f;
			_oneShotEnd = Mathf.Max(_oneShotEnd, Now + clip.length / p);
		}

		public void Pause()
		{
			_playing = false;
		}

		public void Stop()
		{
			_playing = false;
			_oneShotEnd = -1f;
		}
	}
}

namespace UnityEngine.Audio
{
	// The project only imports this namespace (BackgroundMusic.cs); the mixer asset type is what it holds.
	public class AudioMixer : Object
	{
	}
}
