// Stands in for the Unity engine: RaycastHit, where a ray or a cast met a collider.
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		/// <summary>
		/// Only internal code can set normal and distance here; Unity lets any code set them.
		/// </summary>
		public Vector3 normal { get; internal set; }
		public float distance { get; internal set; }
		public Collider collider { get; internal set; }
		public Rigidbody rigidbody => collider?.attachedRigidbody;
		public Transform transform => collider?.transform;
	}
}
