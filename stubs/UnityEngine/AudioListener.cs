// Stands in for the Unity engine: AudioListener, the ears of the scene and the master volume.
namespace UnityEngine
{
	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}
}
