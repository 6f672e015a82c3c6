// Stands in for the Unity engine: Object, the base of every engine object (== null once destroyed).
using System;
using System.Collections.Generic;
using UnityEngine.Hosting;

namespace UnityEngine
{
	public class Object
	{
		internal string m_Name = "";
		internal bool m_Destroyed, m_Dying; // m_Dying: OnDisable/OnDestroy are running, the object still reads as alive

		public string name
		{
			get => this is Component c && c.m_GameObject != null ? c.m_GameObject.m_Name : m_Name;
			set { if (this is Component c && c.m_GameObject != null) c.m_GameObject.m_Name = value; else m_Name = value; }
		}

		public HideFlags hideFlags { get; set; }

		internal object ShallowCopy() => MemberwiseClone();

		public override string ToString() => IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";

		static bool IsNull(Object o) => (object)o == null || o.m_Destroyed;

		public static implicit operator bool(Object o) => !IsNull(o);
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
		public override int GetHashCode() => base.GetHashCode();

		public static Object Instantiate(Object original) => Cloner.Instantiate(original, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
			Cloner.Instantiate(original, (position, rotation));
		public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original, null);

		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Engine.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj)
		{
			if (!IsNull(obj)) Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.m_DontDestroy = true;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (Object o in Engine.FindObjects(typeof(T))) return (T)o;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (Object o in Engine.FindObjects(typeof(T))) found.Add((T)o);
			return found.ToArray();
		}
	}
}
