// Stand-in for UnityEngine.ParticleSystem: no particles are drawn; a play is a 1 s emission whose particles live 1 s, timed on the simulated clock.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		/// <summary>
		/// Fixed here and never looping, unlike Unity, where the emission length, looping and
		/// particle lifetime come from the main module's settings.
		/// </summary>
		const float Duration = 1f;
		const float Lifetime = 1f;

		Color _startColor = Color.white;
		float _simulationSpeed = 1f;
		bool _emitting;
		float _emitStart;
		float _emitEnd;
		float _aliveEnd = -1f;

		public struct MainModule
		{
			readonly ParticleSystem _system;
			internal MainModule(ParticleSystem system) { _system = system; }

			public Color startColor { get { return _system._startColor; } set { _system._startColor = value; } }
			public float simulationSpeed
			{
				get { return _system._simulationSpeed; }
				set { _system._simulationSpeed = value > 0f ? value : 0f; }
			}
		}

		public MainModule main { get { return new MainModule(this); } }

		static float Now { get { return Time.time; } }

		float Scaled(float seconds) { return _simulationSpeed > 0f ? seconds / _simulationSpeed : float.MaxValue; }

		// emitting
		public bool isPlaying { get { return _emitting && Now < _emitEnd; } }

		public void Play() { Play(true); }

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps._emitting = true;
				ps._emitStart = Now;
				ps._emitEnd = Now + ps.Scaled(Duration);
				ps._aliveEnd = ps._emitEnd + ps.Scaled(Lifetime);
			}
		}

		public void Stop() { Stop(true); }

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				if (ps._emitting && Now < ps._emitEnd)
				{
					ps._emitEnd = Now;
					ps._aliveEnd = Now + ps.Scaled(Lifetime);
				}
				ps._emitting = false;
			}
		}

		// removes the live particles; an emitting system keeps emitting
		public void Clear() { Clear(true); }

		public void Clear(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
				ps._aliveEnd = ps.isPlaying ? ps._emitEnd + ps.Scaled(Lifetime) : Now;
		}

		// emitting, or particles still alive
		public bool IsAlive() { return IsAlive(true); }

		public bool IsAlive(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
				if (ps.isPlaying || Now < ps._aliveEnd)
					return true;
			return false;
		}

		ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new ParticleSystem[] { this };
		}
	}
}
