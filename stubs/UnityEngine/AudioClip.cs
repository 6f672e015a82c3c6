// Stands in for the Unity engine: AudioClip, a sound that holds no samples here (so its length is 0).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length => 0f;
	}
}
