using UnityEngine;

/// <summary>
/// Base class for constructions (Campfire or Anvil)
/// </summary>
public abstract class Construction : CachedMonoBehaviour, IInteractiveEntity
{
	public bool AllowOutline = true;
	public float InteractionButtonHeightOffset = 1.0f;
	[System.NonSerialized]
	[HideInInspector]
	public bool IsVisibleByPlayer;

	// item ID of construction ('-1' if no ID is assigned)
	[System.NonSerialized]
	[HideInInspector]
	public int ItemID = -1;

	[System.NonSerialized]
	[HideInInspector]
	public string PrefabName = string.Empty;

	/// <summary>
	/// It's true to show icon anywhere on a map
	/// It's false to show icon only when player is at the same ground
	/// </summary>
	[System.NonSerialized]
	[HideInInspector]
	public bool IsPlacedManually;

	[System.NonSerialized]
	[HideInInspector]
	public float SquareDistanceToPlayer = float.MaxValue;

	/// <summary>
	/// A construction placed in the scene with this ID and no ItemID initializes itself from the
	/// shop item in Start.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	public int ManualConstructionItemID = -1;

	private float defaultOutlineWidth = 0.003f;
	protected MaterialPropertyBlock propertyBlock;
	protected FPSPlayer fpsPlayer;
	protected Transform playerTransform;
	protected float halfPlayerCollisionHeight;

	[HideInInspector]
	[SerializeField]
	public MeshRenderer meshRenderer;

	protected float nextVisibilityCheckTime;

	// Used for caching
	private static int shaderOutlinePropertyID = -1;

	public virtual RecipeData.Types GetConstructionType()
	{
		return RecipeData.Types.DEFAULT;
	}

	/// <summary>
	/// Returns time to live of construction in seconds
	/// </summary>
	public virtual float GetTTL()
	{
		return -1.0f;
	}

	public Vector3 GetPosition()
	{
		return CachedTransform.position;
	}

	public float GetInteractionButtonHeightOffset()
	{
		return InteractionButtonHeightOffset;
	}

	protected virtual void Awake()
	{
		if (shaderOutlinePropertyID == -1)
		{
			shaderOutlinePropertyID = Shader.PropertyToID("_Outline");
		}

		if (AllowOutline)
		{
			propertyBlock = new MaterialPropertyBlock();
		}

		if (meshRenderer == null)
		{
			meshRenderer = GetComponent<MeshRenderer>();
			if (meshRenderer == null)
			{
				meshRenderer = GetComponentInChildren<MeshRenderer>();
			}
		}

		if (AllowOutline)
		{
			// With AllowOutline, a MeshRenderer with a shared material is required on this object
			// or a child.
			defaultOutlineWidth = meshRenderer.sharedMaterial.GetFloat(shaderOutlinePropertyID);
		}
	}

	protected virtual void Start()
	{
		fpsPlayer = FPSPlayer.Instance;
		playerTransform = fpsPlayer.CachedTransform;
		halfPlayerCollisionHeight = fpsPlayer.Collision.bounds.size.y * 0.5f;

		// Only unassigned constructions with a manual ID are initialized. Loaded ones set
		// ManualConstructionItemID to -1.
		if (ItemID == -1 && ManualConstructionItemID != -1)
		{
			// attempt to initialize automatically
			Item item = ShopsManager.S.GetAnyShopItem(ManualConstructionItemID);
			if (item != null)
			{
				Initialize(item);
				IsPlacedManually = true;

				OnPlacedManually();
			}
			else
			{
				Debug.LogError("Manually placed construction " + CachedGameObject.name + " can't be initialized - invalid item ID!");
			}
		}
	}

	protected virtual void OnPlacedManually()
	{
	}

	protected virtual void OnUpdate(float sqrDistanceToPlayer)
	{
	}

	protected virtual void Update()
	{
		// do visibility update only once per 0.1 second
		if (Time.time >= nextVisibilityCheckTime)
		{
			// only check horizontal distance
			Vector3 position = CachedTransform.position;
			// Height differences up to half the player's collider height are ignored. Example:
			// with a collider 2 units tall, steps within 1 unit count as level.
			if (Mathf.Abs(playerTransform.position.y - position.y) <= halfPlayerCollisionHeight)
			{
				// don't account height difference at all if it's not significant (f.e. stays on stairs or hills)
				position.y = playerTransform.position.y;
			}
			SquareDistanceToPlayer = (position - playerTransform.position).sqrMagnitude;

			if (AllowOutline)
			{
				// fade outline width according to distance
				float curOutlineWidth = 0.0f;
				if (SquareDistanceToPlayer <= GameSettings.S.SqrMaxOutlineVisibilityDistance)
				{
					curOutlineWidth = defaultOutlineWidth;
				}
				else if (SquareDistanceToPlayer <= GameSettings.S.SqrTotalOutlineVisibilityDistance)
				{
					// The width falls off linearly in squared distance. Example: with max 100 and
					// total 400, a squared distance of 250 gives half width.
					curOutlineWidth = defaultOutlineWidth * (1.0f - (SquareDistanceToPlayer - GameSettings.S.SqrMaxOutlineVisibilityDistance) / (GameSettings.S.SqrTotalOutlineVisibilityDistance - GameSettings.S.SqrMaxOutlineVisibilityDistance));
				}
				// The property block overrides the width for this renderer only, leaving the
				// shared material untouched.
				propertyBlock.Clear();
				propertyBlock.SetFloat(shaderOutlinePropertyID, curOutlineWidth);
				meshRenderer.SetPropertyBlock(propertyBlock);
			}

			// Runs before the visibility raycast, so subclasses see the previous check's
			// IsVisibleByPlayer.
			OnUpdate(SquareDistanceToPlayer);

			// update visibility by raycasting towards player
			if (SquareDistanceToPlayer <= 100.0f)
			{
				RaycastHit hitInfo;
				LayerMask layerMask = (1 << 10) | (1 << 11);
				Vector3 position2 = CachedTransform.position + Vector3.up * 0.5f;
				Vector3 playerPosition = playerTransform.position;
				playerPosition.y = position2.y;
				// The construction is visible only when the first thing hit on layers 10 or 11 is
				// the player's collider.
				IsVisibleByPlayer = Physics.Raycast(position2, playerTransform.position - position2, out hitInfo, 10.0f, layerMask.value) && hitInfo.collider == fpsPlayer.Collision;
			}
			else
			{
				IsVisibleByPlayer = false;
			}

			nextVisibilityCheckTime = Time.time + 0.1f;
		}
	}

	public abstract void Initialize(Item item);
}
