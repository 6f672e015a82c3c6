// Stands in for the Unity engine: Animator, the state-machine animator. It keeps its parameters and plays what the
// object's prefab declares of its controller and clips, in place of the clips themselves:
//   SpeedParameter, MetresPerSecond, TurnParameter, DegreesPerSecond - the root motion of the locomotion: each unit of
//     the float parameter SpeedParameter walks the object MetresPerSecond forward, each unit of TurnParameter turns it
//     DegreesPerSecond to the right, as the locomotion's clips would;
//   States - the other states, one an element: "<name> <length> [loop until <trigger>] [<function> <float> at <time>]":
//     the trigger of its name (or Play) starts it; its event calls the function with the float on the object's
//     scripts at that time into the clip, each time the clip plays; a looping state plays again until the trigger
//     ends it, the others go back to the locomotion at their end.
// Nothing is drawn, and a trigger or state that the prefab does not declare starts nothing.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.Hosting;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		public string SpeedParameter = "", TurnParameter = "";
		public float MetresPerSecond, DegreesPerSecond;
		public string[] States = new string[0];

		static readonly int Locomotion = StringToHash("Locomotion");
		readonly Dictionary<int, float> parameters = new Dictionary<int, float>();
		int stateHash = Locomotion;
		State state;
		float stateTime;

		class State
		{
			public int Hash, EndTrigger;
			public float Length, EventTime;
			public bool Loops;
			public string Function;
			public float EventFloat;
		}

		// The same number for the same name for the whole run.
		public static int StringToHash(string name) => name.GetHashCode();

		public void SetFloat(int id, float value) => parameters[id] = value;
		public void SetBool(int id, bool value) => parameters[id] = value ? 1f : 0f;
		public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
		// A trigger stays set until a transition takes it.
		public void SetTrigger(int id)
		{
			parameters[id] = 1f;
			State started = Declared(id);
			if (started != null) Enter(started, id);
			else if (state != null && state.EndTrigger == id) Enter(null, id);
		}
		public void SetTrigger(string name) => SetTrigger(StringToHash(name));

		public void Play(string stateName)
		{
			int hash = StringToHash(stateName);
			if (Declared(hash) != null) Enter(Declared(hash), 0);
			else stateHash = hash;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo
		{
			nameHash = stateHash,
			length = state?.Length ?? 0f,
			normalizedTime = state != null && state.Length > 0f ? stateTime / state.Length : 0f
		};

		void Enter(State next, int trigger)
		{
			parameters.Remove(trigger);
			state = next;
			stateHash = next?.Hash ?? Locomotion;
			stateTime = 0f;
		}

		State Declared(int hash)
		{
			foreach (string line in States)
			{
				string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				if (StringToHash(w[0]) != hash) continue;
				State s = new State { Hash = hash, Length = Number(w[1]) };
				int i = 2;
				if (w.Length > i + 2 && w[i] == "loop" && w[i + 1] == "until")
				{
					s.Loops = true;
					s.EndTrigger = StringToHash(w[i + 2]);
					i += 3;
				}
				if (w.Length > i + 3 && w[i + 2] == "at")
				{
					s.Function = w[i];
					s.EventFloat = Number(w[i + 1]);
					s.EventTime = Number(w[i + 3]);
				}
				return s;
			}
			return null;
		}

		static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

		float Parameter(string name) => name.Length > 0 && parameters.TryGetValue(StringToHash(name), out float v) ? v : 0f;

		// After the scripts' Update: the state's clip moves on (its event, its end), the locomotion moves the object.
		internal void Animate(float deltaTime)
		{
			if (deltaTime <= 0f) return;
			if (state != null)
			{
				State playing = state;
				float before = stateTime;
				stateTime += deltaTime;
				if (playing.Function != null && before < playing.EventTime && stateTime >= playing.EventTime)
					Messages.Send(gameObject, playing.Function, playing.EventFloat, true);
				if (state == playing && stateTime >= playing.Length)
				{
					if (playing.Loops) stateTime -= playing.Length;
					else Enter(null, 0);
				}
				return;
			}
			Transform t = transform;
			t.rotation = Quaternion.Euler(0f, Parameter(TurnParameter) * DegreesPerSecond * deltaTime, 0f) * t.rotation;
			t.position += t.forward * (Parameter(SpeedParameter) * MetresPerSecond * deltaTime);
		}

		internal static void AnimateAll(float deltaTime)
		{
			foreach (Animator a in Engine.s_Animators.ToArray())
				if (!a.m_Destroyed && a.enabled && a.gameObject.activeInHierarchy) a.Animate(deltaTime);
		}
	}
}
