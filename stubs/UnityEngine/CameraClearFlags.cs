// Stands in for the Unity engine: CameraClearFlags, what a camera fills its background with.
namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2
	}
}
