// Stands in for the Unity engine: QualitySettings, the chosen quality level (0 Fastest .. 5 Fantastic).
namespace UnityEngine
{
	public static class QualitySettings
	{
		// A PC build starts at Fantastic, with vertical sync on.
		static int level = 5;

		public static int GetQualityLevel() => level;
		public static void SetQualityLevel(int index) => level = index;
		public static int vSyncCount { get; set; } = 1;
	}
}
