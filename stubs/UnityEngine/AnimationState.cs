// Stands in for the Unity engine: AnimationState, how one clip of an Animation plays.
namespace UnityEngine
{
	public class AnimationState
	{
		internal bool playing;

		public float speed { get; set; } = 1f;
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; }
	}
}
