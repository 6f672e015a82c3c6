/*
 * Tracks every started anvil in a static set, so callers can find the nearest visible one, list
 * those in a horizontal distance band, or count them by item ID. Each anvil combines its layer-11
 * trigger enter and exit events with the base class visibility flag into one interaction flag. It
 * writes changes of that flag to PlayerData.IsNearAnvil. Save writes a version byte, prefab path,
 * item ID and manual-placement flag, and Load reads them back in that same order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Anvil to use for upgrading items
/// </summary>
public class Anvil : Construction
{
	/// <summary>
	/// Filled in Start and emptied in OnDestroy, so it holds only anvils that have started and are
	/// not yet destroyed; as a set, repeated Add calls keep a single entry.
	/// </summary>
	public static HashSet<Anvil> AllAnvils = new HashSet<Anvil>();

	// 0 - initial version
	// 1 - isPlacedManually
	static byte version = 1;

	private bool bLoaded;

	private bool bHasPlayerInside;
	private bool bCanBeInteractedWith;

	// returns nearest Anvil visible by player
	public static Anvil GetNearest(Vector3 position, out float nearestAnvilSqrDistance)
	{
		// Stays null, with the distance left at float.MaxValue, when no anvil is visible to the
		// player.
		Anvil nearestAnvil = null;
		nearestAnvilSqrDistance = float.MaxValue;

		// find nearest anvil to player
		foreach (Anvil anvil in AllAnvils)
		{
			if (!anvil.IsVisibleByPlayer)
			{
				continue;
			}

			// only check horizontal distance
			position.y = anvil.CachedTransform.position.y;
			// position.y is copied from each anvil first, so only the horizontal offset counts;
			// because of <=, a later anvil at an equal distance replaces the earlier one.
			float curDistance = (anvil.CachedTransform.position - position).sqrMagnitude;
			if (curDistance <= nearestAnvilSqrDistance)
			{
				nearestAnvil = anvil;
				nearestAnvilSqrDistance = curDistance;
			}
		}

		return nearestAnvil;
	}

	public static void GetAnvils(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		Vector3 position = FPSPlayer.Instance.CachedTransform.position;

		foreach (Anvil anvil in AllAnvils)
		{
			// skip objects placed manually
			if (anvil.IsPlacedManually)
			{
				continue;
			}

			// only check horizontal distance
			position.y = anvil.CachedTransform.position.y;
			float curDistance = (position - anvil.CachedTransform.position).sqrMagnitude;
			if (curDistance >= minSquareDistance && curDistance <= maxSquareDistance)
			{
				// The last argument is always true here, while campfires pass their own active
				// state.
				objectsList.Add(new ConstructionData(anvil.CachedTransform, curDistance, ConstructionData.ConstructionTypes.ANVIL, true));
			}
		}
	}

	/// <summary>
	/// Returns count of anvils with specified ID
	/// </summary>
	public static int GetAnvilsCount(int itemID)
	{
		int result = 0;
		foreach (Anvil anvil in AllAnvils)
		{
			if (anvil.ItemID == itemID)
			{
				++result;
			}
		}

		return result;
	}

	public override void Initialize(Item item)
	{
		PrefabName = item.PrefabName;
		ItemID = item.ID;
	}

	public override RecipeData.Types GetConstructionType()
	{
		return RecipeData.Types.ANVIL;
	}

	private void checkState()
	{
		var nowCanBeInteractedWith = bHasPlayerInside && IsVisibleByPlayer;
		// PlayerData is written only when the combined flag changes, so the frequent calls from
		// OnUpdate leave it alone otherwise.
		if (bCanBeInteractedWith != nowCanBeInteractedWith)
		{
			bCanBeInteractedWith = nowCanBeInteractedWith;

			// update state
			GameClient.player.PlayerData.IsNearAnvil = bCanBeInteractedWith;
		}
	}

	protected override void Start()
	{
		base.Start();

		if (!bLoaded)
		{
			GameClient.player.RegisterSpecialObject(CachedGameObject, SpecialObjectType.Anvil);

			bLoaded = true;
		}

		AllAnvils.Add(this);
	}

	protected override void OnUpdate(float sqrDistanceToPlayer)
	{
		checkState();
	}

	public void OnTriggerEnter(Collider col)
	{
		if (!bHasPlayerInside && col.gameObject.layer == 11)
		{
			bHasPlayerInside = true;
			checkState();
		}
	}

	public void OnTriggerExit(Collider col)
	{
		if (bHasPlayerInside && col.gameObject.layer == 11)
		{
			bHasPlayerInside = false;
			checkState();
		}
	}

	/// <summary>
	/// Called after MonoBehaviour is destroyed
	/// </summary>
	public void OnDestroy()
	{
		// when destoyed - make sure to destroy any related logic
		if (bHasPlayerInside && GameClient.HasPlayer)
		{
			// Clearing the flag through checkState resets IsNearAnvil before the anvil goes away;
			// the GameClient.HasPlayer check avoids touching a missing player.
			bHasPlayerInside = false;
			checkState();
		}
		AllAnvils.Remove(this);
	}

	public static void Save(BinaryWriter writer, GameObject go)
	{
		writer.Write(version);

		Anvil art = go.GetComponent<Anvil>();
		writer.Write(art.PrefabName);
		writer.Write(art.ItemID);
		writer.Write(art.IsPlacedManually);
	}

	public static GameObject Load(BinaryReader reader)
	{
		byte loadVersion = reader.ReadByte();

		string prefabPath = reader.ReadString();

		GameObject prefab = Resources.Load<GameObject>(prefabPath);
		GameObject go = Object.Instantiate(prefab) as GameObject;

		Anvil anvil = go.GetComponent<Anvil>();
		anvil.PrefabName = prefabPath;
		anvil.ItemID = reader.ReadInt32();
		// Version 0 saves have no manual-placement flag, so it keeps its default of false.
		if (loadVersion >= 1)
		{
			anvil.IsPlacedManually = reader.ReadBoolean();
		}
		anvil.ManualConstructionItemID = -1;

		// Set here so that Start skips RegisterSpecialObject for anvils that come from a save.
		anvil.bLoaded = true;

		return anvil.CachedGameObject;
	}
}
