// Stands in for the Unity engine: WaitForFixedUpdate, a coroutine pause until after the next fixed step.
namespace UnityEngine
{
	public sealed class WaitForFixedUpdate
	{
	}
}
