/*
 * Hosts a list's input area and forwards its events to an IListViewOwner, which does the actual
 * list work. Awake subscribes to the camera's global UI events and to the optional scroll bar, and
 * OnDestroy unsubscribes from both. Each frame Update ticks the owner while it is visible. Global
 * drag, press and scroll events are passed on only when they hit this object, a child or a
 * grandchild.
 */
using UnityEngine;
using System.Collections;

public class UIListView : CachedMonoBehaviour
{
	public GameObject	ItemPrefab;
	public Material[]	ItemMaterials;
	public int			Rows = 1;
	public bool			VerticalMode;
	public UIScrollBar	ScrollBar;
	public int			ScrollingAccelerationMultiplier = 1;
	public float		ScrollingSpeedMultiplier = 1.0f;
	public UICustomButton[] ScrollButtons = new UICustomButton[2];

	private Vector2		boxColliderSize = Vector2.zero;
	private bool		bVisible = true;

	private UIPanel		panel;
	private BoxCollider2D boxCollision;

	public IListViewOwner	Owner {get;set;}

	public UIPanel		Panel
	{
		get
		{
			if (panel == null) panel = GetComponent<UIPanel>();
			return panel;
		}
	}

	/// <summary>
	/// Hiding stores the collider size and shrinks the collider to zero so the area stops catching
	/// input; showing restores the stored size. Since bVisible starts true, the first hide is what
	/// records the size.
	/// </summary>
	public bool Visible 
	{ 
		set 
		{ 
			if (bVisible != value)
			{
				bVisible = value;
				if (!bVisible)
				{
					boxColliderSize	= BoxCollision.size;
				}

				BoxCollision.size = (bVisible) ? boxColliderSize : Vector2.zero;
			}
		} 
	}

	/// <summary>
	/// Lazily finds the BoxCollider2D, adding a trigger one if the object has none.
	/// </summary>
	public BoxCollider2D BoxCollision
	{
		get
		{
			if (boxCollision == null) 
			{
				boxCollision = GetComponent<BoxCollider2D>();
				if (boxCollision == null)
				{
					boxCollision = CachedGameObject.AddComponent<BoxCollider2D>();
					boxCollision.isTrigger = true;
				}
			}
			return boxCollision;
		}
	}

	private void Awake()
	{
		UICamera.RegisterGlobalEventCallback(onGlobalEvent);
		if (ScrollBar != null)
		{
			ScrollBar.onPressedAction += onScrollBarPressed;
		}
	}

	private void OnDestroy()
	{
		UICamera.RemoveGlobalEventCallback(onGlobalEvent);
		if (ScrollBar != null)
		{
			ScrollBar.onPressedAction -= onScrollBarPressed;
		}
	}

	private void Update()
	{
		if (Owner !=  null && Owner.Visible)
		{
			Owner.Tick();
		}
	}

	private void onScrollBarPressed(bool bPressed)
	{
		if (Owner != null && Owner.Visible)
		{
			Owner.onScrollBarPressed(bPressed);
		}
	}

	private void onGlobalEvent(UICamera.UIEventType eventType, GameObject go, object data)
	{
		// Lets through only left-mouse events, or scroll events whatever the key.
		if (UICamera.currentKey != KeyCode.Mouse0 &&
			eventType != UICamera.UIEventType.ON_SCROLL) return;

		if (Owner == null || !Owner.Visible || go == null) return;

		if (go == CachedGameObject || 
			go.transform.parent == CachedTransform ||
			(go.transform.parent != null && go.transform.parent.parent == CachedTransform))
		{
			switch (eventType)
			{
				// The payload type depends on the event: a Vector2 for drag, the pressed flag for
				// press and a float amount for scroll; other event types are ignored.
				case UICamera.UIEventType.ON_DRAG : Owner.onDrag(go, (Vector2)data); break;
				case UICamera.UIEventType.ON_PRESS : Owner.onPress((bool)data); break;
				case UICamera.UIEventType.ON_SCROLL : Owner.onScroll((float)data); break;
			}
		}
	}
}
