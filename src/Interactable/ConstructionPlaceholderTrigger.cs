/*
 * Drives a placeholder object in the world for a construction in progress or awaiting placement.
 * Each frame it fades an outline by player distance and competes to become the nearest placeholder
 * the player can interact with. It also lets one placeholder at a time be dragged by mouse and
 * checks whether the dragged spot is valid. Static fields tie all instances together:
 * AllPlaceholders (capped by CheckPlaceholders), LastPlacedPlaceholder, NearestPlaceholder and the
 * ManuallyPlaced* group describing the single dragged placeholder. Save and Load write and read a
 * versioned binary record, and Load sets bLoaded before Start runs so a restored placeholder keeps
 * its saved id.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class ConstructionPlaceholderTrigger : CachedMonoBehaviour, IInteractiveEntity
{

	 public const bool AllowConstructionWindow = false;

    #region Const fields
    /// <summary>
    /// Upper bound on AllPlaceholders; once exceeded, CheckPlaceholders destroys the oldest
    /// placeholders that hold no items and were not created for a manual recipe.
    /// </summary>
    public const int MaxPlaceholdersAmount = 10;
    #endregion

    #region Static media
    /// <summary>
    /// When true, every newly started placeholder without a manual recipe becomes the dragged one,
    /// not only turrets and construction blocks.
    /// </summary>
    public static bool UseManualPlaceholderPlacementMode = false;
    /// <summary>
    /// When true, dragging aligns the placeholder to the ground each move, and isValidPosition
    /// skips its slope and overlap checks.
    /// </summary>
    public static bool AllowManualPlaceholderPlacementModeAlignToGround = false;

    /// <summary>
    /// Every live placeholder in Start order, so index 0 is the oldest; CheckPlaceholders relies on
    /// this order when trimming.
    /// </summary>
    public static List<ConstructionPlaceholderTrigger> AllPlaceholders = new List<ConstructionPlaceholderTrigger>();
    /// <summary>
    /// Placeholder with the highest UniqueID among those not built from a manual recipe; HUD is
    /// told each time it changes.
    /// </summary>
    public static ConstructionPlaceholderTrigger LastPlacedPlaceholder = null;
    /// <summary>
    /// The single placeholder currently in manual placement; the other ManuallyPlaced* fields
    /// describe it and ResetDragging clears them together.
    /// </summary>
    public static ConstructionPlaceholderTrigger ManuallyPlacedPlaceholder = null;
    public static ConstructionBlockItem.ConstructionTypes ManuallyPlacedPlaceholderConstructionType = ConstructionBlockItem.ConstructionTypes.NONE;
    public static bool ManuallyPlacedPlaceholderPositionIsValid = false;
    /// <summary>
    /// Identifier of the input that started the drag, or -1 while nothing is being dragged; Moved
    /// and Ended phases only act for the matching identifier.
    /// </summary>
    public static int ManuallyPlacedPlaceholderTouchID = -1;
    /// <summary>
    /// Null when no position was recorded; Save writes the rotation only when this has a value.
    /// </summary>
    public static Vector3? ManuallyPlacedPlaceholderInitialValidPosition = null;
    public static Vector3 ManuallyPlacedPlaceholderInitialValidRotation = Vector3.zero;
    /// <summary>
    /// Closest placeholder for construction interaction
    /// </summary>
    public static ConstructionPlaceholderTrigger NearestPlaceholder = null;
    /// <summary>
    /// Square distance to <see cref="NearestPlaceholder"/>
    /// </summary>
    public static float NearestPlaceholderSquareDistance = 0;
    /// <summary>
    /// Shader property ids are shared statics resolved once by the first Awake, with -1 meaning not
    /// yet looked up.
    /// </summary>
    private static int shaderOutlinePropertyID = -1;
    private static int shaderMainColorProperyID = -1;
    /// <summary>
    /// Set by every Update and consumed by the first LateUpdate of the frame, so NearestPlaceholder
    /// is rebuilt from scratch once per frame.
    /// </summary>
    private static bool bResetNearestPlaceholder = false;
    /// <summary>
    /// Format number written first by Save; Load branches on it to read older records, so any
    /// change to the written layout needs a new number and a matching branch in Load.
    /// </summary>
    private static byte version = 4;
    #endregion

    #region Inspector media
    public float ProgressVisibilityDistance = 10f;
    public float ButtonVisibilityDistance = 5f;
    /// <summary>
    /// Squared once in Awake into sqrInteractionDistance, so changes made after Awake have no
    /// effect; the same holds for ButtonVisibilityDistance.
    /// </summary>
    public float InteractionDistance = 2f;
    public float HeightOffset = 1.5f;
    public float InteractionButtonHeightOffset = 1f;
    public float MinLinkedObjectsDistance = 0.1f;
    /// <summary>
    /// модификатор по высоте (вверх от выравниваемого объекта) для размера проверочной сферы на предмет коллизии обьекта с вредными слоями.
    /// коллизию не проверяем (и перетаскивать можно) до тех пор, пока не начался процесс строительства
    /// </summary>
    public float CollisionCheckModifier = 1f;
    /// <summary>
    /// When set, GetPosition reports this transform instead of the placeholder's own position.
    /// </summary>
    public Transform OptionalInteractionButtonPlaceholder;
    public Transform BeamLinks;
    public Transform FenceLinks;
    public Transform FoundationLinks;
    public Transform RoofLinks;
    public Transform WallLinks;
    #endregion

    #region NonSerialized but SerializeField'ed (SERIALIZABLE!) media
    [System.NonSerialized]
    [HideInInspector]
    public ConstructionPlaceholder Placeholder;
    [System.NonSerialized][HideInInspector]
	public string PrefabName = string.Empty;
	/// <summary>
	/// Default value is -1, that means it's not own player placeholder.
	/// Otherwise it has unique id for saving.
	/// </summary>
	[System.NonSerialized][HideInInspector]
	public long UniqueID = -1;
	#endregion

	#region Non-serializable fields
	/// <summary>
	/// -1 means an ordinary placeholder; a value of 0 or more makes Start build the construction
	/// for that recipe right away and excludes the placeholder from trimming and from
	/// LastPlacedPlaceholder.
	/// </summary>
	[HideInInspector]
	public int ManualPlaceholderRecipeID = -1;
    /// <summary>
    /// Square distance to player.
    /// </summary>
    [System.NonSerialized]
	[HideInInspector]
	public float SquareDistanceToPlayer = float.MaxValue;
	[System.NonSerialized]
	[HideInInspector]
	public Rigidbody TempRigidBody = null;
	/// <summary>
	/// Time at which TempRigidBody is removed by Update; 0 means no removal is pending, and while
	/// it is nonzero isValidPosition always fails.
	/// </summary>
	[System.NonSerialized]
	[HideInInspector]
	public float TempRigidbodyRemovalTime = 0;
	/// <summary>
	/// Used to load objects from saved file(progress)
	/// </summary>
	[System.NonSerialized]
	[HideInInspector]
	public bool BuildAutomatically = false;
    #endregion

    #region Private non-serializable fields
    /// <summary>
    /// True once the placeholder was set up either by Start or by Load, so Start's one-time
    /// registration and id assignment are skipped for restored placeholders.
    /// </summary>
    private bool bLoaded = false;
    private bool bValidAlignment = true;
    private bool bOpenConstructionWindow = false;
    private bool bPlayerIsNear = false;
    private float sqrButtonVisibilityDistance;
    private float sqrInteractionDistance;
    /// <summary>
    /// Visibility, outline and distance work in LateUpdate runs at most every 0.1 seconds; setting
    /// this to 0 forces it on the next LateUpdate.
    /// </summary>
    private float nextVisibilityCheckTime;
    private float defaultOutlineWidth = 0.003f;
	private Color defaultPlaceholderColor = Color.white;
	/// <summary>
	/// Horizontal offset from the grab point to the object's pivot, kept constant during a drag so
	/// the object does not jump under the pointer.
	/// </summary>
	private Vector3 draggingOffset = Vector3.zero;

	private MaterialPropertyBlock propertyBlock;
    private MeshRenderer meshRenderer;
    private Collider collision;
    private ThreeDimensionalButton button;
    private ThreeDimensionalLabel titleLabel;
#endregion

    #region Methods
    public Vector3 GetPosition()
    {
        if (OptionalInteractionButtonPlaceholder != null)
            return OptionalInteractionButtonPlaceholder.position;

        return CachedTransform.position;
    }

    public float GetInteractionButtonHeightOffset()
    {
        return InteractionButtonHeightOffset;
    }

    public bool Is3DWidgetVisible()
    {
        return bPlayerIsNear;
    }

    public bool ShouldLabelBeVisible()
    {
        // Reads Placeholder without a null check, so Placeholder must be assigned before this is
        // called.
        return !Placeholder.IsConstructionInProgress() && !Placeholder.IsCraftPaused && SquareDistanceToPlayer <= this.sqrInteractionDistance;
    }

    public bool IsLabelVisible()
    {
        return this.titleLabel != null;
    }

	/// <summary>
	/// Returns the child container of link points for the given block type, or null for any other
	/// type such as NONE, so callers must handle null.
	/// </summary>
	public Transform GetLinks(ConstructionBlockItem.ConstructionTypes blockType)
	{
		Transform linksContainer = null;
		switch (blockType)
		{
			case ConstructionBlockItem.ConstructionTypes.BEAM: linksContainer = BeamLinks; break;
			case ConstructionBlockItem.ConstructionTypes.FENCE: linksContainer = FenceLinks; break;
			case ConstructionBlockItem.ConstructionTypes.FOUNDATION: linksContainer = FoundationLinks; break;
		case ConstructionBlockItem.ConstructionTypes.ROOF: linksContainer = RoofLinks; break;
			case ConstructionBlockItem.ConstructionTypes.WALL: linksContainer = WallLinks; break;
		}
		return linksContainer;
	}

	/// <summary>
	/// Returns all drag-related statics to their idle values; OnDestroy calls it when the dragged
	/// placeholder goes away.
	/// </summary>
	public static void ResetDragging()
	{
		ManuallyPlacedPlaceholder = null;
		ManuallyPlacedPlaceholderTouchID = -1;
		ManuallyPlacedPlaceholderPositionIsValid = false;
		ManuallyPlacedPlaceholderInitialValidPosition = null;
		ManuallyPlacedPlaceholderInitialValidRotation = Vector3.zero;
		ManuallyPlacedPlaceholderConstructionType = ConstructionBlockItem.ConstructionTypes.NONE;
	}

	#region Private methods
	static void CheckPlaceholders()
    {
        // Loops only while the list is over the cap and never reaches the last element, the newest
        // placeholder. For example, with 12 entries the first two that are empty and not manual
        // are removed, and the loop then stops because the count is back to 10.
        for(int i=0;AllPlaceholders.Count>MaxPlaceholdersAmount && i<AllPlaceholders.Count-1;i++)
        {
            ConstructionPlaceholderTrigger pl = AllPlaceholders[i];
            // Only placeholders with an assigned Placeholder holding zero items and no manual
            // recipe are eligible for removal.
            if (pl.Placeholder != null && pl.Placeholder.ItemsCount == 0 && pl.ManualPlaceholderRecipeID == -1)
            {
                GameObject.Destroy(pl.CachedGameObject);
                // Removed from the list right away because Destroy takes effect later in the
                // frame; the later OnDestroy Remove then finds nothing to remove, and i-- keeps
                // the next entry from being skipped.
                AllPlaceholders.RemoveAt(i);
                i--;
            }
        }
    }

    #region Overrides
    private void Awake()
    {
		if(shaderOutlinePropertyID == -1)
			shaderOutlinePropertyID = Shader.PropertyToID("_Outline");
		if (shaderMainColorProperyID == -1)
			shaderMainColorProperyID = Shader.PropertyToID("_Color");

		this.propertyBlock = new MaterialPropertyBlock();
        this.meshRenderer = GetComponent<MeshRenderer>();
		this.collision = GetComponent<Collider>();
        // Falls back to a child renderer; if neither exists, reading sharedMaterial below throws.
        if(meshRenderer == null)
        {
            this.meshRenderer = GetComponentInChildren<MeshRenderer>();
        }
        // The material's own outline width and color are the baseline that LateUpdate and
        // ValidatePlacementPosition restore through the property block.
        this.defaultOutlineWidth = meshRenderer.sharedMaterial.GetFloat(shaderOutlinePropertyID);
		this.defaultPlaceholderColor = meshRenderer.sharedMaterial.GetColor(shaderMainColorProperyID);
        // Squared thresholds let distance checks compare against sqrMagnitude without a square
        // root.
        this.sqrButtonVisibilityDistance = ButtonVisibilityDistance * ButtonVisibilityDistance;
        this.sqrInteractionDistance = InteractionDistance * InteractionDistance;
	}

	private void Start()
    {
        // Skipped for placeholders restored by Load, which already carry their UniqueID and
        // manual-drag state.
        if (!bLoaded)
        {
            Item item = (Placeholder != null) ? ShopsManager.S.GetAnyShopItem(Placeholder.Recipe.ResultingItemID) : null;
            // A placeholder enters manual placement when it has no manual recipe and either manual
            // mode is forced or its resulting item is a turret or construction block.
            if (this.ManualPlaceholderRecipeID == -1 && (UseManualPlaceholderPlacementMode || (item != null && (item.Type == Item.Types.TURRET || item.Type == Item.Types.CONSTRUCTION_BLOCK))))
            {
                ManuallyPlacedPlaceholder = this;
                if (item != null && item.Type == Item.Types.CONSTRUCTION_BLOCK)
                {
                    ConstructionBlockItem cbi = (ConstructionBlockItem)item;
                    ManuallyPlacedPlaceholderConstructionType = cbi.ConstructionType;
                }
                else
                    ManuallyPlacedPlaceholderConstructionType = ConstructionBlockItem.ConstructionTypes.NONE;
                // Validates immediately so the initial valid or invalid tint is correct before the
                // first drag.
                ValidatePlacementPosition();
                PlaceholderPlacementController.AddToScene();
            }
            GameClient.player.RegisterSpecialObject(this.CachedGameObject, SpecialObjectType.Placeholder);
            this.bLoaded = true;

            // A placeholder created for a manual recipe starts building right away and gets no
            // UniqueID, so it stays at -1 and never becomes LastPlacedPlaceholder.
            if (ManualPlaceholderRecipeID >= 0)
            {
                RecipeData rec = RecipesManager.S[ManualPlaceholderRecipeID];
                if (rec != null)
                {
                    Item item2 = ShopsManager.S.GetAnyShopItem(rec.ResultingItemID);
                    GameClient.player.BuildConstructionPlaceholder(item2, rec, CachedGameObject, false);
                }
            }
            else
            {
                // New ids come from player data, so a later placeholder is expected to get a
                // larger id; that ordering is what the LastPlacedPlaceholder comparison relies on.
                UniqueID = GameClient.player.PlayerData.GetNextPlaceholdeTriggerUniqueIdentifier();

                if (LastPlacedPlaceholder == null || this.UniqueID > LastPlacedPlaceholder.UniqueID)
                {
                    LastPlacedPlaceholder = this;
                    HUD.OnLastPlacedPlaceholderChanged();
                }
            }
        }
        // Runs for restored placeholders too, so loading also enforces the placeholder cap.
        AllPlaceholders.Add(this);
        CheckPlaceholders();
        if (BuildAutomatically && HUD.Instance != null)
            HUD.Instance.BuildPlaceholder(this);
    }

    void Update()
    {
		if (ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholder == this) {
			// Mouse input stands in for touch only when no touches are active, and feeds the same
			// handler with Began, Moved and Ended phases.
			if (CustomInput.touchCount == 0) {
				if (CustomInput.GetMouseButtonDown(0)) {
					this.HandleDraggingTouch (MaxPlaceholdersAmount, CustomInput.mousePosition, TouchPhase.Began);
				}
				if (CustomInput.GetMouseButton(0)) {
					this.HandleDraggingTouch (MaxPlaceholdersAmount, CustomInput.mousePosition, TouchPhase.Moved);
				}
				if (CustomInput.GetMouseButtonUp(0)) {
					this.HandleDraggingTouch (MaxPlaceholdersAmount, CustomInput.mousePosition, TouchPhase.Ended);
				}
			}
		}
		// Once the temporary rigidbody's time is up, the body is removed and the object goes back
		// to layer 31 with a trigger collider. Layer 31 is the only layer the Began raycast in
		// HandleDraggingTouch tests, so this makes the object grabbable again.
		if (TempRigidbodyRemovalTime != 0 && Time.time >= TempRigidbodyRemovalTime)
		{
			TempRigidbodyRemovalTime = 0;
			Destroy (TempRigidBody);
			TempRigidBody = null;
			CachedGameObject.layer = MaxPlaceholdersAmount;
			CachedGameObject.layer = 31;
			BoxCollider box = GetComponent<BoxCollider>();
			if (box != null)
			{
				box.isTrigger = true;
			}
				
			// Revalidation is needed here because isValidPosition fails for as long as the removal
			// time was pending.
			if (ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholder == this)
				ValidatePlacementPosition ();
		}
		// Update runs for every object before any LateUpdate, so by the time LateUpdate runs the
		// flag is set and the first instance to run clears NearestPlaceholder for a fresh
		// comparison.
		bResetNearestPlaceholder = true;
    }

    private void LateUpdate()
    {
        // Placeholder is dereferenced every frame, so every live instance must have one assigned.
        bool bConstructionGoing = Placeholder.IsConstructionInProgress();
        bool bCraftIsPaused = Placeholder.IsCraftPaused;

        if (Time.time >= nextVisibilityCheckTime)
        {
			Vector3 pos = this.CachedTransform.position;
			//player надо поднимать, так как иногда игрок оказывается под платформой и дистанция считается неверной. А по другому - никак не делается.
			if (Mathf.Abs(FPSPlayer.Instance.CachedTransform.position.y - pos.y) <= FPSPlayer.Instance.Collision.bounds.size.y * 0.5f) {
				pos.y = FPSPlayer.Instance.CachedTransform.position.y;
			}
			this.SquareDistanceToPlayer = (pos - FPSPlayer.Instance.CachedTransform.position).sqrMagnitude;

			//update title and button visibility
			

            bPlayerIsNear = (SquareDistanceToPlayer <= sqrButtonVisibilityDistance);
            float newOutlineWidth = 0;
            // The outline is full width inside the max distance and fades linearly to zero at the
            // total distance, in squared units. For example, with squared limits 100 and 400, a
            // squared distance of 250 gives 1 - 150/300 = 0.5 of the default width; beyond 400 the
            // width is 0.
            if (SquareDistanceToPlayer <= GameSettings.S.SqrMaxOutlineVisibilityDistance)
                newOutlineWidth = defaultOutlineWidth;
            else if(SquareDistanceToPlayer <= GameSettings.S.SqrTotalOutlineVisibilityDistance)
                newOutlineWidth = defaultOutlineWidth * (1 - (SquareDistanceToPlayer - GameSettings.S.SqrMaxOutlineVisibilityDistance) / 
                    (GameSettings.S.SqrTotalOutlineVisibilityDistance - GameSettings.S.SqrMaxOutlineVisibilityDistance));

            // Clearing drops the color override, so the material color shows again unless the
            // dragged placeholder is currently invalid.
            this.propertyBlock.Clear();
            this.propertyBlock.SetFloat(shaderOutlinePropertyID, newOutlineWidth);
			if (!ManuallyPlacedPlaceholderPositionIsValid && ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholder == this)
			{
				this.propertyBlock.SetColor(shaderMainColorProperyID, UIColors.Instance.InvalidPlaceholderPositionColor);
			}
			this.meshRenderer.SetPropertyBlock(this.propertyBlock);

			//show/hide title label if needed

			bool bShowLabel = !bConstructionGoing && !bCraftIsPaused && SquareDistanceToPlayer <= sqrInteractionDistance;
			bool bShowButton = false;
			bShowLabel = false;
			if (bShowLabel && this.titleLabel == null)
			{
				this.titleLabel = HUD.Instance.ShowStatic3DTimeLabel(CachedTransform.position, this.HeightOffset, UIColors.Instance.CampFireLabelColor, false);

				Item item = ShopsManager.S.GetAnyShopItem(Placeholder.Recipe.ResultingItemID);
				titleLabel.Label.text = item.Title;
			}
			else if(!bShowLabel && this.titleLabel)
			{
				freeTitleLabel();
			}
			if (bShowButton && this.button == null)
			{
                this.button = HUD.Instance.Register3DButton(HUD.ThreeDimensionalButtonTypes.DEFAULT, this.CachedTransform.position, HeightOffset);
				this.button.Button.Text = Locale.Instance.Get("UI/ConstructionPlaceholder/ContinueConstruction", null);
				this.button.Button.onClickAction = on3DButtonClick;
			}
			else if(!bShowButton && this.button != null)
			{
				freeButton();
			}

			if (bShowLabel && this.titleLabel != null)
			{
				this.titleLabel.Initialize(CachedTransform.position, HeightOffset);
			}
			if (bShowButton && button != null)
			{
				button.Initialize(this.CachedTransform.position, HeightOffset);
			}
			// Throttles this block to ten runs per second; ContinueCraft resets
			// nextVisibilityCheckTime to force an early refresh.
			nextVisibilityCheckTime = Time.time + 0.1f;
        }

        if (bResetNearestPlaceholder)
        {
            NearestPlaceholder = null;
            bResetNearestPlaceholder = false;
        }

        // A placeholder competes for nearest only when no craft or placement controller is open,
        // its construction is neither running nor paused, and the player is within interaction
        // distance; the smallest squared distance wins.
        if (CraftController.Instance == null && PlaceholderPlacementController.Instance == null && !bConstructionGoing && !bCraftIsPaused && SquareDistanceToPlayer <= sqrInteractionDistance)
        {
            if (NearestPlaceholder == null || NearestPlaceholderSquareDistance > this.SquareDistanceToPlayer)
            {
                NearestPlaceholder = this;
                NearestPlaceholderSquareDistance = this.SquareDistanceToPlayer;
            }
        }

        // Completes a window request that on3DButtonClick deferred because the window could not
        // open at that moment.
        if (bOpenConstructionWindow && canConstructionWindowBeOpened())
        {
            bOpenConstructionWindow = false;
            openConstructionWindow();
        }
    }

    private void OnDestroy()
    {
        // When this placeholder was LastPlacedPlaceholder, removing it first keeps it out of the
        // rescan below.
        AllPlaceholders.Remove(this);
        if (NearestPlaceholder == this)
            NearestPlaceholder = null;
		if (ManuallyPlacedPlaceholder == this)
			ResetDragging();

		this.freeButton();
        this.freeTitleLabel();

        if (LastPlacedPlaceholder == this)
        {
            LastPlacedPlaceholder = null;
            // Picks the highest UniqueID among the remaining placeholders that have no manual
            // recipe; if none remain, LastPlacedPlaceholder stays null and HUD is still notified.
            foreach (ConstructionPlaceholderTrigger prh in AllPlaceholders)
            {
                if (prh.ManualPlaceholderRecipeID >= 0)
                    continue;
                if (LastPlacedPlaceholder == null || prh.UniqueID > LastPlacedPlaceholder.UniqueID)
                    LastPlacedPlaceholder = prh;
            }
            HUD.OnLastPlacedPlaceholderChanged();
        }
    }
    #endregion

    private void freeButton()
    {
        if (button != null)
        {
            HUD.Instance.Free3DButton(this.button);
            this.button = null;
        }
    }

    private void freeTitleLabel()
    {
        if (titleLabel != null)
        {
            HUD.Instance.FreeStatic3DLabel(titleLabel);
            this.titleLabel = null;
        }
    }

    private HUD.ProgressData progressDataCallback()
    {
        HUD.ProgressData returnValue;
        returnValue = new HUD.ProgressData();
        float ttl = Placeholder.TTL;
        // ProgressFactor is remaining time divided by craft time, so it falls toward 0. For
        // example, 30 seconds left of a 120-second craft gives 0.25.
        returnValue.ProgressFactor = ttl / Placeholder.Recipe.GetActualCraftTime(1);
        returnValue.ProgressString = Locale.Instance.Get("UI/Craft/TimeLeft", null) + " " + DayController.RSecondsToString(ttl);

        return returnValue;
    }

    public void ContinueCraft()
    {
        // Does nothing unless the craft is paused; otherwise it unpauses, restarts crafting in the
        // HUD and forces the next LateUpdate to refresh visibility.
        if (Placeholder.IsCraftPaused)
        {
            Placeholder.IsCraftPaused = false;
            Item item = ShopsManager.S.GetAnyShopItem(Placeholder.Recipe.ResultingItemID);
            HUD.Instance.ShowCraftShortcutButton(Placeholder.Recipe, item);
            HUD.Instance.StartCrafting(Placeholder.Recipe, Placeholder);
            nextVisibilityCheckTime = 0;
            Update();
        }
    }

    void on3DButtonClick(UICustomButton button)
    {
        // Priority order: resume a paused craft, build a bonus recipe directly without the window,
        // open the construction window, or set a flag so LateUpdate opens it once that becomes
        // possible.
        if (Placeholder.IsCraftPaused)
        {
            ContinueCraft();
        }
        else if(Placeholder.Recipe.IsBonusRecipe)
        {
            this.bOpenConstructionWindow = false;
            Item bonusItem = ShopsManager.S.GetAnyShopItem(Placeholder.Recipe.ResultingItemID);
            GameClient.player.StartBuildingConstruction(Placeholder, bonusItem, Placeholder.Recipe);
        }
        else if (canConstructionWindowBeOpened())
            openConstructionWindow();
        else
            bOpenConstructionWindow = true;
    }

    private bool canConstructionWindowBeOpened()
    {
        // The window may open only when the player and HUD are ready, the placeholder is not
        // already building, and no other window, animation or controller is active.
        if (FPSPlayer.Instance == null || !FPSPlayer.Instance.IsInitialized || 
            HUD.Instance == null || HUD.Instance.InventoryButton.onCheckAction == null || Placeholder == null || 
            Placeholder.IsConstructionInProgress())
            return false;
        ConstructionWindow wnd = UIWindowsManager.GetOpenedWindow<ConstructionWindow>();
        return wnd == null && !UIWindowsManager.IsAnimating && QTEController.Instance == null && CraftController.Instance == null && PlaceholderPlacementController.Instance == null && IngameMenuController.Instance == null;
    }

    private void openConstructionWindow()
    {
        // The window reads the placeholder and its trigger from these statics, so they are set
        // before opening.
        ConstructionWindow.Placeholder = Placeholder;
        ConstructionWindow.PlaceholderTrigger = this;
        UIWindowsManager.OpenWindow<ConstructionWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
    }

	/// <summary>
	/// Manage body of trigger when dragging it.
	/// </summary>
	private void HandleDraggingTouch(int touchFingerId, Vector3 touchPosition, TouchPhase touchPhase)
	{
		// The screen point is converted to viewport space with one camera and cast as a ray from
		// the player's main camera, so both cameras must exist.
		Vector3 pos = G.S.ViewPortCamera.ScreenToViewportPoint(touchPosition);

		Ray ray = FPSPlayer.Instance.mainCamera.ViewportPointToRay(pos);
		RaycastHit hit = new RaycastHit();
		switch (touchPhase)
		{
			case TouchPhase.Began:
				{
					// A drag starts only when no other drag is active and the pointer ray hits
					// this object on layer 31.
					if (ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderTouchID == -1 && Physics.Raycast(ray, out hit, 1000f, 1 << 31))
					{
						if (hit.collider.gameObject == CachedGameObject)
						{
							Transform tr = hit.collider.transform;
							// The offset keeps the grab point's height, so its y is 0. For
							// example, a pivot at (5,0,5) grabbed at (5.5,1,4.8) gives
							// (-0.5,0,0.2); moving then puts the pivot exactly at the ground hit
							// height.
							this.draggingOffset = new Vector3(tr.position.x, hit.point.y, tr.position.z) - hit.point;
							ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderTouchID = touchFingerId;
							//для крыши используем ray down для определения расположения по высоте.
							if (ManuallyPlacedPlaceholderConstructionType == ConstructionBlockItem.ConstructionTypes.ROOF)
							{
								// Roofs are dropped straight down onto whatever the downward ray
								// hits within 100 units before the drag continues.
								LayerMask layerMask = 5121;
								if (Physics.Raycast(this.CachedTransform.position, Vector3.down, out hit, 100, layerMask))
								{
									Vector3 vectorPos = this.CachedTransform.position;
									vectorPos.y = hit.point.y;
									this.CachedTransform.position = vectorPos;

									PlaceholderPlacementController.SnappaleObjectsSet.Clear();
									this.ValidatePlacementPosition();
								}
							}
						}
					}
				}
				break;
			case TouchPhase.Moved:
				{
					LayerMask layerMask = 5121;
					// Only the input that started the drag can move the object, and only while the
					// ray hits the layers in this mask.
					if (ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderTouchID == touchFingerId && 
						Physics.Raycast(ray, out hit, 1000f, layerMask))
					{
						this.CachedTransform.position = hit.point + draggingOffset;
						if(ConstructionPlaceholderTrigger.AllowManualPlaceholderPlacementModeAlignToGround)
						{
							this.bValidAlignment = GameClient.player.AlignToGround(this.CachedTransform, this.collision, true);
						}
						// With the snap set cleared, isValidPosition cannot meet the beam, wall or
						// roof support requirement, so those types pass only after the set holds
						// snap targets again.
						PlaceholderPlacementController.SnappaleObjectsSet.Clear();
						this.ValidatePlacementPosition();
					}
				}
				break;
			case TouchPhase.Ended:
				{
					// Release is ignored when no drag is active; otherwise the drag owner is
					// cleared and the placement controller, if present, is notified.
					if (ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderTouchID != -1)
					{
						//Release
						ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderTouchID = -1;
						if (PlaceholderPlacementController.Instance != null)
						{
							PlaceholderPlacementController.Instance.OnDraggingStopped();
						}
					}
				}
				break;
		}
		
	}
	/// <summary>
	/// Stores the result in the shared validity flag that Save also writes, and tints the
	/// placeholder with its default color or the invalid color.
	/// </summary>
	public void ValidatePlacementPosition()
	{
		ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderPositionIsValid = this.bValidAlignment && this.isValidPosition();
		this.propertyBlock.SetColor (shaderMainColorProperyID, ManuallyPlacedPlaceholderPositionIsValid ? this.defaultPlaceholderColor : UIColors.Instance.InvalidPlaceholderPositionColor);
		this.meshRenderer.SetPropertyBlock(this.propertyBlock);
	}

	private bool isValidPosition()
	{
		// A pending temporary rigidbody always makes the spot invalid; Update revalidates once it
		// is removed.
		if (TempRigidbodyRemovalTime != 0) {
			return false;
		}

		// The radius is the half-diagonal of the collider bounds, so the sphere encloses them; for
		// extents (1,1,1) that is about 1.73.
		Collider[] detectedColliders = Physics.OverlapSphere(this.collision.bounds.center, this.collision.bounds.extents.magnitude);
		System.Type constructionPlaceholderType = typeof(IInteractiveEntity);
		bool bConcreteRequirement = false;
		#region Check probable contacts
		for (int i = 0; i < detectedColliders.Length; i++)
		{
			Collider collider = detectedColliders[i];
			GameObject colliderGO = collider.gameObject;
			
			// Support is tested before the skip checks below, so a snapped foundation still
			// satisfies a beam, and a snapped beam satisfies a wall or roof.
			switch (ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderConstructionType)
			{
				case ConstructionBlockItem.ConstructionTypes.BEAM:
					{
						//Случай, если ставим на фундамент
						if (PlaceholderPlacementController.SnappaleObjectsSet.Count > 0 && colliderGO.tag == "Foundation")
						{
							bConcreteRequirement = true;
						}
					}
					break;
				case ConstructionBlockItem.ConstructionTypes.WALL:
				case ConstructionBlockItem.ConstructionTypes.ROOF:
					{
						//Случай, если ставим на балку
						if (PlaceholderPlacementController.SnappaleObjectsSet.Count > 0 && colliderGO.tag == "Beam")
						{
							bConcreteRequirement = true;
						}
					}
					break;
			}
			//Игнорируем себя и привязанные объекты, а также коллайдеры, родитель которых привязан
			if (colliderGO == CachedGameObject || PlaceholderPlacementController.SnappaleObjectsSet.Contains(colliderGO))
				continue;
			
			Transform parentTransform = colliderGO.transform.parent;
			if (parentTransform != null && PlaceholderPlacementController.SnappaleObjectsSet.Contains(parentTransform.gameObject))
				continue;
			// Colliders on layer 2 count only if they carry a placeholder trigger; on other
			// layers, trigger colliders are ignored.
			if (colliderGO.layer == 2)
			{
				ConstructionPlaceholderTrigger trigger = colliderGO.GetComponent<ConstructionPlaceholderTrigger>();
				if (trigger == null)
					continue;
			}
			else
			{
				//Игнорируем, если это триггер.
				if (collider.isTrigger)
					continue;
			}


			// Any remaining collider whose object or direct parent has an interactive entity makes
			// the position invalid.
			IInteractiveEntity logic = (IInteractiveEntity)colliderGO.GetComponent(constructionPlaceholderType);
			//проверяем родительский объект
			if (logic == null && collider.transform.parent != null)
			{
				GameObject gameObject = collider.transform.parent.gameObject;
				logic = (IInteractiveEntity)gameObject.GetComponent(constructionPlaceholderType);
			}
			if (logic != null)
			{
				return false;   
			}
		}

		// Beams, walls and roofs need the support found above; other types need none.
		if (ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderConstructionType == ConstructionBlockItem.ConstructionTypes.BEAM ||
			ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderConstructionType == ConstructionBlockItem.ConstructionTypes.ROOF ||
			ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderConstructionType == ConstructionBlockItem.ConstructionTypes.WALL)
		{
			if (!bConcreteRequirement)
			{
				return false;
			}
		}


		if (ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderConstructionType == ConstructionBlockItem.ConstructionTypes.ROOF)
		{
			//Крыша всегда ставится только на фундамент
			RaycastHit hit = new RaycastHit();
			// The downward ray from the bounds center must hit a collider tagged Foundation within
			// 100 units on this mask.
			if (!Physics.Raycast(this.collision.bounds.center, Vector3.down, out hit, 100, 1024) ||
				hit.collider.tag != "Foundation")
			{
				return false;
			}

			/*Здесь проверка не выбран ли слот с линками, который занят крышей*/
			if (this.RoofLinks != null)
			{
				for (int i = 0; i < this.RoofLinks.childCount; i++)
				{
					Transform childLink = this.RoofLinks.GetChild(i);
					//Отнимаем вектор, чтобы погрешности не было при проверке коллизии.
					Vector3 collision = childLink.position;
					Vector3 vectorToCollision = (childLink.position - this.CachedTransform.position).normalized;
					// Each roof link is probed with a small sphere pulled 0.3 units back toward
					// the roof center, so only a roof already occupying that slot is found. For
					// example, a link 2 units east is probed at 1.7 units east.
					detectedColliders = Physics.OverlapSphere(collision - vectorToCollision * 0.3f, 0.1f);
					for (int f = 0; f < detectedColliders.Length; f++)
					{
						Collider collider = detectedColliders[f];
						GameObject colliderGO = collider.gameObject;
						//Не проверяем, если вдруг объект пробьет сам себя.
						if (collider != this.collision && collider.gameObject.tag == "Roof")
						{
							return false;
						}
					}
				}
			}
		}

		#endregion

		//Check alignment
		if (!ConstructionPlaceholderTrigger.AllowManualPlaceholderPlacementModeAlignToGround)
		{

			//Крыша сразу ложится.
			if (ManuallyPlacedPlaceholderConstructionType != ConstructionBlockItem.ConstructionTypes.ROOF)
			{
				G s = G.S;

				// Shared helper transforms are placed at the four bottom corners of the collider
				// bounds and given this object's rotation, so the down rays follow the
				// placeholder's tilt.
				s.PlaceholderBackLeftPoint.rotation = this.CachedTransform.rotation;
				s.PlaceholderBackLeftPoint.position = new Vector3(this.collision.bounds.min.x, this.collision.bounds.min.y, this.collision.bounds.max.z);

				s.PlaceholderBackRightPoint.rotation = this.CachedTransform.rotation;
				s.PlaceholderBackRightPoint.position = new Vector3(this.collision.bounds.max.x, this.collision.bounds.min.y, this.collision.bounds.max.z);

				s.PlaceholderFrontLeftPoint.rotation = this.CachedTransform.rotation;
				s.PlaceholderFrontLeftPoint.position = this.collision.bounds.min;

				s.PlaceholderFrontRightPoint.rotation = this.CachedTransform.rotation;
				s.PlaceholderFrontRightPoint.position = new Vector3(this.collision.bounds.max.x, this.collision.bounds.min.y, this.collision.bounds.min.z);

				RaycastHit hit1;
				RaycastHit hit2;
				RaycastHit hit3;
				RaycastHit hit4;
				// Each ray starts one unit above its corner; all four must hit something.
				if (!Physics.Raycast(s.PlaceholderBackLeftPoint.position + Vector3.up, s.PlaceholderBackLeftPoint.TransformDirection(Vector3.down), out hit1) ||
					!Physics.Raycast(s.PlaceholderBackRightPoint.position + Vector3.up, s.PlaceholderBackRightPoint.TransformDirection(Vector3.down), out hit2) ||
					!Physics.Raycast(s.PlaceholderFrontLeftPoint.position + Vector3.up, s.PlaceholderFrontLeftPoint.TransformDirection(Vector3.down), out hit3) ||
					!Physics.Raycast(s.PlaceholderFrontRightPoint.position + Vector3.up, s.PlaceholderFrontRightPoint.TransformDirection(Vector3.down), out hit4))
				{
					return false;
				}

				// The steepest of the four surface normals decides. For example, angles of 5, 12,
				// 18 and 3 degrees give 18, which is over the 15-degree limit and rejects the
				// spot.
				float angle = Vector3.Angle(hit1.normal, Vector3.up);
				float angle2 = Vector3.Angle(hit2.normal, Vector3.up);
				if (angle2 > angle)
					angle = angle2;
				angle2 = Vector3.Angle(hit3.normal, Vector3.up);
				if (angle2 > angle)
					angle = angle2;
				angle2 = Vector3.Angle(hit4.normal, Vector3.up);
				if (angle2 > angle)
					angle = angle2;
				if (angle > 15f)
				{
					return false;
				}
			}
			LayerMask collisionCheckLayerMask = 1041;
			// A second sphere, raised by CollisionCheckModifier and shrunk to 70% of the
			// half-diagonal, checks the layers in this mask for obstacles.
			detectedColliders = Physics.OverlapSphere(this.collision.bounds.center + Vector3.up * CollisionCheckModifier, this.collision.bounds.extents.magnitude * 0.7f, (int)collisionCheckLayerMask);
			if (PlaceholderPlacementController.Instance != null)
			{
				for (int i = 0; i < detectedColliders.Length; i++)
				{
					GameObject collidedGameObject = detectedColliders[i].gameObject;
					if (PlaceholderPlacementController.SnappaleObjectsSet.Contains(collidedGameObject))
						continue;
					Transform parentTransform = collidedGameObject.transform.parent;
					if (parentTransform != null && PlaceholderPlacementController.SnappaleObjectsSet.Contains(parentTransform.gameObject))
						continue;
					/*Крыша не мешает балкам, стенам и крыше.*/
					if ((ManuallyPlacedPlaceholderConstructionType == ConstructionBlockItem.ConstructionTypes.BEAM ||
						ManuallyPlacedPlaceholderConstructionType == ConstructionBlockItem.ConstructionTypes.ROOF ||
						ManuallyPlacedPlaceholderConstructionType == ConstructionBlockItem.ConstructionTypes.WALL) && 
						collidedGameObject.tag == "Roof")
					{
						continue;
					}
					// Any hit not skipped above rejects the spot.
					return false;
				}
			}
			//Если нет контроллера размещения, любой коллайдер делает позицию недопустимой.
			else if (detectedColliders.Length > 0) { 
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Field order here must match Load: version, prefab name, UniqueID, placeholder data, then a
	/// manual flag followed by type, validity, a has-position flag and the position and rotation.
	/// </summary>
	public static void Save(BinaryWriter writer, GameObject go)
    {
        writer.Write(version);
        // Assumes go carries this component with an assigned Placeholder; otherwise these reads
        // throw.
        ConstructionPlaceholderTrigger sc = go.GetComponent<ConstructionPlaceholderTrigger>();
        writer.Write(sc.PrefabName);
		writer.Write (sc.UniqueID);
		sc.Placeholder.Save (writer);

		writer.Write(sc == ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholder);
		if (sc == ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholder)
		{
			writer.Write ((byte)ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderConstructionType);
			writer.Write(ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderPositionIsValid);
			writer.Write(ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderInitialValidPosition != null);
			if(ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderInitialValidPosition != null)
			{
				UsefulServer.SerializeVector3 (writer, ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderInitialValidPosition.Value);
				UsefulServer.SerializeVector3 (writer, ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderInitialValidRotation);
			}
		}
    }

    public static GameObject Load(BinaryReader reader)
    {
        // Reads must follow the order used by Save; older formats are handled by skipping fields
        // that did not exist yet.
        byte formatVersion = reader.ReadByte();
        string prefabName = reader.ReadString();

        // The prefab is looked up by its saved name in Resources, so it must still exist under
        // that name.
        ConstructionPlaceholderTrigger prefab = Resources.Load<ConstructionPlaceholderTrigger>(prefabName);
        ConstructionPlaceholderTrigger loadedGo = (ConstructionPlaceholderTrigger)ConstructionPlaceholderTrigger.Instantiate(prefab);
        loadedGo.PrefabName = prefabName;
        if (formatVersion >= 1)
            loadedGo.UniqueID = reader.ReadInt64();

        loadedGo.Placeholder = new ConstructionPlaceholder();
        loadedGo.Placeholder.Load(reader);

        // Set before Start runs, so Start neither assigns a new id nor re-enters manual placement
        // for this instance.
        loadedGo.bLoaded = true;

        if (formatVersion >= 2)
        {
			bool isManualPlaceholder = reader.ReadBoolean();
			if (isManualPlaceholder)
			{
				ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholder = loadedGo;
				// Records older than format 4 carry no construction type, and those older than 3
				// carry no rotation; the current static values are kept in their place.
				if(formatVersion >= 4)
				{
					ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderConstructionType = (ConstructionBlockItem.ConstructionTypes)reader.ReadByte();
				}
				ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderPositionIsValid = reader.ReadBoolean();
				bool initialValidPositionWasSaved = reader.ReadBoolean();
				if(initialValidPositionWasSaved)
				{
					ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderInitialValidPosition = UsefulServer.DeSerializeVector3 ( reader );
					if(formatVersion >= 3)
					{
						ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderInitialValidRotation = UsefulServer.DeSerializeVector3 ( reader );
					}
				}
			}
        }
        // From format 1 on, the last-placed choice is rebuilt by comparing UniqueIDs as each
        // record loads; format 0 stored an explicit flag at the end of the record.
        if (formatVersion >= 1)
        {
            if(loadedGo.ManualPlaceholderRecipeID == -1)
                if (LastPlacedPlaceholder == null || loadedGo.UniqueID > LastPlacedPlaceholder.UniqueID)
                {
                    LastPlacedPlaceholder = loadedGo;
                    HUD.OnLastPlacedPlaceholderChanged();
                }
        }
        else
        {
            bool isLastPlacedPlaceholder = reader.ReadBoolean();
            if (isLastPlacedPlaceholder)
            {
                LastPlacedPlaceholder = loadedGo;
                HUD.OnLastPlacedPlaceholderChanged();
            }
        }
        return loadedGo.CachedGameObject;
    }
    #endregion
    #endregion
}
