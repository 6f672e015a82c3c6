// Stands in for the A* Pathfinding Project: the scene's pathfinder, which has no graph scanned here.
using Pathfinding;
using UnityEngine;

public class AstarPath : MonoBehaviour
{
	// The scene's pathfinder, while a scene holds one.
	public static AstarPath active;

	void Awake()
	{
		active = this;
	}

	void OnDestroy()
	{
		if (active == this) active = null;
	}

	// No graph here: the nearest walkable point is the point itself.
	public NNInfo GetNearest(Vector3 position) => new NNInfo { clampedPosition = position };

	public NNInfo GetNearest(Vector3 position, NNConstraint constraint) => GetNearest(position);
}
