// Stands in for the Unity engine: AnimatorStateInfo, the state an Animator is in.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		public int nameHash { get; internal set; }

		// The part of the state's clip played (1 a loop), and the clip's length in seconds.
		public float normalizedTime { get; internal set; }
		public float length { get; internal set; }

		public bool IsName(string name) => Animator.StringToHash(name) == nameHash;
	}
}
