// Stand-in for UnityEngine.Events (UnityEvent, UnityEvent<T0>): runtime listeners, called in the order added.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public class UnityEvent
	{
		private readonly List<UnityAction> _calls = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			_calls.Add(call);
		}

		// Removes the listener equal to this one (same method, same target).
		public void RemoveListener(UnityAction call)
		{
			// Drops only the first match if added twice; Unity drops every match.
			_calls.Remove(call);
		}

		public void RemoveAllListeners()
		{
			_calls.Clear();
		}

		public void Invoke()
		{
			// A listener may add or remove listeners; this call runs the ones present when it began.
			foreach (UnityAction call in _calls.ToArray())
				call();
		}
	}

	public abstract class UnityEvent<T0>
	{
		private readonly List<UnityAction<T0>> _calls = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call)
		{
			_calls.Add(call);
		}

		public void RemoveAllListeners()
		{
			_calls.Clear();
		}

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in _calls.ToArray())
				call(arg0);
		}
	}
}
