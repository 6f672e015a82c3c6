// Stands in for the Unity engine: Graphics, immediate drawing (there is no screen, so nothing is drawn).
namespace UnityEngine
{
	public static class Graphics
	{
		public static void DrawTexture(Rect screenRect, Texture texture, Material mat = null) { }
	}
}
