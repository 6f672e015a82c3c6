// Stands in for the Unity engine: Ray, an origin and a unit direction.
namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin { get; set; }
		/// <summary>
		/// Unity normalizes a direction set here; this stub keeps it as given.
		/// </summary>
		public Vector3 direction { get; set; }

		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}
}
