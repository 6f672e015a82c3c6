// Stands in for the Unity engine: the messages (Awake, Update, OnTriggerEnter, SendMessage...) found by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo> s_Cache = new Dictionary<(Type, string), MethodInfo>();

		// The method of that name (public or not, taking at most one argument) on the script's class or its bases.
		internal static MethodInfo Find(Type type, string name)
		{
			if (s_Cache.TryGetValue((type, name), out MethodInfo found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) { found = m; break; }
			return s_Cache[(type, name)] = found;
		}

		// Calls the message; a thrown exception is logged, as Unity does. A returned IEnumerator runs as a coroutine.
		internal static object Call(MonoBehaviour b, string name, object arg = null)
		{
			MethodInfo m = Find(b.GetType(), name);
			if (m == null) return null;
			try
			{
				object r = m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
				if (r is IEnumerator e) b.StartCoroutine(e);
				return r;
			}
			catch (TargetInvocationException ex)
			{
				Debug.LogException(ex.InnerException);
			}
			catch (ArgumentException ex)
			{
				Debug.LogError(b.GetType().Name + "." + name + ": " + ex.Message);
			}
			return null;
		}

		// Calls the message on every script of the object, enabled or not.
		internal static void Send(GameObject go, string name, object arg, bool requireReceiver)
		{
			bool received = false;
			foreach (Component c in go.m_Components.ToArray())
				if (c is MonoBehaviour b && !b.m_Destroyed && Find(b.GetType(), name) != null)
				{
					received = true;
					Call(b, name, arg);
				}
			if (requireReceiver && !received) Debug.LogError("SendMessage " + name + " has no receiver!");
		}
	}
}
