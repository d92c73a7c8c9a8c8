// Stand-in for Unity's coroutine scheduler and InvokeRepeating: runs on the simulated clock, inside EngineLoop.Frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Coroutines
	{
		static readonly List<Coroutine> running = new List<Coroutine>();
		static readonly List<Repeat> repeats = new List<Repeat>();

		class Repeat
		{
			internal MonoBehaviour owner;
			internal string method;
			internal double next;
			internal float rate;
		}

		// Runs the routine at once up to its first yield, as Unity does.
		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(owner, routine, methodName);
			running.Add(c);
			c.Step();
			if (c.done) running.Remove(c);
			return c;
		}

		internal static void Stop(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			foreach (Coroutine c in running.ToArray())
				if (c.owner == (object)owner && (routine != null ? c.root == routine : c.methodName == methodName))
					Finish(c);
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine c in running.ToArray())
				if (c.owner == (object)owner) Finish(c);
		}

		static void Finish(Coroutine c)
		{
			c.done = true;
			running.Remove(c);
		}

		// yield null, WaitForSeconds, a started Coroutine and AsyncOperation resume after Update.
		internal static void ResumeAfterUpdate()
		{
			foreach (Coroutine c in running.ToArray())
				if (!c.done && c.ReadyAfterUpdate()) Resume(c);
		}

		internal static void ResumeAtEndOfFrame()
		{
			foreach (Coroutine c in running.ToArray())
				if (!c.done && c.waitsForEndOfFrame) Resume(c);
		}

		static void Resume(Coroutine c)
		{
			c.Step();
			if (c.done) running.Remove(c);
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeatRate)
		{
			repeats.Add(new Repeat { owner = owner, method = method, next = Time.now + time, rate = repeatRate });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			repeats.RemoveAll(r => r.owner == (object)owner && r.method == method);
		}

		internal static void CancelAllInvokes(MonoBehaviour owner)
		{
			repeats.RemoveAll(r => r.owner == (object)owner);
		}

		// Each due invoke runs once per frame; a repeat rate of 0 or less means once only.
		internal static void RunInvokes()
		{
			foreach (Repeat r in repeats.ToArray())
			{
				if (!repeats.Contains(r) || r.next > Time.now + 1e-6) continue;
				if (r.rate > 0f)
				{
					while (r.next <= Time.now + 1e-6) r.next += r.rate;
				}
				else repeats.Remove(r);
				if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy) continue;
				MethodInfo m = Messages.Find(r.owner.GetType(), r.method, 0);
				if (m == null) Debug.LogError("Trying to Invoke method: " + r.owner.GetType().Name + "." + r.method + " couldn't be called.");
				else Messages.Send(r.owner, r.method);
			}
		}

		internal static void Clear()
		{
			foreach (Coroutine c in running) c.done = true;
			running.Clear();
			repeats.Clear();
		}
	}
}
