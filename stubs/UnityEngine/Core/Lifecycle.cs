// Stand-in for Unity's object lifecycle (add, activate, enable, destroy and the messages they send): plain, deterministic.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Lifecycle
	{
		internal static Component AddComponent(GameObject go, Type type)
		{
			// On a destroyed object this stub quietly gives null, where Unity throws a
			// MissingReferenceException.
			if (go.destroyed) return null;
			if (type == typeof(Transform)) return go.transform;
			if (type == typeof(RectTransform)) return MakeRectTransform(go);
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type needed in req.Types)
					if (needed != null && !needed.IsAbstract && go.GetComponent(needed) == null)
						AddComponent(go, needed);

			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = go;
			go.components.Add(c);
			SerializedFields.Fill(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				EngineLoop.Register(mb);
				if (go.activeInHierarchy) Activate(mb);
			}
			return c;
		}

		// A GameObject carries either a Transform or a RectTransform: the plain one is swapped in place.
		static RectTransform MakeRectTransform(GameObject go)
		{
			Transform old = go.transform;
			RectTransform rt = old as RectTransform;
			if (rt != null) return rt;
			rt = new RectTransform();
			rt.gameObject = go;
			rt.localPosition = old.localPosition;
			rt.localRotation = old.localRotation;
			rt.localScale = old.localScale;
			rt.parentTransform = old.parentTransform;
			if (old.parentTransform != null)
				old.parentTransform.children[old.parentTransform.children.IndexOf(old)] = rt;
			rt.children = old.children;
			foreach (Transform child in rt.children) child.parentTransform = rt;
			old.children = new List<Transform>();
			old.parentTransform = null;
			old.destroyed = true;
			go.components[0] = rt;
			return rt;
		}

		// Awake once, then OnEnable (and Start next frame) if enabled; the object is active in the hierarchy.
		static void Activate(MonoBehaviour mb)
		{
			if (!mb.awoken)
			{
				mb.awoken = true;
				Messages.Send(mb, "Awake");
			}
			if (mb.enabled && !mb.enableSent && !mb.destroyed && mb.gameObject.activeInHierarchy)
				SendEnable(mb);
		}

		static void SendEnable(MonoBehaviour mb)
		{
			mb.enableSent = true;
			Messages.Send(mb, "OnEnable");
			if (!mb.started && !mb.startQueued)
			{
				mb.startQueued = true;
				EngineLoop.QueueStart(mb);
			}
		}

		static void SendDisable(MonoBehaviour mb)
		{
			mb.enableSent = false;
			Messages.Send(mb, "OnDisable");
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || mb.destroyed || !mb.awoken || !mb.gameObject.activeInHierarchy) return;
			if (mb.enabled && !mb.enableSent) SendEnable(mb);
			else if (!mb.enabled && mb.enableSent) SendDisable(mb);
		}

		// Called after SetActive/SetParent: sends Awake/OnEnable or OnDisable through the part of the tree that changed.
		internal static void HierarchyActivityChanged(GameObject root, bool wasActive)
		{
			bool now = root.activeInHierarchy;
			if (now == wasActive) return;
			List<GameObject> changed = new List<GameObject>();
			CollectChanged(root, changed);
			foreach (GameObject go in changed)
			{
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.destroyed) continue;
					if (now)
					{
						if (go.activeInHierarchy) Activate(mb);
					}
					else
					{
						Coroutines.StopAll(mb);
						if (mb.enableSent) SendDisable(mb);
					}
				}
			}
		}

		static void CollectChanged(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf) CollectChanged(child.gameObject, into);
		}

		internal static void Destroy(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				DestroyGameObject(go);
				return;
			}
			Component c = obj as Component;
			if (c == null)
			{
				obj.destroyed = true;
				return;
			}
			if (c is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead.");
				return;
			}
			DestroyComponent(c);
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				Coroutines.StopAll(mb);
				Coroutines.CancelAllInvokes(mb);
				if (mb.enableSent) SendDisable(mb);
				if (mb.awoken) Messages.Send(mb, "OnDestroy");
			}
			c.destroyed = true;
			c.gameObject.components.Remove(c);
		}

		static void DestroyGameObject(GameObject root)
		{
			List<GameObject> all = new List<GameObject>();
			CollectAll(root, all);
			foreach (GameObject go in all)
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.destroyed) continue;
					Coroutines.StopAll(mb);
					Coroutines.CancelAllInvokes(mb);
					if (mb.enableSent) SendDisable(mb);
				}
			foreach (GameObject go in all)
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.destroyed && mb.awoken) Messages.Send(mb, "OnDestroy");
				}
			Transform t = root.transform;
			if (t.parentTransform != null) t.parentTransform.children.Remove(t);
			t.parentTransform = null;
			foreach (GameObject go in all)
			{
				foreach (Component c in go.components) c.destroyed = true;
				go.destroyed = true;
				EngineLoop.Unregister(go);
			}
		}

		static void CollectAll(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach (Transform child in go.transform.children.ToArray())
				CollectAll(child.gameObject, into);
		}
	}
}
