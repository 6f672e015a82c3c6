// Stands in for the Unity engine: ControllerColliderHit, what a CharacterController touched while moving.
namespace UnityEngine
{
	public class ControllerColliderHit
	{
		internal ControllerColliderHit(Collider collider, Vector3 moveDirection)
		{
			this.collider = collider;
			this.moveDirection = moveDirection;
		}

		public Collider collider { get; }
		public Vector3 moveDirection { get; }
	}
}
