// Stand-in for Unity's Instantiate: clones a GameObject tree with its components and their field values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Instantiate(Object original, Transform parent)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject;
			if (source == null && original is Component) source = ((Component)original).gameObject;
			// This stub throws here for any other Object, such as a ScriptableObject or a
			// material, which Unity's Instantiate clones.
			if (source == null) throw new ArgumentException("Instantiate clones GameObjects and components only: " + original.GetType().Name);

			// Built inactive so that no script wakes before every field is in place.
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneTree(source, null, map, pairs);
			root.name = source.name + "(Clone)";
			foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
			if (parent != null) root.transform.SetParent(parent, false);
			root.SetActiveSelf(source.activeSelf);
			Lifecycle.HierarchyActivityChanged(root, false);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject dst = new GameObject(src.name);
			if (parent == null) dst.SetActiveSelf(false);
			else
			{
				dst.SetActiveSelf(src.activeSelf);
				dst.transform.SetParent(parent, false);
			}
			dst.tag = src.tag;
			dst.layer = src.layer;
			map[src] = dst;
			foreach (Component c in src.components)
			{
				Component copy;
				if (c is Transform) copy = c is RectTransform ? dst.AddComponent(typeof(RectTransform)) : dst.transform;
				else
				{
					copy = (Component)Activator.CreateInstance(c.GetType(), true);
					copy.gameObject = dst;
					dst.components.Add(copy);
					if (copy is MonoBehaviour) EngineLoop.Register((MonoBehaviour)copy);
				}
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in src.transform.children)
				CloneTree(child.gameObject, dst.transform, map, pairs);
			return dst;
		}

		// Engine types copy all their fields; the app's scripts copy what Unity serializes (the rest keep their initializers).
		static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
		{
			Transform st = src as Transform;
			if (st != null)
			{
				Transform dt = (Transform)dst;
				dt.localPosition = st.localPosition;
				dt.localRotation = st.localRotation;
				dt.localScale = st.localScale;
				if (st is RectTransform) ((RectTransform)dt).sizeDelta = ((RectTransform)st).sizeDelta;
				return;
			}
			Behaviour sb = src as Behaviour;
			if (sb != null) ((Behaviour)dst).enabled = sb.enabled;
			foreach (FieldInfo f in SerializedFields.OwnFields(src.GetType()))
			{
				bool engine = f.DeclaringType.Assembly == SerializedFields.EngineAssembly;
				if (f.IsInitOnly && !engine) continue;
				if (!engine && !(SerializedFields.IsSerialized(f) && IsSerializable(f.FieldType))) continue;
				f.SetValue(dst, Copy(f.GetValue(src), map));
			}
		}

		static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			// This check also passes nested collections, so this stub copies a field such as
			// List<int[]> or int[][]; Unity does not serialize nested lists or arrays, so it does
			// not copy such a field.
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
			if (t.IsValueType && t.Assembly == SerializedFields.EngineAssembly) return true;
			// the app's own [Serializable] classes and structs (not .NET's: Dictionary, delegates, ...)
			return !t.IsAbstract && !t.IsInterface && t.IsDefined(typeof(SerializableAttribute), false)
				&& !(t.Namespace ?? "").StartsWith("System");
		}

		// References into the cloned tree go to the clones; arrays, lists and plain objects are copied.
		static object Copy(object value, Dictionary<object, object> map)
		{
			if (value == null) return null;
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || value is Type || t.IsValueType) return value;
			object mapped;
			if (map.TryGetValue(value, out mapped)) return mapped;
			if (value is Object) return value;
			Delegate d = value as Delegate;
			if (d != null) return CopyDelegate(d, map);
			Array array = value as Array;
			if (array != null)
			{
				Array a = Array.CreateInstance(t.GetElementType(), array.Length);
				map[value] = a;
				for (int i = 0; i < array.Length; i++) a.SetValue(Copy(array.GetValue(i), map), i);
				return a;
			}
			if (value is IList && t.IsGenericType)
			{
				IList list = (IList)Activator.CreateInstance(t);
				map[value] = list;
				foreach (object item in (IList)value) list.Add(Copy(item, map));
				return list;
			}
			if (value is IDictionary && t.IsGenericType)
			{
				IDictionary dict = (IDictionary)Activator.CreateInstance(t);
				map[value] = dict;
				foreach (DictionaryEntry e in (IDictionary)value) dict[Copy(e.Key, map)] = Copy(e.Value, map);
				return dict;
			}
			if (t.Assembly != SerializedFields.EngineAssembly && !t.IsDefined(typeof(SerializableAttribute), false)) return value;
			object copy = RuntimeHelpers.GetUninitializedObject(t);
			map[value] = copy;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (Type level = t; level != null && level != typeof(object); level = level.BaseType)
				foreach (FieldInfo f in level.GetFields(flags | BindingFlags.DeclaredOnly))
					f.SetValue(copy, Copy(f.GetValue(value), map));
			return copy;
		}

		// A handler bound to an object of the cloned tree is bound to its clone.
		static Delegate CopyDelegate(Delegate d, Dictionary<object, object> map)
		{
			Delegate result = null;
			foreach (Delegate single in d.GetInvocationList())
			{
				object target;
				Delegate one = single;
				if (single.Target != null && map.TryGetValue(single.Target, out target) && !single.Method.IsStatic)
					one = Delegate.CreateDelegate(d.GetType(), target, single.Method);
				result = Delegate.Combine(result, one);
			}
			return result;
		}
	}
}
