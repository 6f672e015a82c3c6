// Stands in for the Unity engine: CapsuleCollider, a capsule along one local axis (0 = x, 1 = y, 2 = z).
namespace UnityEngine
{
	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;

		internal override bool GetShape(out Shape shape)
		{
			shape = Capsule(transform, center, radius, height, direction);
			return true;
		}
	}
}
