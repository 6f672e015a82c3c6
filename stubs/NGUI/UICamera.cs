// Stands in for NGUI: UICamera, which delivers the interface's input events: the host's clicks, and the left mouse
// button's press, drags and release.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum UIEventType { ON_PRESS, ON_CLICK, ON_DOUBLE_CLICK, ON_DRAG, ON_DROP, ON_SCROLL, DND_CANCEL }

	public class MouseOrTouch
	{
		public GameObject current;
	}

	// The interface's cameras, registered while enabled.
	public static BetterList<UICamera> list = new BetterList<UICamera>();

	public static KeyCode currentKey;
	public static MouseOrTouch currentTouch;
	public static int currentTouchID = -1;
	public static GameObject hoveredObject;
	public static Vector2 lastTouchPosition;

	// The game's additions: input on this object counts as input on no object;
	// whether several touches may act at once; the callback for a change of the screen's size.
	public static GameObject CustomInputIgnoredGameObject;
	public static bool IsMultiTouchAllowed = true;
	public static Action onScreenResize;

	static readonly Dictionary<GameObject, IEventsListener> listeners = new Dictionary<GameObject, IEventsListener>(ReferenceEqualityComparer.Instance);
	static readonly List<Action<UIEventType, GameObject, object>> globalCallbacks = new List<Action<UIEventType, GameObject, object>>();

	// Screen pixels for one unit of the mouse axes (Unity's mouse axes give the mouse's move in pixels times 0.1).
	const float PixelsPerMouseUnit = 10f;

	// What the held left button pressed, until its release.
	static GameObject pressed;

	int screenWidth, screenHeight;

	public GameObject CachedGameObject => gameObject;

	public static Camera mainCamera => list.size > 0 ? list[0].GetComponent<Camera>() : null;

	void OnEnable()
	{
		list.Add(this);
		screenWidth = Screen.width;
		screenHeight = Screen.height;
	}

	void OnDisable()
	{
		list.Remove(this);
	}

	void Update()
	{
		if (list[0] != this) return;
		processMouse();
		if (Screen.width == screenWidth && Screen.height == screenHeight) return;
		screenWidth = Screen.width;
		screenHeight = Screen.height;
		if (onScreenResize != null) onScreenResize();
	}

	// The game's additions: each object's listener, and the callbacks that see every event.
	public static void RegisterEventListener(GameObject go, IEventsListener listener) => listeners[go] = listener;

	public static void RemoveEventListener(GameObject go) => listeners.Remove(go);

	public static void RegisterGlobalEventCallback(Action<UIEventType, GameObject, object> callback) => globalCallbacks.Add(callback);

	public static void RemoveGlobalEventCallback(Action<UIEventType, GameObject, object> callback) => globalCallbacks.Remove(callback);

	public static void ProcessGlobalEvent(UIEventType eventType, GameObject go, object data)
	{
		foreach (Action<UIEventType, GameObject, object> callback in globalCallbacks.ToArray()) callback(eventType, go, data);
	}

	// The host's entry point: a left click on an object (null: on no object): press, release, click. A click that no
	// player's click could reach (see canBeHit) falls on no object; false then.
	public static bool Click(GameObject go)
	{
		bool reached = go == null || canBeHit(go);
		go = touch(reached ? go : null);
		press(go, true);
		press(go, false);
		ProcessGlobalEvent(UIEventType.ON_CLICK, go, null);
		IEventsListener listener = listenerOf(go);
		if (listener != null && !listener.IsInputBlocked) listener.onClick();
		return reached;
	}

	// Whether a player's click can reach the object: it is active, and its collider is enabled and has a size.
	static bool canBeHit(GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return false;
		Collider2D collider2D = go.GetComponent<Collider2D>();
		if (collider2D != null) return collider2D.enabled && (!(collider2D is BoxCollider2D box2D) || (box2D.size.x > 0f && box2D.size.y > 0f));
		Collider collider = go.GetComponent<Collider>();
		return collider != null && collider.enabled && (!(collider is BoxCollider box) || (box.size.x > 0f && box.size.y > 0f));
	}

	// The left mouse button: its press on what is under the pointer (the object that the last click reached, while a
	// click can reach it), its drags to the pressed object as the mouse moves, and its release.
	static void processMouse()
	{
		if (Input.GetMouseButtonDown(0)) press(pressed = touch(canBeHit(hoveredObject) ? hoveredObject : null), true);
		Vector2 delta = new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y")) * PixelsPerMouseUnit;
		if (Input.GetMouseButton(0) && delta != Vector2.zero)
		{
			currentKey = KeyCode.Mouse0;
			lastTouchPosition += delta;
			ProcessGlobalEvent(UIEventType.ON_DRAG, pressed, delta);
			IEventsListener listener = listenerOf(pressed);
			if (listener != null && !listener.IsInputBlocked) listener.DragAndDropEventsListener.onDrag(pressed, delta);
		}
		if (Input.GetMouseButtonUp(0))
		{
			currentKey = KeyCode.Mouse0;
			press(pressed, false);
			pressed = null;
		}
	}

	// A new touch of the left button on the object, at the object's place on the screen.
	static GameObject touch(GameObject go)
	{
		if (go == CustomInputIgnoredGameObject) go = null;
		currentKey = KeyCode.Mouse0;
		currentTouchID = -1;
		currentTouch = new MouseOrTouch { current = go };
		hoveredObject = go;
		lastTouchPosition = screenPosition(go);
		return go;
	}

	static void press(GameObject go, bool pressed)
	{
		ProcessGlobalEvent(UIEventType.ON_PRESS, go, pressed);
		IEventsListener listener = listenerOf(go);
		if (listener != null)
		{
			if (!listener.IsInputBlocked) listener.onPress(pressed);
			else if (!pressed) listener.onPressUpWhenBlocked();
		}
		UIScrollBar bar = go != null ? go.GetComponent<UIScrollBar>() : null;
		if (bar != null) bar.OnPress(pressed);
	}

	static IEventsListener listenerOf(GameObject go)
	{
		if (go == null) return null;
		IEventsListener listener;
		return listeners.TryGetValue(go, out listener) ? listener : go.GetComponent<IEventsListener>();
	}

	// Where an object is on the screen, in pixels from the bottom left (the screen's centre for no object).
	static Vector2 screenPosition(GameObject go)
	{
		Vector2 centre = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
		if (go == null || UIRoot.Root == null) return centre;
		Vector3 p = UIRoot.Root.transform.InverseTransformPoint(go.transform.position);
		return centre + new Vector2(p.x, p.y) * UIRoot.LogicalMultiplier;
	}
}
