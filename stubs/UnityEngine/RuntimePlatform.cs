// Stands in for the Unity engine: RuntimePlatform, the platform the player runs on.
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		WindowsPlayer = 2
	}
}
