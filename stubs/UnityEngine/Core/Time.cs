// Stand-in for UnityEngine.Time: a simulated clock that advances 1/30 s per frame, so runs don't depend on the machine's speed.
using System;

namespace UnityEngine
{
	public static class Time
	{
		internal static double now;          // scaled game time
		internal static double unscaledNow;  // unscaled game time
		internal static double fixedNow;     // time of the last fixed step
		internal static float delta;
		internal static bool inFixedStep;
		static float _timeScale = 1f;

		// Inside FixedUpdate Unity reports the fixed step's time and length.
		public static float time
		{
			get { return (float)(inFixedStep ? fixedNow : now); }
		}

		public static float deltaTime
		{
			get { return inFixedStep ? fixedDeltaTime : delta; }
		}

		public static float fixedDeltaTime
		{
			get { return EngineLoop.FrameTime; }
		}

		public static float realtimeSinceStartup
		{
			get { return (float)unscaledNow; }
		}

		public static float timeScale
		{
			get { return _timeScale; }
			set { _timeScale = Math.Max(0f, value); }
		}

		internal static void Advance()
		{
			unscaledNow += EngineLoop.FrameTime;
			delta = EngineLoop.FrameTime * _timeScale;
			now += delta;
		}

		// One fixed step is due for every fixedDeltaTime of scaled time (one per frame at timeScale 1, none when paused).
		internal static bool NextFixedStep()
		{
			if (fixedNow + fixedDeltaTime > now + 1e-6) return false;
			fixedNow += fixedDeltaTime;
			return true;
		}

		internal static void Reset()
		{
			now = unscaledNow = fixedNow = 0;
			delta = 0f;
			inFixedStep = false;
			_timeScale = 1f;
		}
	}
}
