// Stands in for the Unity engine: PolygonCollider2D, a 2D polygon (kept, not simulated).
namespace UnityEngine
{
	public class PolygonCollider2D : Collider2D
	{
		public Vector2[] points { get; set; } = new Vector2[0];
	}
}
