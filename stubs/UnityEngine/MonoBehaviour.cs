// Stands in for the Unity engine: MonoBehaviour, a scripted component with coroutines.
using System;
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		// Lifecycle state kept by the engine.
		internal bool m_Awoken, m_Started, m_OnEnableCalled;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) return null;
			if (m_Destroyed || !gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + gameObject.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine);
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
	}
}
