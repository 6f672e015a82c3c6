// Stands in for the Unity engine: NavMeshHit, the answer of a navigation query.
namespace UnityEngine
{
	public struct NavMeshHit
	{
		public Vector3 position { get; set; }
		public float distance { get; set; }
	}
}
