// Stands in for the Unity engine: Flare, a lens flare asset.
namespace UnityEngine
{
	public class Flare : Object
	{
	}
}
