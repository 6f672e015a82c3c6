// Stands in for the Unity engine: SphereCollider, a sphere in world space.
namespace UnityEngine
{
	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		internal override bool GetShape(out Shape shape)
		{
			Vector3 s = Abs(transform.lossyScale);
			Vector3 c = transform.TransformPoint(center);
			shape = new Shape { isBox = false, a = c, b = c, radius = radius * Mathf.Max(s.x, Mathf.Max(s.y, s.z)) };
			return true;
		}
	}
}
