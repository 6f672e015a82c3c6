/*
 * Keeps every blueprint from the Blueprints data in a lazily created singleton keyed by blueprint
 * ID. For a given game mode it answers how many blueprints there are, whether a blueprint teaches
 * a given recipe, and which blueprint a newly received item has just made ready. Load replaces the
 * whole map.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class BlueprintsManager : ISerializable
{
	private static BlueprintsManager instance = null;
	public static BlueprintsManager S
	{
		get
		{
			if (instance == null)
				createInstance();
			return instance;
		}
	}

	public static void Reload()
	{
		if (instance != null)
			instance.LoadData();
		else
			createInstance();
	}

	private static void createInstance()
	{
		instance = new BlueprintsManager();
		instance.LoadData();
	}

	private byte version;

	public Dictionary<int, BlueprintData> BlueprintsMap = new Dictionary<int, BlueprintData>();

	/// <summary>
	/// Returns null for an unknown blueprint ID instead of throwing.
	/// </summary>
	public BlueprintData this[int blueprintID]
	{
		get
		{
			BlueprintData blueprint = null;
			return BlueprintsMap.TryGetValue(blueprintID, out blueprint) ? blueprint : null;
		}
	}

	private bool LoadData()
	{
		return Useful.LoadUpdatableData("Blueprints", "Data", this);
	}

	public int GetBlueprintsCount(GameModes gameMode)
	{
		int count = 0;
		foreach (var kvp in BlueprintsMap)
		{
			if (kvp.Value.SupportedGameModes.Contains(gameMode))
				++count;
		}
		return count;
	}

	// A recipe is a blueprint recipe when assembling a blueprint of the mode teaches it
	public bool IsBlueprintRecipe(GameModes gameMode, int recipeID)
	{
		foreach (var kvp in BlueprintsMap)
		{
			BlueprintData blueprint = kvp.Value;
			// Both RECIPE and ARTIFACT blueprints teach the recipe named by EntityID.
			if (blueprint.EntityType != BlueprintData.EntityTypes.ITEM && blueprint.EntityID == recipeID && blueprint.SupportedGameModes.Contains(gameMode))
				return true;
		}
		return false;
	}

	// The blueprint that the amount of the item just received has made ready to assemble
	public BlueprintData FindOptimalBlueprintByComponent(int itemID, int amount)
	{
		PlayerData playerData = GameClient.player.PlayerData;
		foreach (var kvp in BlueprintsMap)
		{
			BlueprintData blueprint = kvp.Value;
			int requiredAmount;
			if (!blueprint.RequiredComponentsMap.TryGetValue(itemID, out requiredAmount) || playerData.IsBlueprintAssembled(kvp.Key) ||
			    !blueprint.SupportedGameModes.Contains(GlobalPlayerData.S.CurrentGameMode))
				continue;

			// The item's total minus the amount just received is what the player held before. A
			// blueprint qualifies only if that was too little and the full inventory now suffices.
			// For example, if 5 are needed and 6 are held after receiving 2, the player had 4
			// before, so the blueprint is returned. The first match in map order wins.
			if (GameClient.player.Inventory.GetTotalAmount(itemID, true) - amount < requiredAmount && blueprint.CanBeAssembled())
				return blueprint;
		}
		return null;
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(BlueprintsMap.Count);
		foreach (var kvp in BlueprintsMap)
			kvp.Value.Save(writer);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		BlueprintsMap.Clear();
		for (int count = reader.ReadInt32(), i = 0; i < count; i++)
		{
			BlueprintData blueprint = new BlueprintData();
			blueprint.Load(reader);
			// Add throws on a duplicate blueprint ID.
			BlueprintsMap.Add(blueprint.ID, blueprint);
		}
	}
}
