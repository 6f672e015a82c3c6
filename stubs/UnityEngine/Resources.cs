// Stands in for the Unity engine: Resources, assets read from the Resources folder (Hosting.Engine.ResourcesPath).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Hosting;

namespace UnityEngine
{
	// <path>.prefab gives a GameObject (or its root component of the asked type, see PrefabLoader); a text or .bytes
	// file gives a TextAsset; any other file of that name stands for art, loaded as a blank object of the asked type.
	// The same path and type give the same asset until it is unloaded. Nothing found gives null.
	public static class Resources
	{
		static readonly string[] TextExtensions = { ".bytes", ".txt", ".json", ".xml", ".csv", ".html", ".htm", ".yaml" };
		static readonly Dictionary<(string, Type), Object> s_Loaded = new Dictionary<(string, Type), Object>();

		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path) => Load(path, typeof(Object));

		public static Object Load(string path, Type systemTypeInstance)
		{
			path = path.Replace('\\', '/').Trim('/');
			Type type = systemTypeInstance;
			bool component = typeof(Component).IsAssignableFrom(type);
			Type assetType = component ? typeof(GameObject) : type;
			if (!s_Loaded.TryGetValue((path, assetType), out Object asset) || asset == null)
			{
				asset = LoadFile(path, assetType);
				if (asset != null) s_Loaded[(path, assetType)] = asset;
			}
			if (component) return (asset as GameObject)?.GetComponent(type);
			return type.IsInstanceOfType(asset) ? asset : null;
		}

		static Object LoadFile(string path, Type type)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (type == typeof(GameObject) || type == typeof(Object))
			{
				string prefab = FindFile(path, ext => ext == ".prefab");
				if (prefab != null) return PrefabLoader.Load(prefab, name, root => s_Loaded[(path, typeof(GameObject))] = root);
				if (type == typeof(GameObject)) return null;
			}
			if (type == typeof(TextAsset) || type == typeof(Object))
			{
				string text = FindFile(path, ext => Array.IndexOf(TextExtensions, ext) >= 0);
				return text == null ? null : new TextAsset { name = name, m_Bytes = File.ReadAllBytes(text) };
			}
			if (type.IsAbstract || FindFile(path, ext => ext != ".prefab") == null) return null;
			Object art = (Object)(type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type));
			art.name = name;
			return art;
		}

		// The file at that path under the Resources folder, with an accepted extension; names match in any case.
		static string FindFile(string path, Predicate<string> extension)
		{
			string dir = Engine.ResourcesPath;
			string[] parts = path.Split('/');
			for (int i = 0; i < parts.Length; i++)
			{
				if (!Directory.Exists(dir)) return null;
				bool last = i == parts.Length - 1;
				string next = null;
				foreach (string entry in last ? Directory.GetFiles(dir) : Directory.GetDirectories(dir))
				{
					string file = Path.GetFileName(entry);
					string stem = last ? Path.GetFileNameWithoutExtension(file) : file;
					if (string.Equals(stem, parts[i], StringComparison.OrdinalIgnoreCase) && (!last || extension(Path.GetExtension(file).ToLowerInvariant())))
					{
						next = entry;
						break;
					}
				}
				if (next == null) return null;
				dir = next;
			}
			return dir;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (var pair in new List<KeyValuePair<(string, Type), Object>>(s_Loaded))
				if (ReferenceEquals(pair.Value, assetToUnload)) s_Loaded.Remove(pair.Key);
		}

		// Forgets every loaded asset: a later Load reads the file again.
		public static AsyncOperation UnloadUnusedAssets()
		{
			s_Loaded.Clear();
			return new AsyncOperation { isDone = true };
		}
	}
}
