// Stands in for the Unity engine: MeshCollider; it keeps its mesh, and being no box or capsule it takes no part in physics.
namespace UnityEngine
{
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
	}
}
