// Stands in for the Unity engine: MonoBehaviour, a scripted component with coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Hosting;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		// Lifecycle state kept by the engine.
		internal bool m_Awoken, m_Started, m_OnEnableCalled;

		sealed class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public double time;
			public float repeat;
		}
		static readonly List<Invocation> s_Invokes = new List<Invocation>();

		public Coroutine StartCoroutine(IEnumerator routine) => Start(routine, Coroutine.NameOf(routine));

		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			object r = Messages.Call(this, methodName, value, false);
			return r is IEnumerator e ? Start(e, methodName) : null;
		}

		Coroutine Start(IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (m_Destroyed || !gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + gameObject.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine, name);
			Coroutine.s_All.Add(c);
			c.Step();
			return c;
		}

		public void StopCoroutine(string methodName) => StopWhere(c => c.m_Name == methodName);
		public void StopCoroutine(IEnumerator routine) => StopWhere(c => c.m_Routine == routine);
		public void StopCoroutine(Coroutine routine) => StopWhere(c => c == routine);
		public void StopAllCoroutines() => StopWhere(c => true);

		void StopWhere(Predicate<Coroutine> match)
		{
			foreach (Coroutine c in Coroutine.s_All)
				if (c.m_Owner == this && match(c)) c.m_Done = true;
		}

		public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, -1f);

		public void InvokeRepeating(string methodName, float time, float repeatRate) =>
			s_Invokes.Add(new Invocation { owner = this, method = methodName, time = Time.s_Time + time, repeat = repeatRate });

		public void CancelInvoke() => s_Invokes.RemoveAll(i => i.owner == this);
		public void CancelInvoke(string methodName) => s_Invokes.RemoveAll(i => i.owner == this && i.method == methodName);
		public bool IsInvoking() => s_Invokes.Exists(i => i.owner == this);
		public bool IsInvoking(string methodName) => s_Invokes.Exists(i => i.owner == this && i.method == methodName);

		// Runs the invocations that are due, in the order of their times.
		internal static void RunInvokes()
		{
			s_Invokes.RemoveAll(i => i.owner.m_Destroyed);
			while (true)
			{
				Invocation next = null;
				foreach (Invocation i in s_Invokes)
					if (i.time <= Time.s_Time + 1e-6 && (next == null || i.time < next.time)) next = i;
				if (next == null) return;
				if (next.repeat > 0f) next.time += next.repeat;
				else s_Invokes.Remove(next);
				if (next.owner.m_Destroyed) continue;
				if (Messages.Find(next.owner.GetType(), next.method) == null)
					Debug.LogError("Trying to Invoke method: " + next.owner.GetType().Name + "." + next.method + " couldn't be called.");
				else Messages.Call(next.owner, next.method, null, true);
			}
		}

		internal static void ClearInvokes() => s_Invokes.Clear();
	}
}
