// Stands in for the Unity engine: BoxCollider2D, a 2D box (kept, not simulated).
namespace UnityEngine
{
	public class BoxCollider2D : Collider2D
	{
		public Vector2 center { get; set; }
		public Vector2 size { get; set; } = new Vector2(1f, 1f);
	}
}
