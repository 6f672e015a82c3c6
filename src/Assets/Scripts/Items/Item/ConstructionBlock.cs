/*
 * blocksMap groups live blocks by ConstructionType: Start adds a block and remembers
 * registeredType, and OnDestroy removes it from that same set, so a later type change does not
 * leave it behind. GetBlocks and GetNearestUpgradableBlock read the map, and GetLinks gives a
 * block's snap points for another block type. Blocks with an item ID are registered for saving
 * once; Save writes the prefab and item ID, and Load instantiates the prefab and reapplies the
 * item.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/** Building block placed by the player (fence, foundation, beam, wall, roof): other blocks snap to its links, and it may be upgraded. */
public class ConstructionBlock : CachedMonoBehaviour
{
	private static Dictionary<ConstructionBlockItem.ConstructionTypes, HashSet<ConstructionBlock>> blocksMap =
		new Dictionary<ConstructionBlockItem.ConstructionTypes, HashSet<ConstructionBlock>>();
	private static byte version = 0;

	public ConstructionBlockItem.ConstructionTypes ConstructionType = ConstructionBlockItem.ConstructionTypes.FENCE;
	public Transform BeamLinks;
	public Transform FenceLinks;
	public Transform FoundationLinks;
	public Transform RoofLinks;
	public Transform WallLinks;

	[HideInInspector]
	[SerializeField]
	public int UpgradeRecipeID = -1;

	private int itemID = -1;
	private string prefabName = string.Empty;
	private bool bLoaded;
	private ConstructionBlockItem.ConstructionTypes registeredType = ConstructionBlockItem.ConstructionTypes.NONE;

	public static HashSet<ConstructionBlock> GetBlocks(ConstructionBlockItem.ConstructionTypes type)
	{
		HashSet<ConstructionBlock> blocks;
		blocksMap.TryGetValue(type, out blocks);
		// Null when no block of that type has started yet.
		return blocks;
	}

	/** The upgradable block nearest to the player within his reach. */
	public static ConstructionBlock GetNearestUpgradableBlock()
	{
		if (FPSPlayer.Instance == null)
			return null;
		Vector3 position = FPSPlayer.Instance.CachedTransform.position;
		ConstructionBlock nearest = null;
		// Starting at the squared pickup reach keeps farther blocks out; with <=, the last block
		// at an equal distance wins.
		float nearestDistance = GameSettings.S.SqrManualPickupMaxDistance;
		foreach (HashSet<ConstructionBlock> blocks in blocksMap.Values)
		{
			foreach (ConstructionBlock block in blocks)
			{
				// A negative recipe ID marks a block that cannot be upgraded.
				if (block.UpgradeRecipeID < 0)
					continue;
				// Height is levelled to the block's, so only horizontal distance counts.
				position.y = block.CachedTransform.position.y;
				float distance = (block.CachedTransform.position - position).sqrMagnitude;
				if (distance <= nearestDistance)
				{
					nearest = block;
					nearestDistance = distance;
				}
			}
		}
		return nearest;
	}

	public Transform GetLinks(ConstructionBlockItem.ConstructionTypes blockType)
	{
		switch (blockType)
		{
			case ConstructionBlockItem.ConstructionTypes.BEAM: return BeamLinks;
			case ConstructionBlockItem.ConstructionTypes.FENCE: return FenceLinks;
			case ConstructionBlockItem.ConstructionTypes.FOUNDATION: return FoundationLinks;
			case ConstructionBlockItem.ConstructionTypes.ROOF: return RoofLinks;
			case ConstructionBlockItem.ConstructionTypes.WALL: return WallLinks;
		}
		// NONE and any type without a links transform give null.
		return null;
	}

	public void Initialize(ConstructionBlockItem item)
	{
		prefabName = item.PrefabName;
		itemID = item.ID;
		ConstructionType = item.ConstructionType;
		UpgradeRecipeID = item.UpgradeRecipeID;
	}

	private void Start()
	{
		HashSet<ConstructionBlock> blocks;
		if (!blocksMap.TryGetValue(ConstructionType, out blocks))
		{
			blocks = new HashSet<ConstructionBlock>();
			blocksMap.Add(ConstructionType, blocks);
		}
		blocks.Add(this);
		registeredType = ConstructionType;

		// Blocks built by the player are saved with the world
		if (!bLoaded && itemID >= 0)
		{
			GameClient.player.RegisterSpecialObject(CachedGameObject, SpecialObjectType.ConstructionBlock);
			bLoaded = true;
		}
	}

	private void OnDestroy()
	{
		HashSet<ConstructionBlock> blocks;
		if (blocksMap.TryGetValue(registeredType, out blocks))
			blocks.Remove(this);
	}

	public static void Save(BinaryWriter writer, GameObject go)
	{
		writer.Write(version);
		ConstructionBlock block = go.GetComponent<ConstructionBlock>();
		writer.Write(block.prefabName);
		writer.Write(block.itemID);
	}

	public static GameObject Load(BinaryReader reader)
	{
		byte ver = reader.ReadByte();
		string prefabName = reader.ReadString();
		// The new block's Start runs only after Load has set bLoaded, so it is not registered for
		// saving a second time.
		GameObject go = (GameObject)Instantiate(Resources.Load<GameObject>(prefabName));
		ConstructionBlock block = go.GetComponent<ConstructionBlock>();
		block.prefabName = prefabName;
		block.itemID = reader.ReadInt32();
		ConstructionBlockItem item = ShopsManager.S.GetAnyShopItem(block.itemID) as ConstructionBlockItem;
		// The type and upgrade recipe come from the item's current description; when the ID is not
		// found the prefab's own values stay.
		if (item != null)
			block.Initialize(item);
		block.bLoaded = true;
		return block.CachedGameObject;
	}
}
