// Stands in for the Unity engine: RenderSettings, the scene's fog, ambient light and skybox (kept, not drawn).
namespace UnityEngine
{
	public static class RenderSettings
	{
		public static bool fog { get; set; }
		public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f);
		public static float fogDensity { get; set; } = 0.01f;
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; } = 300f;
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f);
		// Every scene of the game has a skybox material.
		public static Material skybox { get; set; } = new Material(Shader.Find("Skybox/Procedural"));
	}
}
