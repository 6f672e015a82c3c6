// Stands in for the Unity engine: AnimatorStateInfo, the state an Animator is in.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		public int nameHash { get; internal set; }

		// Nothing animates, so a state never advances and has no length.
		public float normalizedTime => 0f;
		public float length => 0f;

		public bool IsName(string name) => Animator.StringToHash(name) == nameHash;
	}
}
