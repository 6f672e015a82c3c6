// Stands in for the Unity engine: Gizmos, editor drawing (there is no editor, so nothing is drawn).
namespace UnityEngine
{
	public static class Gizmos
	{
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}
