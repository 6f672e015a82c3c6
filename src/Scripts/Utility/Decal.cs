/*
 * Projects along the decal's local axes. CalculateBounds gives the world-aligned box that encloses
 * the rotated, scaled unit cube. CalculateDecal copies the triangles of the affectedObjects'
 * meshes that lie fully inside that cube into a new mesh on the decal's own MeshFilter, in the
 * decal's local space.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/** Decal projected from its box (the unit cube of its transform) onto the meshes of the affected objects. */
public class Decal : MonoBehaviour
{
	public LayerMask affectedLayers = -1;
	public bool affectInactiveRenderers;
	public bool affectOtherDecals;
	public DecalMode decalMode;

	[NonSerialized]
	public GameObject[] affectedObjects;
	[NonSerialized]
	public Bounds bounds;
	[NonSerialized]
	public bool isCreate;

	/** World box around the projection box. */
	public void CalculateBounds()
	{
		Vector3 scale = transform.lossyScale * 0.5f;
		Vector3 r = transform.right * scale.x;
		Vector3 u = transform.up * scale.y;
		Vector3 f = transform.forward * scale.z;
		// Each world extent sums the absolute projections of the three half-axes. For scale (2, 4,
		// 6) with no rotation the extents are (1, 2, 3), and after a 90° turn about y they become
		// (3, 2, 1).
		Vector3 extents = new Vector3(Mathf.Abs(r.x) + Mathf.Abs(u.x) + Mathf.Abs(f.x),
		                              Mathf.Abs(r.y) + Mathf.Abs(u.y) + Mathf.Abs(f.y),
		                              Mathf.Abs(r.z) + Mathf.Abs(u.z) + Mathf.Abs(f.z));
		bounds = new Bounds(transform.position, extents * 2f);
	}

	/** Builds the decal's mesh from the triangles of the affected meshes that lie in the projection box. */
	public void CalculateDecal()
	{
		List<Vector3> vertices = new List<Vector3>();
		List<Vector2> uvs = new List<Vector2>();
		List<int> triangles = new List<int>();
		Matrix4x4 toDecal = transform.worldToLocalMatrix;
		for (int i = 0; affectedObjects != null && i < affectedObjects.Length; i++)
		{
			GameObject obj = affectedObjects[i];
			MeshFilter meshFilter = obj != null ? obj.GetComponent<MeshFilter>() : null;
			if (meshFilter == null || meshFilter.sharedMesh == null)
				continue;
			// Maps the object's mesh vertices straight into decal space, where the projection box
			// is the cube from -0.5 to 0.5 on each axis.
			Matrix4x4 toLocal = toDecal * obj.transform.localToWorldMatrix;
			Vector3[] meshVertices = meshFilter.sharedMesh.vertices;
			int[] meshTriangles = meshFilter.sharedMesh.triangles;
			for (int t = 0; t + 2 < meshTriangles.Length; t += 3)
			{
				Vector3 a = toLocal.MultiplyPoint(meshVertices[meshTriangles[t]]);
				Vector3 b = toLocal.MultiplyPoint(meshVertices[meshTriangles[t + 1]]);
				Vector3 c = toLocal.MultiplyPoint(meshVertices[meshTriangles[t + 2]]);
				// A triangle with any corner outside the box is dropped whole, not clipped.
				if (!isInBox(a) || !isInBox(b) || !isInBox(c))
					continue;
				addVertex(a, vertices, uvs, triangles);
				addVertex(b, vertices, uvs, triangles);
				addVertex(c, vertices, uvs, triangles);
			}
		}
		MeshFilter filter = GetComponent<MeshFilter>();
		if (filter == null)
			filter = gameObject.AddComponent<MeshFilter>();
		Mesh mesh = new Mesh();
		mesh.vertices = vertices.ToArray();
		mesh.uv = uvs.ToArray();
		mesh.triangles = triangles.ToArray();
		mesh.RecalculateBounds();
		filter.mesh = mesh;
	}

	private static bool isInBox(Vector3 p)
	{
		return Mathf.Abs(p.x) <= 0.5f && Mathf.Abs(p.y) <= 0.5f && Mathf.Abs(p.z) <= 0.5f;
	}

	private static void addVertex(Vector3 p, List<Vector3> vertices, List<Vector2> uvs, List<int> triangles)
	{
		triangles.Add(vertices.Count);
		vertices.Add(p);
		// Vertices are not shared between triangles. The UV comes from local x and z, so the
		// texture is projected along the decal's local y, and x = -0.5 maps to u = 0.
		uvs.Add(new Vector2(p.x + 0.5f, p.z + 0.5f));
	}
}
