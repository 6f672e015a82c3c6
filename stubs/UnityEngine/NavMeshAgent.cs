// Stands in for the Unity engine: NavMeshAgent. It keeps its settings and a straight path to its destination; it moves nothing.
namespace UnityEngine
{
	public class NavMeshAgent : Behaviour
	{
		Vector3 destination;

		public float speed { get; set; } = 3.5f;
		public float stoppingDistance { get; set; }
		public float baseOffset { get; set; }
		public float height { get; set; } = 2f;
		public int walkableMask { get; set; } = -1;
		public bool updatePosition { get; set; } = true;
		public bool updateRotation { get; set; } = true;

		public NavMeshPath path { get; } = new NavMeshPath();
		public bool pathPending => false;
		public NavMeshPathStatus pathStatus => NavMeshPathStatus.PathComplete;

		// The whole world is walkable, so the path runs straight from the agent to its destination.
		public bool SetDestination(Vector3 target)
		{
			destination = target;
			path.corners = new[] { transform.position, target };
			return true;
		}

		public Vector3 steeringTarget => path.corners.Length > 0 ? destination : transform.position;
		public float remainingDistance => path.corners.Length > 0 ? Vector3.Distance(transform.position, destination) : 0f;

		// The agent does not move, so there is nothing to halt.
		public void Stop() { }

		// An open world has no edge: none is found.
		public bool FindClosestEdge(out NavMeshHit hit)
		{
			hit = new NavMeshHit { position = transform.position, distance = Mathf.Infinity };
			return false;
		}

		// Follows the path for maxDistance; true only when an area outside the mask stops it first, which never happens here.
		public bool SamplePathPosition(int areaMask, float maxDistance, out NavMeshHit hit)
		{
			Vector3 from = transform.position, to = path.corners.Length > 0 ? destination : from;
			float d = Mathf.Min(maxDistance, Vector3.Distance(from, to));
			hit = new NavMeshHit { position = from + (to - from).normalized * d, distance = d };
			return false;
		}
	}
}
