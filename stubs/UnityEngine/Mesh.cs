// Stands in for the Unity engine: Mesh, vertex arrays and per-submesh triangle indices.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Mesh : Object
	{
		List<int[]> subMeshes = new List<int[]> { new int[0] };

		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		internal Bounds bounds;
		// The MeshFilter whose own copy this is, if it is one.
		internal MeshFilter owner;

		public int subMeshCount
		{
			get => subMeshes.Count;
			set
			{
				while (subMeshes.Count > value) subMeshes.RemoveAt(subMeshes.Count - 1);
				while (subMeshes.Count < value) subMeshes.Add(new int[0]);
			}
		}

		// Every submesh's triangles one after the other; setting them makes a single submesh.
		public int[] triangles
		{
			get
			{
				List<int> all = new List<int>();
				foreach (int[] s in subMeshes) all.AddRange(s);
				return all.ToArray();
			}
			set
			{
				subMeshes = new List<int[]> { (int[])value.Clone() };
				RecalculateBounds();
			}
		}

		public int[] GetTriangles(int submesh) => (int[])subMeshes[submesh].Clone();

		public void SetIndices(int[] indices, MeshTopology topology, int submesh)
		{
			subMeshes[submesh] = (int[])indices.Clone();
			RecalculateBounds();
		}

		public void RecalculateBounds()
		{
			if (vertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Vector3 min = vertices[0], max = vertices[0];
			foreach (Vector3 v in vertices)
			{
				min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
				max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		// Reorders the data for the graphics card, which there isn't.
		public void Optimize() { }

		internal Mesh Copy(MeshFilter owner)
		{
			Mesh m = (Mesh)MemberwiseClone();
			m.subMeshes = new List<int[]>(subMeshes);
			m.owner = owner;
			return m;
		}
	}
}
