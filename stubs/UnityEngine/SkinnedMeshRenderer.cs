// Stands in for the Unity engine: SkinnedMeshRenderer, the renderer of a boned mesh.
namespace UnityEngine
{
	/// <summary>
	/// Adds nothing to Renderer, so bounds come from a MeshFilter; Unity's uses its own mesh.
	/// </summary>
	public class SkinnedMeshRenderer : Renderer
	{
	}
}
