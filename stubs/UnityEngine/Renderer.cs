// Stands in for the Unity engine: Renderer, what would draw an object; it keeps its settings and draws nothing.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material shared;
		MaterialPropertyBlock properties;

		public bool enabled { get; set; } = true;
		public bool castShadows { get; set; } = true;
		public bool receiveShadows { get; set; } = true;

		// A renderer here comes without art, so it starts with a blank material of its own
		// where Unity's would have the one set in the editor.
		public Material sharedMaterial
		{
			get => shared ??= new Material(Shader.Find("Diffuse")) { name = "Default-Material" };
			set => shared = value;
		}

		// This renderer's own copy of its shared material, made the first time it is asked for.
		public Material material
		{
			get
			{
				if (sharedMaterial.owner != this) shared = new Material(sharedMaterial) { owner = this };
				return shared;
			}
			set => shared = value;
		}

		public void SetPropertyBlock(MaterialPropertyBlock properties) => this.properties = properties;

		/// <summary>
		/// Built from lossyScale, so the skew of rotated, unevenly scaled parents is lost; Unity's
		/// matrix keeps it.
		/// </summary>
		public Matrix4x4 localToWorldMatrix => Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);

		// The world box around the mesh of this object's MeshFilter (an empty box at the object without one).
		public Bounds bounds
		{
			get
			{
				Mesh mesh = GetComponent<MeshFilter>()?.sharedMesh;
				if (mesh == null) return new Bounds(transform.position, Vector3.zero);
				Matrix4x4 m = localToWorldMatrix;
				Vector3 c = m.MultiplyPoint(mesh.bounds.center), e = mesh.bounds.extents;
				Vector3 ext = new Vector3(
					Mathf.Abs(m.m00) * e.x + Mathf.Abs(m.m01) * e.y + Mathf.Abs(m.m02) * e.z,
					Mathf.Abs(m.m10) * e.x + Mathf.Abs(m.m11) * e.y + Mathf.Abs(m.m12) * e.z,
					Mathf.Abs(m.m20) * e.x + Mathf.Abs(m.m21) * e.y + Mathf.Abs(m.m22) * e.z);
				return new Bounds(c, ext * 2f);
			}
		}
	}
}
