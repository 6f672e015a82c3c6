// Stands in for the Unity engine: Shader, found by name; property ids and global values are kept.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		static readonly Dictionary<int, Vector4> globalVectors = new Dictionary<int, Vector4>();

		public static Shader Find(string name)
		{
			if (!shaders.TryGetValue(name, out Shader s))
				shaders[name] = s = new Shader { name = name };
			return s;
		}

		// Each property name gets its own id, the same for the whole run.
		public static int PropertyToID(string name)
		{
			if (!ids.TryGetValue(name, out int id))
				ids[name] = id = ids.Count + 1;
			return id;
		}

		public static void SetGlobalVector(string propertyName, Vector4 vec) => globalVectors[PropertyToID(propertyName)] = vec;
	}
}
