// Stands in for the Unity engine: Instantiate, a deep copy of an object's hierarchy and of its components' serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Hosting;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly object Skip = new object();
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		internal static Object Instantiate(Object original, (Vector3 position, Quaternion rotation)? place)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				Object copy = (Object)original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CopyTree(src, map);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
			root.name = src.name + "(Clone)";
			root.transform.position = place?.position ?? src.transform.position;
			root.transform.rotation = place?.rotation ?? src.transform.rotation;
			Engine.Refresh(root);
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name, false) { tag = src.tag, layer = src.layer, isStatic = src.isStatic };
			go.m_ActiveSelf = src.m_ActiveSelf;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_GameObject = go;
				go.m_Components.Add(copy);
				Engine.Register(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.transform.m_Children)
			{
				GameObject childCopy = CopyTree(child.gameObject, map);
				childCopy.transform.m_Parent = go.transform;
				go.transform.m_Children.Add(childCopy.transform);
			}
			return go;
		}

		// The fields that Unity would serialize: of the engine's own types all of them; of scripts the public
		// and [SerializeField] ones that are not [NonSerialized]. Engine bookkeeping (below these types) is left out.
		internal static FieldInfo[] SerializedFields(Type type)
		{
			if (s_Fields.TryGetValue(type, out FieldInfo[] found)) return found;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Declared))
					if (t.Assembly == typeof(Object).Assembly || IsSerialized(f)) list.Add(f);
			return s_Fields[type] = list.ToArray();
		}

		static bool IsSerialized(FieldInfo f) =>
			!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(CompilerGeneratedAttribute), false);

		// A [Serializable] class of the game's own (the library's collections are not serialized).
		internal static bool IsScriptClass(Type t) =>
			t.IsDefined(typeof(SerializableAttribute), false) && t.IsClass && !t.IsAbstract && t.Assembly != typeof(object).Assembly && !t.Assembly.GetName().Name.StartsWith("System");

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			if (src is Behaviour b) ((Behaviour)dst).m_Enabled = b.m_Enabled;
			foreach (FieldInfo f in SerializedFields(src.GetType()))
			{
				object v = Copy(f.GetValue(src), map, 0);
				if (v != Skip) f.SetValue(dst, v);
			}
		}

		// A serialized value copied as Unity's serializer would: objects inside the copy remapped, others shared;
		// arrays, lists and [Serializable] classes copied (to Unity's depth of 7); anything else not serialized.
		static object Copy(object v, Dictionary<Object, Object> map, int depth)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out Object m) ? m : o;
				case string _: return v;
				case Array a when a.Rank == 1:
				{
					Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++)
					{
						object e = Copy(a.GetValue(i), map, depth + 1);
						if (e != Skip) copy.SetValue(e, i);
					}
					return copy;
				}
			}
			Type t = v.GetType();
			// Every struct is copied whole here, so references inside it are neither remapped to
			// the copy nor copied; Unity serializes only its own structs and [Serializable] ones,
			// and copies their fields one by one.
			if (t.IsValueType) return v;
			if (depth >= 7) return Skip;
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v)
				{
					object c = Copy(e, map, depth + 1);
					copy.Add(c == Skip ? null : c);
				}
				return copy;
			}
			bool engine = t.Assembly == typeof(Object).Assembly;
			if (!engine && !IsScriptClass(t) || t.IsArray || typeof(Delegate).IsAssignableFrom(t)) return Skip;
			object obj = t.GetConstructor(Declared & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
				foreach (FieldInfo f in bt.GetFields(Declared))
				{
					if (!engine && !IsSerialized(f)) continue;
					object c = Copy(f.GetValue(v), map, depth + 1);
					if (c != Skip) f.SetValue(obj, c);
				}
			return obj;
		}
	}
}
