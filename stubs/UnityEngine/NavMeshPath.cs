// Stands in for the Unity engine: NavMeshPath, the corners of a path and whether it reaches its end.
namespace UnityEngine
{
	public class NavMeshPath
	{
		public Vector3[] corners { get; internal set; } = new Vector3[0];
	}

	public enum NavMeshPathStatus
	{
		PathComplete,
		PathPartial
	}
}
