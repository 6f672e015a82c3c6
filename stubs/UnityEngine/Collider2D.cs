// Stands in for the Unity engine: Collider2D, a 2D physics shape (kept, not simulated).
namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
	}
}
