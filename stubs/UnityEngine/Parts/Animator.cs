// Stand-in for UnityEngine.Animator/Animation: no clips exist, so a small fixed state machine stands for the project's controllers (see Animator).
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		readonly string _name;
		readonly float _normalizedTime;

		internal AnimatorStateInfo(string name, float normalizedTime)
		{
			_name = name;
			_normalizedTime = normalizedTime;
		}

		// clip plays done in this state (1 = played through once); keeps growing while the state lasts
		public float normalizedTime { get { return _normalizedTime; } }

		// "Closed" or "Base Layer.Closed"
		public bool IsName(string name)
		{
			return name == _name || name == "Base Layer." + _name;
		}
	}

	/// <summary>
	/// The state machine every animator runs (the project's controllers are not available; this is what its code waits for):
	/// - It starts in "Closed" (panels, strips and popups start hidden).
	/// - Bool "Open": true moves to "Open", and once that clip has played to "Stay"; false moves to "Closed".
	/// - A trigger moves to the state of the same name (it stays set while already in that state, as an unused Unity trigger does).
	/// - Play(name) enters that state at once. Without the "Open" bool, a played "Open" (a one-shot pop) and "Closing" end in "Closed".
	/// A move takes a 0.1 s transition (IsInTransition(0) true meanwhile); clips last 0.25 s. On reaching "Open"/"Stay" a CanvasGroup
	/// on the same GameObject gets alpha 1, on reaching "Closed" alpha 0, blended during the transition.
	/// Animators advance on EngineLoop.Update while active and enabled, by Time.deltaTime * speed.
	/// </summary>
	public class Animator : Behaviour
	{
		const float TransitionTime = 0.1f;
		const float ClipLength = 0.25f;
		const string DefaultState = "Closed";

		static readonly List<Animator> _all = new List<Animator>();
		static readonly Dictionary<int, string> _names = new Dictionary<int, string>();
		static readonly int OpenHash = StringToHash("Open");

		readonly Dictionary<int, bool> _bools = new Dictionary<int, bool>();
		readonly List<int> _triggers = new List<int>();
		string _state = DefaultState;
		float _stateTime;
		string _next;
		float _transitionLeft;
		float _alphaFrom;
		float _speed = 1f;

		public Animator()
		{
			_all.Add(this);
			EngineLoop.Update -= Advance;
			EngineLoop.Update += Advance;
		}

		public float speed { get { return _speed; } set { _speed = value; } }

		public static int StringToHash(string name)
		{
			// FNV-1a: stable across runs
			unchecked
			{
				int h = (int)2166136261;
				foreach (char c in name)
					h = (h ^ c) * 16777619;
				lock (_names)
					_names[h] = name;
				return h;
			}
		}

		public void SetBool(int id, bool value) { _bools[id] = value; }

		public bool GetBool(int id)
		{
			bool v;
			return _bools.TryGetValue(id, out v) && v;
		}

		public void SetTrigger(string name)
		{
			int id = StringToHash(name);
			if (!_triggers.Contains(id))
				_triggers.Add(id);
		}

		public void ResetTrigger(string name)
		{
			_triggers.Remove(StringToHash(name));
		}

		public void Play(string stateName)
		{
			_next = null;
			Enter(stateName);
		}

		public bool IsInTransition(int layerIndex) { return _next != null; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(_state, _stateTime / ClipLength); }

		static void Advance()
		{
			_all.RemoveAll(a => a == null);
			float dt = Time.deltaTime;
			foreach (Animator a in _all.ToArray())
				if (a != null && a.isActiveAndEnabled)
					a.Step(dt * a._speed);
		}

		void Step(float dt)
		{
			if (_next != null)
			{
				_transitionLeft -= dt;
				CanvasGroup group = GetComponent<CanvasGroup>();
				float target = TargetAlpha(_next);
				if (group != null && target >= 0f)
					group.alpha = Mathf.Lerp(_alphaFrom, target, 1f - _transitionLeft / TransitionTime);
				if (_transitionLeft <= 0f)
				{
					string to = _next;
					_next = null;
					Enter(to);
				}
				return;
			}

			_stateTime += dt;
			string move = NextState();
			if (move != null)
			{
				// as in Unity, a transition blends from the frame it starts
				StartTransition(move);
				Step(dt);
			}
		}

		string NextState()
		{
			foreach (int id in _triggers)
			{
				string name;
				if (_names.TryGetValue(id, out name) && name != _state)
				{
					_triggers.Remove(id);
					return name;
				}
			}

			bool open;
			bool hasOpen = _bools.TryGetValue(OpenHash, out open);
			if (hasOpen)
			{
				if (open && _state != "Open" && _state != "Stay")
					return "Open";
				if (!open && _state != "Closed")
					return "Closed";
			}

			if (_stateTime >= ClipLength)
			{
				if (_state == "Open")
					return hasOpen ? "Stay" : "Closed";
				if (_state == "Closing")
					return "Closed";
			}
			return null;
		}

		void StartTransition(string to)
		{
			_next = to;
			_transitionLeft = TransitionTime;
			CanvasGroup group = GetComponent<CanvasGroup>();
			_alphaFrom = group != null ? group.alpha : 1f;
		}

		void Enter(string state)
		{
			_state = state;
			_stateTime = 0f;
			float alpha = TargetAlpha(state);
			if (alpha >= 0f)
			{
				CanvasGroup group = GetComponent<CanvasGroup>();
				if (group != null)
					group.alpha = alpha;
			}
		}

		// -1: the state doesn't touch the CanvasGroup
		static float TargetAlpha(string state)
		{
			if (state == "Open" || state == "Stay")
				return 1f;
			if (state == "Closed")
				return 0f;
			return -1f;
		}
	}

	/// <summary>Legacy Animation: no clips exist; Play records which clip was asked for.</summary>
	public class Animation : Behaviour
	{
		string _clip;

		public bool Play(string animation)
		{
			_clip = animation;
			return true;
		}
	}
}
