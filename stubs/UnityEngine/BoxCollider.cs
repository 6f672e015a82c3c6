// Stands in for the Unity engine: BoxCollider, an axis-aligned box in world space.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override bool GetShape(out Shape shape)
		{
			Vector3 c = transform.TransformPoint(center);
			Vector3 s = size;
			Vector3 ls = Abs(transform.lossyScale);
			Vector3 half = new Vector3(Mathf.Abs(s.x) * ls.x, Mathf.Abs(s.y) * ls.y, Mathf.Abs(s.z) * ls.z) * 0.5f;
			shape = new Shape { isBox = true, a = c - half, b = c + half };
			return true;
		}
	}
}
