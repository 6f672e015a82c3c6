/*
 * Builds a projected decal mesh from the scene geometry that overlaps this object's unit box.
 * GetAffectedObjects or SetAffectedObjects must fill affectedObjects before CreateDecal runs.
 * CreateDecal moves every triangle of those meshes into the box's local space, keeps triangles
 * lying inside it and clips those crossing its faces with DecalPolygon. It then welds coincident
 * vertices, pushes them out along their averaged normal and assigns the result to this object's
 * MeshFilter and MeshRenderer. isTriangleClipped and SegmentHitsTriangle decide whether a partly
 * outside triangle touches the box at all.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DynamicDecal : MonoBehaviour 
{
	/// <summary>
	/// World-space query box written by CalculateBounds and read by GetAffectedObjects.
	/// </summary>
	[HideInInspector]
	public Bounds bounds;
	public Material decalMaterial;
	/// <summary>
	/// Bit mask tested against 1 &lt;&lt; layer of each candidate renderer.
	/// </summary>
	public LayerMask affectedLayers;
	[HideInInspector]
	public List<GameObject> affectedObjects = new List<GameObject>();
	/// <summary>
	/// Offset applied by CreateDecal along each welded vertex's averaged normal, corrected for this
	/// transform's local scale.
	/// </summary>
	public float pushDistance = 0.05f;
	
	void OnDrawGizmosSelected()
	{
		// Drawing a unit cube in the transform's matrix shows the same [-0.5, 0.5] box that
		// CreateDecal clips against.
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.DrawWireCube(Vector3.zero, Vector3.one);
	}
	
	public void CalculateBounds() 
	{
		// The size is lossyScale multiplied by about √2, so the query box is larger than the
		// scaled unit box on every axis.
		bounds = new Bounds(transform.position, transform.lossyScale * 1.414214f);
	}
	
	/// <summary>
	/// Recurses up the parent chain; only ancestors' tags are compared, not the object's own, and
	/// reaching the root returns false.
	/// </summary>
	public bool HasParrentTag(GameObject go, string tag)
	{
		if (go.transform.parent == null)
			return false;
		if (go.transform.parent.gameObject.tag == tag)
			return true;
		else return HasParrentTag(go.transform.parent.gameObject, tag);
	}
	
	public void GetAffectedObjects() 
	{
		CalculateBounds();
		affectedObjects = new List<GameObject>();
		// Scans every active MeshRenderer in the scene, so the cost grows with scene size.
		MeshRenderer[] renderers = FindObjectsOfType<MeshRenderer>();
		foreach (MeshRenderer renderer in renderers) 
		{
			GameObject go = renderer.gameObject;
			
			if (HasParrentTag(go, "EffectAttractor") || go.tag == "EffectAttractor")
				continue;
			
			// A layer of 8 becomes bit 256, which must be set in affectedLayers; the overlap check
			// compares world-space axis-aligned boxes only.
			if (((1 << go.layer) & affectedLayers.value) > 0 && 
				bounds.Intersects(renderer.bounds)) 
			{
				affectedObjects.Add(go);
			}
		}
	}
	public void SetAffectedObjects(List<GameObject> affectedObjects) 
	{
		this.affectedObjects = affectedObjects;
	}
	
	/// <summary>
	/// Expects three vertices already in decal space and reports whether the triangle touches the
	/// unit box centred on the origin. It first tests each triangle edge that crosses one of the
	/// six face planes, checking the crossing point against that face's square. It then tests the
	/// twelve box edges against the triangle, which catches a large triangle spanning the box
	/// without any of its own edges passing through a face.
	/// </summary>
	public bool isTriangleClipped(Vector3[] vertices) 
	{
		for (int i = 0; i < 3; i++) 
		{
			int next = (i + 1) % 3;
			Vector3 edge = vertices[next] - vertices[i];
			Vector3 edgeIntersectPlane;
			
			// Endpoints on opposite sides guarantee edge.x is non-zero, so the division is
			// defined; for v = (-1,0,0) and next = (1,0,0), edge is (2,0,0) and the point is -1 -
			// 2 * (-0.5) / 2 = -0.5 on x.
			if ((vertices[i].x > -0.5f) != (vertices[next].x > -0.5f)) 
			{
				edgeIntersectPlane = vertices[i] - edge * (vertices[i].x + 0.5f) / edge.x;
				
				if (edgeIntersectPlane.y >= -0.5f && edgeIntersectPlane.z >= -0.5f &&
					edgeIntersectPlane.y <= 0.5f && edgeIntersectPlane.z <= 0.5f)
					return true;
			}
			if ((vertices[i].x > 0.5f) != (vertices[next].x > 0.5f)) 
			{
				edgeIntersectPlane = vertices[i] - edge * (vertices[i].x - 0.5f) / edge.x;
				
				if (edgeIntersectPlane.y >= -0.5f && edgeIntersectPlane.z >= -0.5f &&
					edgeIntersectPlane.y <= 0.5f && edgeIntersectPlane.z <= 0.5f)
					return true;
			}
			if ((vertices[i].y > -0.5f) != (vertices[next].y > -0.5f)) 
			{
				edgeIntersectPlane = vertices[i] - edge * (vertices[i].y + 0.5f) / edge.y;
				
				if (edgeIntersectPlane.x >= -0.5f && edgeIntersectPlane.z >= -0.5f &&
					edgeIntersectPlane.x <= 0.5f && edgeIntersectPlane.z <= 0.5f)
					return true;
			}
			if ((vertices[i].y > 0.5f) != (vertices[next].y > 0.5f)) 
			{
				edgeIntersectPlane = vertices[i] - edge * (vertices[i].y - 0.5f) / edge.y;
				
				if (edgeIntersectPlane.x >= -0.5f && edgeIntersectPlane.z >= -0.5f &&
					edgeIntersectPlane.x <= 0.5f && edgeIntersectPlane.z <= 0.5f)
					return true;
			}
			if ((vertices[i].z > -0.5f) != (vertices[next].z > -0.5f)) 
			{
				edgeIntersectPlane = vertices[i] - edge * (vertices[i].z + 0.5f) / edge.z;
				
				if (edgeIntersectPlane.x >= -0.5f && edgeIntersectPlane.y >= -0.5f &&
					edgeIntersectPlane.x <= 0.5f && edgeIntersectPlane.y <= 0.5f)
					return true;
			}
			if ((vertices[i].z > 0.5f) != (vertices[next].z > 0.5f)) 
			{
				edgeIntersectPlane = vertices[i] - edge * (vertices[i].z - 0.5f) / edge.z;
				
				if (edgeIntersectPlane.x >= -0.5f && edgeIntersectPlane.y >= -0.5f &&
					edgeIntersectPlane.x <= 0.5f && edgeIntersectPlane.y <= 0.5f)
					return true;
			}
			
		}
		// Each box edge runs along axis from -0.5 to 0.5 with the other two coordinates at ±0.5
		// picked by the two low bits of c; axis 0 with c = 3 gives the segment (-0.5,0.5,0.5) to
		// (0.5,0.5,0.5).
		for (int axis = 0; axis < 3; axis++) 
		{
			for (int c = 0; c < 4; c++) 
			{
				Vector3 a = Vector3.zero;
				a[(axis + 1) % 3] = (c & 1) == 0 ? -0.5f : 0.5f;
				a[(axis + 2) % 3] = (c & 2) == 0 ? -0.5f : 0.5f;
				Vector3 b = a;
				a[axis] = -0.5f;
				b[axis] = 0.5f;
				if (SegmentHitsTriangle(a, b, vertices))
					return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// da and db are the endpoints' signed distances to the triangle's plane, scaled by the
	/// normal's length. The segment misses when both lie on the same side, and the da == db test
	/// keeps the division from reaching zero; a triangle with a zero normal also returns false
	/// here. The crossing point must then lie on the inner side of all three edges, and a point
	/// exactly on an edge counts as a hit.
	/// </summary>
	private static bool SegmentHitsTriangle(Vector3 a, Vector3 b, Vector3[] tri) 
	{
		Vector3 n = Vector3.Cross(tri[1] - tri[0], tri[2] - tri[0]);
		float da = Vector3.Dot(n, a - tri[0]);
		float db = Vector3.Dot(n, b - tri[0]);
		if ((da > 0) == (db > 0) || da == db)
			return false;
		Vector3 p = a + (b - a) * (da / (da - db));
		for (int k = 0; k < 3; k++) 
		{
			int next = (k + 1) % 3;
			if (Vector3.Dot(Vector3.Cross(tri[next] - tri[k], p - tri[k]), n) < 0)
				return false;
		}
		return true;
	}
	
	public void CreateDecal() 
	{
		// All work happens in this object's local space, where the decal volume is the unit box;
		// the output vertices stay in that space, so the mesh follows this transform.
		Matrix4x4 worldToDecal = this.transform.worldToLocalMatrix;
		Bounds boxBounds = new Bounds(Vector3.zero, Vector3.one);
		
		List<int> indexArray = new List<int>();
		List<Vector3> verticeArray = new List<Vector3>();
		List<Vector3> normalArray = new List<Vector3>();
		List<Vector2> uvArray = new List<Vector2>();
		
		int plusTriangles;
		int degree = 20;
		// The 21 slots hold the largest fan: a triangle clipped by six planes has at most 9
		// vertices, giving (9 - 2) * 3 = 21 corners, which matches DecalPolygon's arrays of 9.
		Vector3[] verticeBuffer = new Vector3[degree + 1];
		Vector3[] normalBuffer = new Vector3[degree + 1];
		
		VertexIndexGrid vig = new VertexIndexGrid(boxBounds, degree);
		
		for (int r = 0; r < affectedObjects.Count; r++) 
		{
			MeshFilter meshFilter = affectedObjects[r].GetComponent<MeshFilter>();
			
			if (meshFilter == null)
				continue;
			
			Mesh mesh = meshFilter.sharedMesh;
		
			if (mesh == null)
				continue;
			
			Matrix4x4 objectLocalToWorld = meshFilter.renderer.localToWorldMatrix;
			// Maps source object space to decal space, so both points and normals of the source
			// mesh are compared against the unit box.
			Matrix4x4 thisObjectToDecal = worldToDecal * objectLocalToWorld;
			
			for (int i = 0; i < mesh.subMeshCount; i++) 
			{
				int[] triangles = mesh.GetTriangles(i);
				Vector3[] vertices = mesh.vertices;
				Vector3[] normals = mesh.normals;
				
				for (int j = 0; j < triangles.Length / 3; j++) 
				{
					bool isTriangleFullyInside = true;
					bool isTiangleClipped = false;
					for (int k = 0; k < 3; k++) 
					{
						verticeBuffer[k] = thisObjectToDecal.MultiplyPoint(vertices[triangles[j * 3 + k]]);
						// A single coordinate outside [-0.5, 0.5] on any corner sends the triangle
						// to the slower intersection test.
						if (verticeBuffer[k].x < -0.5f || verticeBuffer[k].y < -0.5f || verticeBuffer[k].z < -0.5f ||
							verticeBuffer[k].x > 0.5f || verticeBuffer[k].y > 0.5f || verticeBuffer[k].z > 0.5f)
							isTriangleFullyInside = false;
					}
					if (!isTriangleFullyInside)
						isTiangleClipped = isTriangleClipped(verticeBuffer);
					if (isTriangleFullyInside || isTiangleClipped) 
					{
						if (isTiangleClipped) 
						{
							DecalPolygon polygon = new DecalPolygon();
							polygon.verticeCount = 3;
							for (int k = 0; k < 3; k++) 
							{
								polygon.vertice[k] = verticeBuffer[k];
								polygon.normal[k] = thisObjectToDecal.MultiplyVector(normals[triangles[j * 3 + k]]).normalized;
							}
							
							// Clips in turn against x >= -0.5, x <= 0.5, y >= -0.5, y <= 0.5, z >=
							// -0.5 and z <= 0.5, since each plane keeps points where dot(n, v) + w
							// >= 0.
							DecalPolygon polygon2 = DecalPolygon.ClipPolygonAgainstPlane(polygon, new Vector4(1, 0, 0, 0.5f));
							if (polygon2 != null) 
							{
								polygon2 = DecalPolygon.ClipPolygonAgainstPlane(polygon2, new Vector4(-1, 0, 0, 0.5f));
								if (polygon2 != null) 
								{
									polygon2 = DecalPolygon.ClipPolygonAgainstPlane(polygon2, new Vector4(0, 1, 0, 0.5f));
									if (polygon2 != null) 
									{
										polygon2 = DecalPolygon.ClipPolygonAgainstPlane(polygon2, new Vector4(0, -1, 0, 0.5f));
										if (polygon2 != null) 
										{
											polygon2 = DecalPolygon.ClipPolygonAgainstPlane(polygon2, new Vector4(0, 0, 1, 0.5f));
											if (polygon2 != null) 
											{
												polygon2 = DecalPolygon.ClipPolygonAgainstPlane(polygon2, new Vector4(0, 0, -1, 0.5f));
											}
										}
									}
								}
							}
							
							// Fans the convex clipped polygon from vertex 0 back into
							// verticeBuffer; a pentagon yields (0,1,2), (0,2,3) and (0,3,4), which
							// is 9 corners.
							plusTriangles = 0;
							for (int k = 1; k < polygon2.verticeCount - 1; k++) 
							{
								verticeBuffer[plusTriangles] = polygon2.vertice[0];
								normalBuffer[plusTriangles] = polygon2.normal[0];
								plusTriangles++;
								verticeBuffer[plusTriangles] = polygon2.vertice[k];
								normalBuffer[plusTriangles] = polygon2.normal[k];
								plusTriangles++;
								normalBuffer[plusTriangles] = polygon2.normal[k + 1];
								verticeBuffer[plusTriangles] = polygon2.vertice[k + 1];
								plusTriangles++;
							}
						}
						else 
						{
							// An unclipped triangle keeps the transformed corners already in
							// verticeBuffer and only needs its normals.
							plusTriangles = 3;
							for (int k = 0; k < 3; k++) 
							{
								normalBuffer[k] = thisObjectToDecal.MultiplyVector(normals[triangles[j * 3 + k]]).normalized;
							}
						}
						
						for (int k = 0; k < plusTriangles; k++) 
						{
							// Reuses the first index vig returns for this position, with tolerance
							// 0.0001, whose stored normal is within about 3.6 degrees (dot >
							// 0.998). Otherwise a new vertex is appended and registered in vig so
							// that later corners can weld to it.
							ArrayList ver = vig.GetVertices(verticeBuffer[k], 0.0001f);
							int index = -1;
							for (int v = 0; v < ver.Count; v++) 
							{
								bool angle = true;
								if (normalArray.Count > 0)
									angle = (Vector3.Dot(normalArray[(int)ver[v]], normalBuffer[k]) > 0.998);
								
								if (!angle)
									continue;
								
								index = (int)ver[v];
								break;
							}
							if (index == -1) 
							{
								verticeArray.Add(verticeBuffer[k]);
								// Planar projection along local y: x and z in [-0.5, 0.5] map to
								// [0, 1], so (0.25, y, -0.5) gives (0.75, 0).
								uvArray.Add(new Vector2(verticeBuffer[k].x + 0.5f, verticeBuffer[k].z + 0.5f));
								normalArray.Add(normalBuffer[k]);
								indexArray.Add(verticeArray.Count - 1);
								vig.Add(verticeBuffer[k], verticeArray.Count - 1);
							}
							else 
							{
								indexArray.Add(index);
							}
						}
					}
				}
			}
			
		}
		
		// Each welded position is handled once, because check marks every index vig returns for
		// it; all vertices sharing the spot get the same offset.
		bool[] check = new bool[verticeArray.Count];
		int len = indexArray.Count;
		for (int nn = 0; nn < len; nn++) 
		{
			int index = indexArray[nn];
			if (!check[index]) 
			{
				Vector3 normal = Vector3.zero;
				ArrayList ver = vig.GetVertices(verticeArray[index], 0.0001f);
				
				for (int v = 0; v < ver.Count; v++) 
				{
					normal += normalArray[(int)ver[v]];
				}
				// Dividing by local scale cancels the stretch the transform applies later: with
				// localScale (2,1,4) and one normal (1,0,0), the local offset is 0.025, which
				// becomes 0.05 after scaling.
				Vector3 normalAver = new Vector3(normal.x / transform.localScale.x / ver.Count, normal.y / transform.localScale.y / ver.Count, normal.z / transform.localScale.z / ver.Count);
				for (int v = 0; v < ver.Count; v++) 
				{
					verticeArray[(int)ver[v]] += normalAver * pushDistance;
					check[(int)ver[v]] = true;
				}
			}
		}
		Mesh decalMesh = new Mesh();
		decalMesh.vertices = verticeArray.ToArray();
		decalMesh.normals = normalArray.ToArray();
		decalMesh.uv = uvArray.ToArray();
		decalMesh.subMeshCount = 1;
		decalMesh.SetIndices(indexArray.ToArray(), MeshTopology.Triangles, 0);
		decalMesh.Optimize();
		decalMesh.RecalculateBounds();
		decalMesh.name = this.gameObject.name;
		
		// Existing components are reused, so calling CreateDecal again replaces the mesh instead
		// of adding components.
		MeshFilter mf = this.gameObject.GetComponent(typeof(MeshFilter)) as MeshFilter;
		if (mf == null)
			mf = this.gameObject.AddComponent<MeshFilter>();
		MeshRenderer mr = this.gameObject.GetComponent(typeof(MeshRenderer)) as MeshRenderer;
		if (mr == null)
			mr = this.gameObject.AddComponent<MeshRenderer>();
		
		mr.sharedMaterial = decalMaterial;
		mf.sharedMesh = decalMesh;
		mr.castShadows = false;
		
	}
	
	public class DecalPolygon
	{
		public int verticeCount;
		public Vector3[] normal;
		public Vector3[] vertice;
		public DecalPolygon() 
		{
			verticeCount = 0;
			vertice = new Vector3[9];
			normal = new Vector3[9];
		}
		
		/// <summary>
		/// Walks the edges as (before, i) pairs, keeping unclipped vertices and inserting a
		/// crossing point wherever an edge changes side, so a convex polygon gains at most one
		/// vertex per plane. It returns null when every vertex is cut away, and the same instance,
		/// unchanged, when none is.
		/// </summary>
		public static DecalPolygon ClipPolygonAgainstPlane(DecalPolygon polygon, Vector4 plane) 
		{
			bool[] clip= new bool[10];
			int clipped = 0;
			Vector3 normal = new Vector3(plane.x, plane.y, plane.z);
			for (int i = 0; i < polygon.verticeCount; i++) 
			{
				clip[i] = Vector3.Dot(polygon.vertice[i], normal) + plane.w < 0;
				if (clip[i])
					clipped++;
			}
			if (clipped == polygon.verticeCount)
				return null;
			if (clipped == 0)
				return polygon;
			
			DecalPolygon result = new DecalPolygon();
			result.verticeCount = 0;
			for (int i = 0; i < polygon.verticeCount; i++) 
			{
				int before = i == 0 ? polygon.verticeCount - 1 : i - 1;
				if (clip[i]) 
				{
					if (!clip[before]) 
					{
						Vector3 p = polygon.vertice[i];
						Vector3 other = polygon.vertice[before];
						Vector3 direction = (other - p).normalized;
						// multiplier is the distance along the normalized edge from the clipped
						// vertex to the plane; p = (-1,0,0), other = (1,0,0) and plane (1,0,0,0.5)
						// give 0.5, placing the new vertex at (-0.5,0,0).
						float multiplier = -(Vector3.Dot(normal, p) + plane.w) / 
							Vector3.Dot(normal, direction);
						result.vertice[result.verticeCount] = p + (other - p).normalized * multiplier;
						// The normal moves from the clipped vertex's normal toward its neighbour's
						// by that same distance, along their normalized difference.
						result.normal[result.verticeCount] = polygon.normal[i] + 
							(polygon.normal[before] - polygon.normal[i]).normalized * multiplier;
						result.verticeCount++;
					}
				}
				else 
				{
					if (clip[before]) 
					{
						Vector3 p = polygon.vertice[before];
						Vector3 other = polygon.vertice[i];
						Vector3 direction = (other - p).normalized;
						float multiplier = -(Vector3.Dot(normal, p) + plane.w) / 
							Vector3.Dot(normal, direction);
						result.vertice[result.verticeCount] = p + (other - p).normalized * multiplier;
						result.normal[result.verticeCount] = polygon.normal[before] + 
							(polygon.normal[i] - polygon.normal[before]).normalized * multiplier;
						result.verticeCount++;
					}
					// Unclipped vertices are written after any entry point, which preserves the
					// polygon's winding order.
					result.vertice[result.verticeCount] = polygon.vertice[i];
					result.normal[result.verticeCount] = polygon.normal[i];
					result.verticeCount++;
				}
			}
			return result;
		}
	}
}
