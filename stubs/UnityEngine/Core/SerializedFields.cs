// Stand-in for a loaded scene's serialized references: fills a new component's serialized fields as the scene would hold them.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class SerializedFields
	{
		internal static readonly Assembly EngineAssembly = typeof(Object).Assembly;

		// The instance fields of a component's own classes (the engine's base classes hold no data to serialize).
		internal static IEnumerable<FieldInfo> OwnFields(Type type)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(flags))
					yield return f;
		}

		// Public or [SerializeField], not static, readonly, const or [NonSerialized].
		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		// Null serialized fields: GameObject / engine component -> a child named after the field carrying it;
		// string -> ""; array -> empty; List<T> -> empty. The app's own types stay null (the host sets them).
		internal static void Fill(Component c)
		{
			foreach (FieldInfo f in OwnFields(c.GetType()))
			{
				if (!IsSerialized(f) || f.GetValue(c) != null) continue;
				Type ft = f.FieldType;
				object value = null;
				if (ft == typeof(string)) value = "";
				else if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(ft);
				else if (ft == typeof(GameObject)) value = Child(c, f.Name);
				else if (IsEngineComponent(ft))
				{
					GameObject child = Child(c, f.Name);
					value = ft == typeof(Transform) ? child.transform : child.AddComponent(ft);
				}
				if (value != null) f.SetValue(c, value);
			}
		}

		static bool IsEngineComponent(Type t)
		{
			return typeof(Component).IsAssignableFrom(t) && t.Assembly == EngineAssembly && !t.IsAbstract
				&& t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour);
		}

		static GameObject Child(Component owner, string name)
		{
			GameObject child = new GameObject(name);
			child.transform.SetParent(owner.transform, false);
			return child;
		}
	}
}
