// Stands in for the A* Pathfinding Project: a found path, its nearest-point queries and their constraints.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
	public class Path
	{
		public List<Vector3> vectorPath;
	}

	public struct NNInfo
	{
		public Vector3 clampedPosition;
	}

	public class NNConstraint
	{
		public static NNConstraint Default => new NNConstraint();
	}
}
