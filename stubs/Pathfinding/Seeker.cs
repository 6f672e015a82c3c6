// Stands in for the A* Pathfinding Project: Seeker, which finds a unit's paths; with no graph here, straight ones.
using System;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

public class Seeker : MonoBehaviour
{
	public Action<Path> pathCallback;

	// The straight path from start to end, handed to pathCallback at once.
	public Path StartPath(Vector3 start, Vector3 end)
	{
		Path path = new Path { vectorPath = new List<Vector3> { start, end } };
		if (pathCallback != null) pathCallback(path);
		return path;
	}
}
