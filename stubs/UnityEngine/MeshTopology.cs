// Stands in for the Unity engine: MeshTopology, how a submesh's indices join up.
namespace UnityEngine
{
	public enum MeshTopology
	{
		Triangles = 0
	}
}
