using System;
using System.IO;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Fumatory component. Active campfire changed into a fumatory can accept various types of meat.
/// </summary>
public class Fumatory : Construction
{
	/// <summary>
	/// Set of all fumatories created
	/// </summary>
	public static System.Collections.Generic.HashSet<Fumatory> AllFumatories = new System.Collections.Generic.HashSet<Fumatory>();

	/// <summary>
	/// Serialization version
	/// </summary>
	private static byte version = 1;
	
	/// <summary>
	/// Effect object of the fumatory
	/// </summary>
	public GameObject Effect;

	/// <summary>
	/// Light source of the campfire
	/// </summary>
	public Light LightSource;

	/// <summary>
	/// 3D clock that is displayed in the world over time skip button
	/// </summary>
	private ThreeDimensionalClock clock;
	
	/// <summary>
	/// 3D label that is displayed in the world when camp has some loot waiting for you
	/// </summary>
	private ThreeDimensionalLabel lootLabel;
	
	/// <summary>
	/// Squared visibility distance for displaying a label
	/// </summary>
	private float sqrVisibilityDistance;
	
	/// <summary>
	/// Visibility distance for displaying a label
	/// </summary>
	public float VisibilityDistance = 10.0f;
	
	/// <summary>
	/// Label offset
	/// </summary>
	public float LabelHeightOffset = 1.5f;
	
	/// <summary>
	/// Loot label offset
	/// </summary>
	public float LootLabelHeightOffset = 1.2f;

	/// <summary>
	/// Amount of items that fire already crafted
	/// </summary>
	[System.NonSerialized]
	[HideInInspector]
	public BetterList<CraftedItemData> CraftedItemsList = new BetterList<CraftedItemData>();

	/// <summary>
	/// Setting this variable to false will disable effect on player
	/// as well as light and camp effect, preserving lifetime
	/// </summary>
	[System.NonSerialized]
	[HideInInspector]
	public bool IsActive = true;

	/// <summary>
	/// Flag if player is in range so that it may interact with fumatory
	/// </summary>
	[NonSerialized]
	[HideInInspector]
	public bool HasPlayerInside;

	/// <summary>
	/// Flag if camp actually can be interacted with
	/// </summary>
	private bool bCanBeInteractedWith;
	
	/// <summary>
	/// Is component loaded, to avoid double call to Awake
	/// </summary>
	private bool IsLoaded;

	/// <summary>
	/// Searches for the nearest active visible fumatory
	/// </summary>
	/// <returns>Null if no visible player is found</returns>
	/// <param name="position">Distance will be measured from this position</param>
	/// <param name="bCheckPlayerVisibility">Whether to check player Animal visibility</param>
	/// <param name="nearestFumatorySqrDistance">Squared distance at which we found nearest fumatory</param>
	public static Fumatory GetNearest(Vector3 position, bool bCheckPlayerVisibility, out float nearestFumatorySqrDistance)
	{
		// With no active fumatory, or none visible when visibility is checked, the result is null
		// and the distance is float.MaxValue.
		Fumatory nearestFumatory = null;
		nearestFumatorySqrDistance = float.MaxValue;
		
		foreach (Fumatory fumatory in AllFumatories)
		{
			// skip fumatories that are not active as they cannot provide us with anything good
			if (!fumatory.IsActive)
				continue;
			
			if (bCheckPlayerVisibility && !fumatory.IsVisibleByPlayer)
				continue;
			
			// position is a local copy. Levelling it to each fumatory's height measures horizontal
			// distance.
			position.y = fumatory.CachedTransform.position.y;
			float distance = (fumatory.CachedTransform.position - position).sqrMagnitude;
			
			// When two fumatories are at the same distance, the one enumerated later wins.
			if (distance <= nearestFumatorySqrDistance)
			{
				nearestFumatory = fumatory;
				nearestFumatorySqrDistance = distance;
			}
		}
		
		return nearestFumatory;
	}

	/// <summary>
	/// Gets the fumatories between min/max square distance.
	/// </summary>
	/// <returns>The fumatories.</returns>
	/// <param name="minSquareDistance">Minimum square distance.</param>
	/// <param name="maxSquareDistance">Max square distance.</param>
	/// <param name="fireplaceList">List with fumatories to fill.</param>
	public static void GetFumatories(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		Vector3 position = FPSPlayer.Instance.CachedTransform.position;
		
		foreach (Fumatory fumatory in AllFumatories)
		{
			if (fumatory.IsPlacedManually)
				continue;
			
			// Unlike GetFireplaces, height is not flattened here, so this is a full 3D squared
			// distance.
			float distance = (position - fumatory.CachedTransform.position).sqrMagnitude;
			
			// Both bounds are inclusive. Inactive fumatories are still listed, together with their
			// IsActive flag.
			if (distance >= minSquareDistance && distance <= maxSquareDistance)
				objectsList.Add(new ConstructionData(fumatory.CachedTransform, distance, ConstructionData.ConstructionTypes.FUMATORY, fumatory.IsActive));
		}
	}

	/// <summary>
	/// Gets the count of constructions, which have a same item ID.
	/// </summary>
	/// <returns>Count of constructions.</returns>
	/// <param name="itemID">Item ID</param>
	/// <param name="bConsiderInactive">Whether to include inactive constructs in result.</param>
	public static int GetFumatoriesCount(int itemID, bool bConsiderInactive)
	{
		int count = 0;
		foreach (Fumatory f in AllFumatories)
		{
			// Inactive fumatories are counted only when bConsiderInactive is true.
			if (!bConsiderInactive && !f.IsActive)
				continue;
			
			if (f.ItemID == itemID)
				++count;
		}
		
		return count;
	}
	
	/// <summary>
	/// Gets a value indicating whether there is an active fumatory in the scene.
	/// </summary>
	/// <value><c>true</c> if this component has an active fumatory in the scene; otherwise, <c>false</c>.</value>
	public static bool IsActiveFumatoryPresent
	{
		get
		{
			foreach (Fumatory f in AllFumatories)
			{
				if (f.IsActive)
					return true;
			}
			
			return false;
		}
	}

	/// <summary>
	/// Initializes fumatory without additional crafted items, just adds a fumatory
	/// </summary>
	/// <param name="itemID">Item ID for a fireplace, created on Construct</param>
	public override void Initialize(Item item)
	{
		// Only the prefab and ID are taken from the item. A fumatory has no lifetime or rain
		// values.
		PrefabName = item.PrefabName;
		ItemID = item.ID;
	}
	
	/// <summary>
	/// Gets the type of the construction as a recipe type.
	/// Recipe types and construction types were initially interconnected
	/// </summary>
	/// <returns>Construction type.</returns>
	public override RecipeData.Types GetConstructionType()
	{
		return RecipeData.Types.FUMATORY;
	}
	
	private void checkState()
	{
		// Unlike Fireplace, only the IsNearFumatory flag is set. No camp is added to or removed
		// from PlayerData.
		bool bCanBeInteractedWith = HasPlayerInside && IsVisibleByPlayer;
		if ( this.bCanBeInteractedWith != bCanBeInteractedWith )
		{
			this.bCanBeInteractedWith = bCanBeInteractedWith;
			GameClient.player.PlayerData.IsNearFumatory = this.bCanBeInteractedWith;
		}
	}
	
	/// <summary>
	/// Initialize component after Awake
	/// </summary>
	protected override void Start()
	{
		base.Start();

		sqrVisibilityDistance = VisibilityDistance * VisibilityDistance;

		// Load already adds loaded fumatories and sets IsLoaded, so only freshly built ones are
		// registered here.
		if(!IsLoaded)
		{
			GameClient.player.RegisterSpecialObject(this.CachedGameObject, SpecialObjectType.Fumatory);
			AllFumatories.Add(this);
		}
		// IsActive is true by default and after Load, so this runs only if the flag was cleared
		// before Start.
		if ( !IsActive )
			deactivate();

		IsLoaded = true;
	}
	
	/// <summary>
	///  Trigger enter is being called when player has entered the
	///  burning zone of the fumatory
	/// </summary>
	public void OnTriggerEnter( Collider col )
	{
		if (col.gameObject.layer == 11) 
		{
			// A first entry into an active fumatory only marks the player inside, and pending loot
			// then arrives through OnTriggerStay. A repeated enter, or any enter while inactive,
			// hands loot over directly.
			if (IsActive && !HasPlayerInside) 
			{
				HasPlayerInside = true;
				checkState ();
			} 
			else if (CraftedItemsList.size > 0)
				giveLootToPlayer();
		}
	}
	
	public void OnTriggerExit( Collider col )
	{
		// we check active flag, because when more than two consecutive call so add wood via init labels,
		// sometimes OnTriggerExit is called and sets hasPlayerInside to false, but since component is destroyed, OnTriggerEnter is never called again
		if ( IsActive && HasPlayerInside && col.gameObject.layer == 11 )
		{
			HasPlayerInside = false;
			checkState();
		}
	}
	
	private void OnTriggerStay(Collider col)
	{
		// As in Fireplace, HasPlayerInside is not checked here.
		if (col.gameObject.layer == 11 && CraftedItemsList.size > 0)
			giveLootToPlayer();
	}
	
	/// <summary>
	/// Updates the base construction
	/// </summary>
	protected override void Update()
	{
		// No lifetime is tracked, so nothing beyond the base update runs each frame.
		base.Update();
	}
	
	/// <summary>
	/// Call when player updates only, used to provide a true frame
	/// dependent or NOT code into the object update methods by PlayerData
	/// it calls this method because of the IPlayerProximity interface implementation
	/// </summary>
	protected override void OnUpdate( float sqrDistanceToPlayer )
	{
		// Same squared-distance check as Fireplace: 10 units gives a threshold of 100.
		bool bIsVisibilityReached = IsVisibleByPlayer && sqrDistanceToPlayer <= sqrVisibilityDistance;
		if ( bIsVisibilityReached )
		{
			if ( lootLabel == null && CraftedItemsList.size > 0 )
			{
				lootLabel = HUD.Instance.ShowStatic3DTimeLabel ( this.CachedTransform.position, LootLabelHeightOffset, UIColors.Instance.CampFireLabelColor, false );
			}
		}
		else
		{
			if ( lootLabel )
				freeLootLabel();
		}
		
		if ( bIsVisibilityReached && lootLabel != null )
		{
			lootLabel.Initialize ( CachedTransform.position, LootLabelHeightOffset );
		}
		
		// After delivery, the label stays with empty text until the player is out of range.
		if ( lootLabel != null )
			updateLootLabelText ();
		
		// Rechecked on every call because visibility can change without a trigger event.
		checkState();
	}

	/// <summary>
	/// Chekcs player presence and sets it to zero while this object is destroyed soon enough for player to process lootables
	/// </summary>
	public void OnDestroy()
	{
		// IsActive is part of the guard, matching OnTriggerExit.
		if (IsActive && HasPlayerInside && GameClient.HasPlayer)
		{
			HasPlayerInside = false;
			checkState();
		}
		
		AllFumatories.Remove (this);
		freeClock();
		freeLootLabel();
	}
	
	/// <summary>
	/// Add an crafted item to fire, which upon it's destruction player should recieve instead
	/// </summary>
	/// <param name="craftData">Item that was crafted</param>
	public void AddCraftData(CraftedItemData craftData)
	{
		CraftedItemsList.Add (craftData);
		
		if (HasPlayerInside)
			giveLootToPlayer ();
	}

	/// <summary>
	/// Destroy all objects responsible for visible fire
	/// </summary>
	private void deactivate()
	{
		if ( Effect != null )
		{
			Destroy(Effect);
			Effect = null;
		}
		
		if ( LightSource != null )
		{
			// Destroys only the Light component. Its GameObject remains.
			Destroy(LightSource);
			LightSource = null;
		}
	}

	/// <summary>
	/// Adds the crafted item to player
	/// </summary>
	private void giveLootToPlayer()
	{
		if (CraftedItemsList.size > 0) 
		{
			for (int i = 0; i < CraftedItemsList.size; i++) {
				CraftedItemData item = CraftedItemsList.buffer [i];
				GameClient.player.CompleteItemCraft (item, null);
			}
			
			CraftedItemsList.Clear();
		}
	}
	
	/// <summary>
	/// Updates the loot label text.
	/// </summary>
	private void updateLootLabelText()
	{
		string text = string.Empty;
		if ( CraftedItemsList.size > 0 ) 
		{
			int itemsCount = 0;
			for (int i = 0; i < CraftedItemsList.size; i++)
				itemsCount += CraftedItemsList.buffer[i].Quantity;
			
			if ( itemsCount > 0 )
				text = string.Format ( Locale.Instance.Get ( "Campfire/CraftedItems" ), itemsCount.ToString () );
		}
		
		lootLabel.Label.text = text;
	}
	
	/// <summary>
	/// Frees the clock.
	/// </summary>
	private void freeClock()
	{
		if (clock)
		{
			HUD.Instance.FreeStatic3DClock ( clock );
			clock = null;
		}
	}
	
	/// <summary>
	/// Frees the loot label.
	/// </summary>
	private void freeLootLabel()
	{
		if ( lootLabel != null )
		{
			HUD.Instance.FreeStatic3DLabel ( lootLabel );
			lootLabel = null;
		}
	}
	
	/// <summary>
	/// Saves the specified game object and writer.
	/// </summary>
	/// <param name="writer">Writer.</param>
	/// <param name="go">Go.</param>
	public static void Save(BinaryWriter writer, GameObject go)
	{
		// The version byte comes first, and the field order must match Load. After the prefab
		// name, only ItemID, IsPlacedManually and the crafted items are stored.
		writer.Write(version);
		
		Fumatory fp = go.GetComponent<Fumatory>();
		writer.Write(fp.PrefabName);
		
		writer.Write(fp.ItemID);
		writer.Write(fp.IsPlacedManually);
		
		writer.Write(fp.CraftedItemsList.size);
		for (int i = 0; i < fp.CraftedItemsList.size; i++) 
		{
			CraftedItemData tempCraftData = fp.CraftedItemsList.buffer[i];
			tempCraftData.Save(writer);
		}	
	}
	
	/// <summary>
	/// Loads the fumatory
	/// </summary>
	/// <returns>The loaded game object with a fireplace component</returns>
	/// <param name="reader">Reader.</param>
	public static GameObject Load(BinaryReader reader)
	{
		byte ver = reader.ReadByte();
		
		string prefabName = reader.ReadString();
		GameObject prefab = Resources.Load<GameObject>(prefabName);
		GameObject go = (GameObject)Instantiate(prefab);
		Fumatory fp = go.GetComponent<Fumatory>();
		
		fp.PrefabName = prefabName;
		fp.ItemID = reader.ReadInt32();

		// Version 0 saves leave IsPlacedManually as the prefab has it.
		if ( ver >= 1 )
			fp.IsPlacedManually = reader.ReadBoolean();
		
		fp.CraftedItemsList.Clear();
		int craftCount = reader.ReadInt32();
		for (int i = 0; i < craftCount; i++)
		{
			CraftedItemData tempCraftData = new CraftedItemData();
			tempCraftData.Load(reader);
			fp.CraftedItemsList.Add(tempCraftData);
		}
		
		// Adding here and setting IsLoaded keeps Start from registering the fumatory again.
		AllFumatories.Add(fp);
		// No activity state is saved, so every loaded fumatory starts active.
		fp.IsActive = true;
		fp.ManualConstructionItemID = -1;
		fp.IsLoaded = true;
		
		return fp.CachedGameObject;
	}
}
