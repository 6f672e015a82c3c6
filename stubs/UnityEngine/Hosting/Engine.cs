// Stands in for the Unity engine: the frame loop and the scene, driven by the host and the tests.
//
// How to drive it: set DataPath (persistentDataPath) and, if needed, ResourcesPath; set SceneBuilder, which creates
// the root objects of the scene it is given; call LoadScene("start") once; then RunFrame() for each frame (FrameTime
// seconds of game time each). Between frames: PressKey/ReleaseKey/TapKey and MoveMouse feed Input, RootObjects lists the scene;
// QuitRequested tells that the game called Application.Quit, and Quit() then ends the run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine.Hosting
{
	public static class Engine
	{
		static string s_DataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");

		// Where Application.persistentDataPath points (created when asked for).
		public static string DataPath
		{
			get { Directory.CreateDirectory(s_DataPath); return s_DataPath; }
			set => s_DataPath = value;
		}

		// The folder that Resources.Load reads.
		public static string ResourcesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

		// Creates the root objects of the named scene; called by LoadScene and by Application.LoadLevel(Async).
		public static Action<string> SceneBuilder { get; set; }

		// The game time of one frame, in seconds (unscaled; Time.timeScale scales it).
		public static float FrameTime { get; set; } = 0.02f;

		// Set by Application.Quit.
		public static bool QuitRequested { get; set; }

		// Key presses take effect at the start of the next frame (GetKeyDown true in it); a tap is released a frame later.
		public static void PressKey(KeyCode key) => Input.Press(key, false);
		public static void ReleaseKey(KeyCode key) => Input.Release(key);
		public static void TapKey(KeyCode key) => Input.Press(key, true);
		// The mouse moves by dx, dy: the mouse axes give it in the next frame.
		public static void MoveMouse(float dx, float dy) => Input.MoveMouse(dx, dy);

		// The scene's root objects, in the order they were made.
		public static GameObject[] RootObjects => s_Objects.FindAll(go => go.transform.parent == null).ToArray();

		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		internal static readonly List<Collider> s_Colliders = new List<Collider>();
		internal static readonly List<Rigidbody> s_Bodies = new List<Rigidbody>();
		internal static readonly List<Animator> s_Animators = new List<Animator>();
		static readonly List<(Object obj, double time)> s_DestroyQueue = new List<(Object, double)>();
		static readonly List<AsyncOperation> s_LoadOps = new List<AsyncOperation>();
		static string s_PendingScene;
		static bool s_Building;
		static int s_NextId;
		static Dictionary<string, Type> s_Types;

		// One frame: input, clock, Start, fixed steps (FixedUpdate, physics), Update, coroutines, the animators, LateUpdate,
		// end-of-frame coroutines, then the due Destroys and a scene load asked for during the frame.
		public static void RunFrame()
		{
			Input.BeginFrame();
			Time.frameCount++;
			Time.s_UnscaledDeltaTime = FrameTime;
			Time.s_DeltaTime = FrameTime * Time.timeScale;
			Time.s_Unscaled += FrameTime;
			Time.s_Time += Time.s_DeltaTime;
			RunStarts();
			while (Time.fixedDeltaTime > 0f && Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time + 1e-6)
			{
				Time.s_FixedTime += Time.fixedDeltaTime;
				Time.s_InFixedStep = true;
				try
				{
					Broadcast("FixedUpdate");
					Physics.Step(Time.fixedDeltaTime);
					Coroutine.Resume(Coroutine.Wait.Fixed);
				}
				finally { Time.s_InFixedStep = false; }
			}
			Broadcast("Update");
			Coroutine.Resume(Coroutine.Wait.Frame);
			Animator.AnimateAll(Time.s_DeltaTime);
			Broadcast("LateUpdate");
			Coroutine.Resume(Coroutine.Wait.EndOfFrame);
			foreach (var (obj, time) in s_DestroyQueue.ToArray())
				if (time <= Time.s_Time + 1e-6)
				{
					s_DestroyQueue.Remove((obj, time));
					if (obj) DestroyNow(obj);
				}
			if (s_PendingScene != null) LoadScene(s_PendingScene);
		}

		// Loads a scene now: every root object not kept by DontDestroyOnLoad is destroyed, then SceneBuilder makes the
		// new one; Awake and OnEnable run once all of its objects exist.
		public static void LoadScene(string name)
		{
			s_PendingScene = null;
			foreach (GameObject root in RootObjects)
				if (!root.m_DontDestroy) DestroyNow(root);
			Application.loadedLevelName = name;
			if (SceneBuilder == null) Debug.LogError("No scene builder to load the scene " + name);
			else
			{
				s_Building = true;
				try { SceneBuilder(name); }
				finally { s_Building = false; }
				foreach (GameObject root in RootObjects) Refresh(root);
			}
			foreach (AsyncOperation op in s_LoadOps) op.isDone = true;
			s_LoadOps.Clear();
		}

		// Sends OnApplicationPause(paused) to every active script.
		public static void Pause(bool paused) => Broadcast("OnApplicationPause", paused, false);

		// Ends the run as Unity does: OnApplicationQuit to every active script, then everything is destroyed.
		public static void Quit()
		{
			Broadcast("OnApplicationQuit", null, false);
			foreach (GameObject root in RootObjects) DestroyNow(root);
		}

		internal static AsyncOperation RequestLoad(string name)
		{
			s_PendingScene = name;
			AsyncOperation op = new AsyncOperation();
			s_LoadOps.Add(op);
			return op;
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour b in s_Behaviours.ToArray())
				if (!b.m_Started && b.m_OnEnableCalled && !b.m_Destroyed)
				{
					b.m_Started = true;
					Messages.Call(b, "Start");
				}
		}

		// Calls the message on every started (or, for the application messages, every) enabled and active script.
		static void Broadcast(string message, object arg = null, bool startedOnly = true)
		{
			foreach (MonoBehaviour b in s_Behaviours.ToArray())
				if (b.m_OnEnableCalled && !b.m_Destroyed && (b.m_Started || !startedOnly)) Messages.Call(b, message, arg);
		}

		internal static void Register(GameObject go) => s_Objects.Add(go);

		internal static void Register(Component c)
		{
			c.m_Id = ++s_NextId;
			if (c is MonoBehaviour b) s_Behaviours.Add(b);
			else if (c is Collider col) s_Colliders.Add(col);
			else if (c is Rigidbody rb) s_Bodies.Add(rb);
			else if (c is Animator a) s_Animators.Add(a);
		}

		// Brings the scripts of an object and its children in line with their active and enabled state:
		// Awake on first activation, OnEnable/OnDisable on each change, coroutines stopped on deactivation.
		// Children come first: the game's windows use their child controls in their own Awake, set up by then in Unity.
		internal static void Refresh(GameObject go)
		{
			if (go.m_IsAsset || go.m_Destroyed || go.m_Dying || s_Building) return;
			foreach (Transform child in go.transform.m_Children.ToArray()) Refresh(child.gameObject);
			foreach (Component c in go.m_Components.ToArray()) Refresh(c);
		}

		internal static void Refresh(Component c)
		{
			if (!(c is MonoBehaviour b) || b.m_Destroyed || b.m_Dying || b.m_GameObject.m_IsAsset || b.m_GameObject.m_Dying || s_Building) return;
			bool active = b.m_GameObject.activeInHierarchy;
			if (active && !b.m_Awoken)
			{
				b.m_Awoken = true;
				Messages.Call(b, "Awake");
				if (b.m_Destroyed) return;
				active = b.m_GameObject.activeInHierarchy;
			}
			bool on = active && b.m_Enabled;
			if (on && !b.m_OnEnableCalled)
			{
				b.m_OnEnableCalled = true;
				Messages.Call(b, "OnEnable");
			}
			else if (!on && b.m_OnEnableCalled)
			{
				b.m_OnEnableCalled = false;
				Messages.Call(b, "OnDisable");
			}
			if (!active) b.StopAllCoroutines();
		}

		internal static void ScheduleDestroy(Object obj, float delay) => s_DestroyQueue.Add((obj, Time.s_Time + Math.Max(delay, 0f)));

		// Destroys now: OnDisable and OnDestroy on the scripts, then the object (and its children) reads as null.
		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed || obj.m_Dying) return;
			if (obj is GameObject go)
			{
				if (go.m_IsAsset) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
				List<GameObject> tree = new List<GameObject>();
				Collect(go, tree);
				foreach (GameObject g in tree) g.m_Dying = true;
				foreach (GameObject g in tree)
					foreach (Component c in g.m_Components.ToArray()) Ending(c);
				go.transform.m_Parent?.m_Children.Remove(go.transform);
				go.transform.m_Parent = null;
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.m_Components) Forget(c);
					s_Objects.Remove(g);
					g.m_Destroyed = true;
				}
			}
			else if (obj is Transform) Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
			else if (obj is Component c)
			{
				Ending(c);
				c.m_GameObject.m_Components.Remove(c);
				Forget(c);
			}
			else obj.m_Destroyed = true;
		}

		static void Collect(GameObject go, List<GameObject> tree)
		{
			tree.Add(go);
			foreach (Transform child in go.transform.m_Children) Collect(child.gameObject, tree);
		}

		static void Ending(Component c)
		{
			if (!(c is MonoBehaviour b) || b.m_Destroyed || b.m_Dying) return;
			b.m_Dying = true;
			if (b.m_OnEnableCalled)
			{
				b.m_OnEnableCalled = false;
				Messages.Call(b, "OnDisable");
			}
			if (b.m_Awoken) Messages.Call(b, "OnDestroy");
			b.StopAllCoroutines();
		}

		static void Forget(Component c)
		{
			if (c is MonoBehaviour b) s_Behaviours.Remove(b);
			else if (c is Collider col) s_Colliders.Remove(col);
			else if (c is Rigidbody rb) s_Bodies.Remove(rb);
			else if (c is Animator a) s_Animators.Remove(a);
			c.m_Destroyed = true;
		}

		// The active scene objects (or their components) of a type, in the order they were made.
		internal static IEnumerable<Object> FindObjects(Type type)
		{
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (go.m_Destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go.m_Components.ToArray())
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		// A type by its full or short name, from the game's Assembly-CSharp, UnityEngine and the other loaded assemblies.
		internal static Type FindType(string name)
		{
			if (s_Types == null)
			{
				s_Types = new Dictionary<string, Type>();
				try { Assembly.Load("Assembly-CSharp"); } catch (IOException) { }
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					if (a != typeof(Object).Assembly && a.GetName().Name != "Assembly-CSharp") continue;
					Type[] types;
					try { types = a.GetTypes(); }
					catch (ReflectionTypeLoadException ex) { types = Array.FindAll(ex.Types, t => t != null); }
					foreach (Type t in types)
					{
						s_Types[t.FullName] = t;
						s_Types.TryAdd(t.Name, t);
					}
				}
			}
			return s_Types.TryGetValue(name, out Type found) ? found : null;
		}
	}
}
