// Stands in for the Unity engine: WaitForEndOfFrame, a coroutine pause until the end of the frame.
namespace UnityEngine
{
	public sealed class WaitForEndOfFrame
	{
	}
}
