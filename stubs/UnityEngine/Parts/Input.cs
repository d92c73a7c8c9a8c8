// Stand-in for UnityEngine.Input/Touch: no device here; the host injects a tap (SimulateTap) seen for exactly one frame.
namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0
	}

	public enum KeyCode
	{
		Space = 32
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static bool _tapping;
		static Vector2 _tapPosition;

		/// <summary>
		/// Host entry: a finger touches the screen at screenPos. For the next frame (until that frame's LateUpdate)
		/// GetMouseButtonDown(0) is true and touches holds one Touch in phase Began.
		/// </summary>
		public static void SimulateTap(Vector2 screenPos)
		{
			_tapping = true;
			_tapPosition = screenPos;
			EngineLoop.LateUpdate -= EndTap;
			EngineLoop.LateUpdate += EndTap;
		}

		static void EndTap()
		{
			_tapping = false;
			EngineLoop.LateUpdate -= EndTap;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && _tapping;
		}

		public static int touchCount
		{
			get { return _tapping ? 1 : 0; }
		}

		public static Touch[] touches
		{
			get
			{
				if (!_tapping)
					return new Touch[0];
				Touch t = new Touch();
				t.position = _tapPosition;
				t.phase = TouchPhase.Began;
				return new Touch[] { t };
			}
		}

		// There is no keyboard in the stand-in: the host injects taps only, so no key goes down.
		public static bool GetKeyDown(KeyCode key)
		{
			return false;
		}
	}
}
