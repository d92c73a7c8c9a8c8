// Stand-in for Unity's player loop: runs one frame at a time on the simulated clock (the host and the tests drive it).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class EngineLoop
	{
		public const float FrameTime = 1f / 30f;

		static readonly List<GameObject> gameObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
		static readonly List<Object> pendingDestroys = new List<Object>();
		internal static readonly List<WWW> requests = new List<WWW>();

		public static event Action FixedStep;
		public static event Action Update;
		public static event Action LateUpdate;

		// Web requests in flight: a finished one counts until the next frame collects it and resumes its waiter.
		public static int PendingRequests
		{
			get { return requests.Count; }
		}

		// Scene objects, in creation order (registered prefabs are not in the scene).
		public static IEnumerable<GameObject> AllGameObjects
		{
			get { return gameObjects.Where(go => !go.destroyed && !IsInAsset(go)).ToList(); }
		}

		// Unity's order: Start comes before a script's first FixedUpdate/Update, and a fixed step runs the scripts'
		// FixedUpdate before the physics (FixedStep) that sends the collision messages.
		public static void Frame()
		{
			Time.Advance();
			CollectFinishedRequests();
			RunStarts();
			while (Time.NextFixedStep())
			{
				Time.inFixedStep = true;
				SendToRunning("FixedUpdate");
				Raise(FixedStep);
				Time.inFixedStep = false;
			}
			SendToRunning("Update");
			Coroutines.RunInvokes();
			Coroutines.ResumeAfterUpdate();
			Raise(Update);
			SendToRunning("LateUpdate");
			Raise(LateUpdate);
			DestroyPending();
			Coroutines.ResumeAtEndOfFrame();
			DestroyPending();
		}

		public static void RunFor(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
			for (int i = 0; i < frames; i++) Frame();
		}

		// Sends OnApplicationPause(paused) to every script of an active object (the host calls it).
		public static void SendApplicationPause(bool paused)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.destroyed && mb.awoken && mb.gameObject.activeInHierarchy)
					Messages.SendWithArgument(mb, "OnApplicationPause", paused);
		}

		// Destroys every object (scene and registered prefabs), drops scheduled work and sets the clock back to 0.
		public static void Reset()
		{
			foreach (GameObject go in gameObjects.ToArray())
				if (!go.destroyed && go.transform.parent == null) Lifecycle.Destroy(go);
			gameObjects.Clear();
			behaviours.Clear();
			pendingStarts.Clear();
			pendingDestroys.Clear();
			requests.Clear();
			Coroutines.Clear();
			DG.Tweening.TweenManager.Clear();
			FixedStep = null;   // the stand-ins hooked here subscribe again when they next have work
			Update = null;
			LateUpdate = null;
			Resources.Clear();
			Time.Reset();
		}

		internal static void Register(GameObject go)
		{
			gameObjects.Add(go);
		}

		internal static void Unregister(GameObject go)
		{
			gameObjects.Remove(go);
			foreach (Component c in go.components)
				if (c is MonoBehaviour) behaviours.Remove((MonoBehaviour)c);
		}

		internal static void Register(MonoBehaviour mb)
		{
			behaviours.Add(mb);
		}

		internal static void QueueStart(MonoBehaviour mb)
		{
			pendingStarts.Add(mb);
		}

		internal static void ScheduleDestroy(Object obj)
		{
			if (!pendingDestroys.Contains(obj)) pendingDestroys.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			pendingDestroys.Remove(obj);
			Lifecycle.Destroy(obj);
			MonoBehaviour mb = obj as MonoBehaviour;
			if (mb != null) behaviours.Remove(mb);
		}

		static bool IsInAsset(GameObject go)
		{
			Transform t = go.transform;
			while (t.parent != null) t = t.parent;
			return t.gameObject.isAsset;
		}

		// Start runs once, before the script's first Update; an IEnumerator Start runs as a coroutine.
		static void RunStarts()
		{
			while (pendingStarts.Count > 0)
			{
				MonoBehaviour[] batch = pendingStarts.ToArray();
				pendingStarts.Clear();
				foreach (MonoBehaviour mb in batch)
				{
					mb.startQueued = false;
					if (mb.destroyed || mb.started) continue;
					if (!mb.isActiveAndEnabled) continue; // queued again when it is next enabled
					mb.started = true;
					System.Collections.IEnumerator routine = Messages.Send(mb, "Start") as System.Collections.IEnumerator;
					if (routine != null) mb.StartCoroutine(routine);
				}
			}
		}

		static void SendToRunning(string message)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.started && mb.isActiveAndEnabled) Messages.Send(mb, message);
		}

		static void DestroyPending()
		{
			while (pendingDestroys.Count > 0)
			{
				Object[] batch = pendingDestroys.ToArray();
				pendingDestroys.Clear();
				foreach (Object obj in batch) DestroyNow(obj);
			}
		}

		static void CollectFinishedRequests()
		{
			foreach (WWW www in requests.ToArray())
				www.WaitForReply(TimeSpan.FromSeconds(30));
			foreach (WWW www in requests.ToArray())
				if (www.Collect()) requests.Remove(www);
		}

		// A failing handler is logged and the frame goes on.
		static void Raise(Action handlers)
		{
			if (handlers == null) return;
			foreach (Action a in handlers.GetInvocationList())
			{
				try
				{
					a();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}
}
