/*
 * Base for the custom UI controls. On Awake it registers itself with UICamera as the event
 * listener for its game object, and on OnDestroy it removes that registration. Press, click, drag
 * and drop callbacks arrive through virtual handlers that subclasses override. It tracks
 * visibility, phase and input blocking, raising the onVisibilityChange and onInputBlockingChanged
 * hooks. It also lazily caches its game object, transform and colliders. Subclasses overriding
 * Awake or OnDestroy must call the base versions to keep registration and removal paired.
 */
using UnityEngine;
using System;

public class UIControl : UIWidgetContainer, IEventsListener
{
	[HideInInspector]
	[SerializeField]
	protected int curPhase = 0;
	[SerializeField][HideInInspector]
	protected bool bVisible = true;
    private BoxCollider boxCollision3D = null;
	private BoxCollider2D boxCollision = null;
	private PolygonCollider2D polygonCollision = null;
	/// <summary>
	/// Lets PolygonCollision call GetComponent only once; a missing polygon collider then stays
	/// null without further lookups, unlike the box colliders.
	/// </summary>
	private bool bCheckPolygonCollision = true;
	private IEventsListener dragAndDropEventsListener = null;
	private bool bBlockedInput = false;
	private GameObject cachedGameObject;
	private Transform cachedTransform;
	public System.Action OnClicked;
	public System.Action OnBecameInvisible;

	/// <summary>
	/// Gets or sets a value indicating whether this UIControl is disabled.
	/// </summary>
	/// <value><c>true</c> if disabled; otherwise, <c>false</c>.</value>
	public virtual bool IsDisabled { get; set; }

	public virtual bool IsClickable { get; set; }

	/// <summary>
	/// Gets or sets a value indicating whether this UIControl is visible.
	/// </summary>
	/// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
	public virtual bool Visible
	{
		get
		{
			return bVisible;
		}

		set
		{
			bVisible = value;
			onVisibilityChange();
		}
	}
	
	/// <summary>
	/// Gets the depth of the current control. This method is needed for mouse and array checking : GetComponentInChildren<UISprite>().depth does not work properly.
	/// </summary>
	/// <value>The depth.</value>
	public virtual int Depth
	{
		get
		{
			return 0;
		}
	}

    public IEventsListener DragAndDropEventsListener
    {
        get
        {
            // Falls back to the control itself when no other listener is set, so the getter never
            // returns null.
            if (dragAndDropEventsListener == null)
            {
                dragAndDropEventsListener = this;
            }

            return dragAndDropEventsListener;
        }

        set
        {
            dragAndDropEventsListener = value;
        }
    }

	public virtual int Phase
	{
		get
		{
			return curPhase;
		}

		set
		{
			if (curPhase != value)
			{
				curPhase = value;
			}
		}
	}

	public GameObject CachedGameObject { get { if (cachedGameObject == null) cachedGameObject = gameObject; return cachedGameObject; } }

	public Transform CachedTransform { get { if (cachedTransform == null) cachedTransform = transform; return cachedTransform; } }

    public BoxCollider BoxCollision3D
    {
        get
        {
            if (boxCollision3D == null)
            {
                boxCollision3D = GetComponent<BoxCollider>();
            }

            return boxCollision3D;
        }
    }

    public BoxCollider2D BoxCollision
	{
		get
		{
			// Cached after the first non-null result; while no collider is found, every access
			// queries again.
			if (boxCollision == null)
			{
				boxCollision = GetComponent<BoxCollider2D>();
			}
			
			return boxCollision;
		}
	}

	public PolygonCollider2D PolygonCollision
	{
		get
		{
			if (bCheckPolygonCollision)
			{
				polygonCollision = GetComponent<PolygonCollider2D>();
				bCheckPolygonCollision = false;
			}

			return polygonCollision;
		}
	}

	public bool IsInputBlocked 
	{ 
		get
		{
			return bBlockedInput;
		}

		set
		{
			if (bBlockedInput != value)
			{
				bBlockedInput = value;
				onInputBlockingChanged();
			}
		}
	}

    protected virtual void Awake()
	{
		// Register for object events.
        UICamera.RegisterEventListener(CachedGameObject, this);

		IsClickable = true;
	}

    protected virtual void OnDestroy()
    {
        UICamera.RemoveEventListener(CachedGameObject);
    }

	protected virtual void onVisibilityChange()
	{
		// The base Visible setter calls this on every assignment, so setting false twice raises
		// OnBecameInvisible twice; UICollectible's override only calls it on a real change.
		if (OnBecameInvisible != null && Visible == false)
		{
			OnBecameInvisible();
		}
	}

	protected virtual void onInputBlockingChanged()
	{ 
	}

	public virtual int GetLabelsCount()
	{
		return 0;
	}

	public virtual string GetPhaseDescription(int phase)
	{
		return null;
	}

    //
    // Event handlers.
    // 
    public virtual void onPress ( bool bPressed )
	{}

	public virtual void onClick()
    {
        // Only the left mouse button counts as a click; other keys are ignored.
        if (UICamera.currentKey != KeyCode.Mouse0)
        {
            return;
        }

        if (OnClicked != null)
        {
			OnClicked();
        }
    }

    public virtual void onDoubleClick()
    {}
    
    public virtual void onDrag(GameObject draggedObject, Vector2 delta)
    {}

    public virtual void onDrop(GameObject draggedObject)
    {
	   	// By default a drop onto this control is not accepted: a global DND_CANCEL event is raised
	   	// with no payload.
	   	UICamera.ProcessGlobalEvent(UICamera.UIEventType.DND_CANCEL, null, null);
    }

    public virtual void onPressUpWhenBlocked()
	{}
}
