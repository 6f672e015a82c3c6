/*
 * Splits the bounds into degree cells per axis and files each added vertex, with its position,
 * under the cell it falls in. Positions outside the bounds clamp to the edge cells. A lookup
 * visits only the cells touched by the cube of half-width epsilon around the point, then keeps the
 * vertices within epsilon by exact distance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Vertex indices by position, in a grid of degree^3 cells over the bounds, to find the vertices at a point
public class VertexIndexGrid
{
	private Bounds bounds;
	private int degree;
	private Dictionary<int, List<KeyValuePair<Vector3, int>>> cells = new Dictionary<int, List<KeyValuePair<Vector3, int>>>();

	public VertexIndexGrid(Bounds bounds, int degree)
	{
		this.bounds = bounds;
		this.degree = degree;
	}

	private int cell(float value, float min, float size)
	{
		// With min 0, size 10 and degree 4, value 6 gives floor(2.4) = 2, and value 12 clamps to
		// 3.
		return Mathf.Clamp(Mathf.FloorToInt((value - min) / size * degree), 0, degree - 1);
	}

	private int key(int x, int y, int z)
	{
		// Gives each cell from 0 to degree-1 on every axis its own key: with degree 4, cell
		// (1,2,3) gives (3*4+2)*4+1 = 57.
		return (z * degree + y) * degree + x;
	}

	public void Add(Vector3 position, int index)
	{
		Vector3 min = bounds.min, size = bounds.size;
		int k = key(cell(position.x, min.x, size.x), cell(position.y, min.y, size.y), cell(position.z, min.z, size.z));
		List<KeyValuePair<Vector3, int>> list;
		if (!cells.TryGetValue(k, out list))
		{
			list = new List<KeyValuePair<Vector3, int>>();
			cells.Add(k, list);
		}
		list.Add(new KeyValuePair<Vector3, int>(position, index));
	}

	// Indices of the vertices within epsilon of the position
	public ArrayList GetVertices(Vector3 position, float epsilon)
	{
		ArrayList result = new ArrayList();
		Vector3 min = bounds.min, size = bounds.size;
		float sqrEpsilon = epsilon * epsilon;
		for (int z = cell(position.z - epsilon, min.z, size.z); z <= cell(position.z + epsilon, min.z, size.z); z++)
		for (int y = cell(position.y - epsilon, min.y, size.y); y <= cell(position.y + epsilon, min.y, size.y); y++)
		for (int x = cell(position.x - epsilon, min.x, size.x); x <= cell(position.x + epsilon, min.x, size.x); x++)
		{
			List<KeyValuePair<Vector3, int>> list;
			if (!cells.TryGetValue(key(x, y, z), out list))
				continue;
			for (int i = 0; i < list.Count; i++)
			{
				// The cells only narrow the search; this check compares squared distances and
				// keeps just the vertices within epsilon.
				if ((list[i].Key - position).sqrMagnitude <= sqrEpsilon)
					result.Add(list[i].Value);
			}
		}
		return result;
	}
}
