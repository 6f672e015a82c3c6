// Stands in for the Unity engine: CharacterController, an upright capsule that moves without gravity (no ground is simulated).
using System.Collections.Generic;

namespace UnityEngine
{
	public class CharacterController : Collider
	{
		public Vector3 center { get; set; }
		public float height { get; set; } = 2f;
		public float radius { get; set; } = 0.5f;
		// Whether the capsule's bottom touched a solid collider after the last move.
		public bool isGrounded { get; private set; }

		internal override bool GetShape(out Shape shape)
		{
			shape = Capsule(transform, center, radius, height, 1);
			return true;
		}

		// Moves along the ground plane at speed (units per second), then reports what it touches.
		public bool SimpleMove(Vector3 speed)
		{
			Vector3 move = new Vector3(speed.x, 0f, speed.z) * Time.deltaTime;
			transform.position += move;
			GetShape(out Shape me);
			Shape foot = new Shape { a = me.a + Vector3.down * 0.08f, b = me.a + Vector3.down * 0.08f, radius = me.radius };
			isGrounded = false;
			List<Collider> touched = new List<Collider>();
			foreach (Collider c in Physics.Live())
			{
				if (c == this || c.isTrigger || !Physics.Collides(gameObject.layer, c.gameObject.layer) || !c.GetShape(out Shape s)) continue;
				if (s.Overlaps(foot)) isGrounded = true;
				if (s.Overlaps(me)) touched.Add(c);
			}
			foreach (Collider c in touched)
				Messages.Send(gameObject, "OnControllerColliderHit", new ControllerColliderHit(c, move.normalized), false);
			return isGrounded;
		}
	}
}
