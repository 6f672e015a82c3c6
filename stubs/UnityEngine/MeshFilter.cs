// Stands in for the Unity engine: MeshFilter, the mesh of an object.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }

		// The object's own copy of its shared mesh (a new empty one when it has none), made the first time it is asked for.
		public Mesh mesh
		{
			get
			{
				if (sharedMesh == null || sharedMesh.owner != this)
					sharedMesh = sharedMesh == null ? new Mesh { owner = this } : sharedMesh.Copy(this);
				return sharedMesh;
			}
			set => sharedMesh = value;
		}
	}
}
