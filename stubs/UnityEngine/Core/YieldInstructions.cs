// Stand-in for UnityEngine's coroutine types (Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame, CustomYieldInstruction, AsyncOperation).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator root;
		internal readonly string methodName;
		internal bool done;
		internal bool waitsForEndOfFrame;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitingOn;       // what the routine yielded last
		double resumeAt;        // for WaitForSeconds
		double yieldedAt;       // for a CustomYieldInstruction: the frame it was yielded on

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			root = routine;
			this.methodName = methodName;
			stack.Push(routine);
		}

		internal bool ReadyAfterUpdate()
		{
			if (waitsForEndOfFrame) return false;
			if (waitingOn is WaitForSeconds) return Time.now + 1e-6 >= resumeAt;
			if (waitingOn is CustomYieldInstruction) return Time.unscaledNow > yieldedAt + 1e-6;
			Coroutine other = waitingOn as Coroutine;
			if (other != null) return other.done;
			AsyncOperation op = waitingOn as AsyncOperation;
			if (op != null) return op.isDone;
			return true;
		}

		// Runs until the next yield; a yielded IEnumerator (CustomYieldInstruction, WWW too) runs nested, its
		// caller going on as soon as it ends; a CustomYieldInstruction is first checked on a later frame.
		internal void Step()
		{
			waitingOn = null;
			waitsForEndOfFrame = false;
			while (!done)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (System.Exception e)
				{
					Debug.LogException(e);
					done = true;
					return;
				}
				if (done) return; // stopped from inside
				if (!more)
				{
					stack.Pop();
					if (stack.Count == 0) done = true;
					continue;
				}
				object y = top.Current;
				IEnumerator nested = y as IEnumerator;
				if (nested != null)
				{
					stack.Push(nested);
					if (nested is CustomYieldInstruction)
					{
						waitingOn = nested;
						yieldedAt = Time.unscaledNow;
						return;
					}
					continue;
				}
				waitingOn = y;
				WaitForSeconds wait = y as WaitForSeconds;
				if (wait != null) resumeAt = Time.now + wait.seconds;
				waitsForEndOfFrame = y is WaitForEndOfFrame;
				return;
			}
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	// Waits while keepWaiting is true (checked once a frame, after Update).
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public void Reset()
		{
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool done;

		public bool isDone
		{
			get { return done; }
		}
	}
}
