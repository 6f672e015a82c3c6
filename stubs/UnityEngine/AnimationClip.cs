// Stands in for the Unity engine: AnimationClip, an animation that holds no curves here (so its length is 0).
namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length => 0f;
		public WrapMode wrapMode { get; set; }
	}
}
