// Stands in for the Unity engine: Collision, what OnCollisionEnter/Exit receive about the other side.
namespace UnityEngine
{
	public class Collision
	{
		internal Collision(GameObject other) { gameObject = other; }

		public GameObject gameObject { get; }
	}
}
