// Stands in for the Unity engine: Animator, the state-machine animator. It keeps its parameters and state; nothing moves.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		readonly Dictionary<int, float> parameters = new Dictionary<int, float>();
		int stateHash;

		// The same number for the same name for the whole run.
		public static int StringToHash(string name) => name.GetHashCode();

		public void SetFloat(int id, float value) => parameters[id] = value;
		public void SetBool(int id, bool value) => parameters[id] = value ? 1f : 0f;
		public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
		public void SetTrigger(int id) => parameters[id] = 1f;
		public void SetTrigger(string name) => SetTrigger(StringToHash(name));

		public void Play(string stateName) => stateHash = StringToHash(stateName);

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { nameHash = stateHash };
	}
}
