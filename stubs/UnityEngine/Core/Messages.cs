// Stand-in for Unity's script messages (Awake, Start, Update, ... found by name, as Unity does): plain, deterministic.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

		// The most-derived declaration of an instance method with that name and parameter count,
		// private ones of base classes included (Unity calls them too).
		internal static MethodInfo Find(Type type, string name, int parameterCount)
		{
			var key = (type, name, parameterCount);
			MethodInfo found;
			if (cache.TryGetValue(key, out found)) return found;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(flags))
				{
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == parameterCount)
					{
						found = m;
						break;
					}
				}
				if (found != null) break;
			}
			cache[key] = found;
			return found;
		}

		// Calls a parameterless message if the script has it; returns what it returned.
		internal static object Send(MonoBehaviour target, string name)
		{
			MethodInfo m = Find(target.GetType(), name, 0);
			return m == null ? null : Call(target, m, null);
		}

		// Calls a message taking one argument (or none, as Unity allows); false if the script has neither.
		internal static bool SendWithArgument(MonoBehaviour target, string name, object value)
		{
			MethodInfo one = Find(target.GetType(), name, 1);
			if (one != null && (value == null ? !one.GetParameters()[0].ParameterType.IsValueType : one.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
			{
				Call(target, one, new object[] { value });
				return true;
			}
			MethodInfo none = Find(target.GetType(), name, 0);
			if (none == null) return false;
			Call(target, none, null);
			return true;
		}

		// An exception in a script is logged and the frame goes on, as in Unity.
		static object Call(MonoBehaviour target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}
	}
}
