// Stands in for the Unity engine: Light, a light's colour and strength (kept, lights nothing).
namespace UnityEngine
{
	public class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
	}
}
