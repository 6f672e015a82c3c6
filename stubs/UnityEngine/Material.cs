// Stands in for the Unity engine: Material, a shader and its property values (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps a shader, a name and property values in a dictionary keyed by property ID; a copied
	/// material gets its own dictionary, and no drawing reads the values.
	/// </summary>
	public class Material : Object
	{
		Dictionary<int, object> values = new Dictionary<int, object>();
		// The renderer whose own copy this is, if it is one.
		internal Renderer owner;

		public Shader shader { get; set; }

		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			CopyPropertiesFromMaterial(source);
		}

		public void CopyPropertiesFromMaterial(Material mat) => values = new Dictionary<int, object>(mat.values);

		public Color color { get => GetColor(Shader.PropertyToID("_Color")); set => SetColor("_Color", value); }
		public Texture mainTexture { get => Get<Texture>(Shader.PropertyToID("_MainTex")); set => SetTexture("_MainTex", value); }

		public void SetColor(string name, Color value) => values[Shader.PropertyToID(name)] = value;
		public void SetColor(int nameID, Color value) => values[nameID] = value;
		public void SetFloat(string name, float value) => values[Shader.PropertyToID(name)] = value;
		public void SetFloat(int nameID, float value) => values[nameID] = value;
		public void SetTexture(string name, Texture value) => values[Shader.PropertyToID(name)] = value;
		public void SetTexture(int nameID, Texture value) => values[nameID] = value;
		public Color GetColor(int nameID) => Get<Color>(nameID);
		public float GetFloat(int nameID) => Get<float>(nameID);

		T Get<T>(int id) => values.TryGetValue(id, out object v) ? (T)v : default;
	}
}
