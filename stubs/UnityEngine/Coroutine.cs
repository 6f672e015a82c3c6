// Stands in for the Unity engine: Coroutine, a started routine that the frame loop resumes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine
	{
		internal enum Wait { Frame, Seconds, Fixed, EndOfFrame, Routine, Operation }

		internal static readonly List<Coroutine> s_All = new List<Coroutine>();

		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Routine;
		internal readonly string m_Name;
		internal bool m_Done;
		readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		Wait m_Wait;
		int m_Frame;
		double m_Until;
		object m_Target;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_Owner = owner;
			m_Routine = routine;
			m_Name = NameOf(routine);
			m_Stack.Push(routine);
		}

		// The method name of a compiler-made iterator ("<Name>d__3"), for StopCoroutine(string).
		static string NameOf(IEnumerator routine)
		{
			string n = routine.GetType().Name;
			int end = n.IndexOf('>');
			return n.StartsWith("<") && end > 0 ? n.Substring(1, end - 1) : n;
		}

		// Runs the routine up to its next yield and records what it waits for.
		internal void Step()
		{
			while (!m_Done)
			{
				IEnumerator e = m_Stack.Peek();
				bool moved;
				try { moved = e.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); m_Done = true; return; }
				if (m_Done) return;
				if (!moved)
				{
					m_Stack.Pop();
					if (m_Stack.Count > 0) continue;
					m_Done = true;
					// Whoever waits for this one goes on at once.
					foreach (Coroutine c in s_All.ToArray())
						if (!c.m_Done && c.m_Wait == Wait.Routine && c.m_Target == this) c.Step();
					return;
				}
				object y = e.Current;
				if (y is IEnumerator nested) { m_Stack.Push(nested); continue; }
				m_Frame = Time.frameCount;
				m_Target = y;
				switch (y)
				{
					case WaitForSeconds w: m_Wait = Wait.Seconds; m_Until = Time.s_Time + w.m_Seconds; break;
					case WaitForFixedUpdate _: m_Wait = Wait.Fixed; break;
					case WaitForEndOfFrame _: m_Wait = Wait.EndOfFrame; break;
					case Coroutine _: m_Wait = Wait.Routine; break;
					case AsyncOperation _: m_Wait = Wait.Operation; break;
					default: m_Wait = Wait.Frame; break;
				}
				return;
			}
		}

		bool Ready(Wait phase)
		{
			if (phase != Wait.Frame) return m_Wait == phase;
			switch (m_Wait)
			{
				case Wait.Frame: return Time.frameCount > m_Frame;
				case Wait.Seconds: return Time.frameCount > m_Frame && Time.s_Time >= m_Until - 1e-6;
				case Wait.Routine: return ((Coroutine)m_Target).m_Done;
				case Wait.Operation: return ((AsyncOperation)m_Target).isDone;
				default: return false;
			}
		}

		// Resumes every coroutine waiting for this point of the frame (Frame = after Update).
		internal static void Resume(Wait phase)
		{
			foreach (Coroutine c in s_All.ToArray())
			{
				if (c.m_Done) continue;
				if (c.m_Owner.m_Destroyed || !c.m_Owner.gameObject.activeInHierarchy) { c.m_Done = true; continue; }
				if (c.Ready(phase)) c.Step();
			}
			s_All.RemoveAll(c => c.m_Done);
		}
	}
}
