// Stands in for the Unity engine: GUIUtility, the immediate-mode GUI's helpers (nothing is drawn).
namespace UnityEngine
{
	public static class GUIUtility
	{
		// Turns the GUI drawing matrix, which nothing draws with.
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint) { }
	}
}
