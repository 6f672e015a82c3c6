// Stands in for the Unity engine: MaterialPropertyBlock, per-renderer property values (kept, not drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public class MaterialPropertyBlock
	{
		readonly Dictionary<int, object> values = new Dictionary<int, object>();

		public void Clear() => values.Clear();
		public void SetFloat(int nameID, float value) => values[nameID] = value;
		public void SetColor(int nameID, Color value) => values[nameID] = value;
		public void AddFloat(int nameID, float value) => values[nameID] = value;
		public void AddColor(int nameID, Color value) => values[nameID] = value;
		public void AddVector(int nameID, Vector4 value) => values[nameID] = value;
	}
}
