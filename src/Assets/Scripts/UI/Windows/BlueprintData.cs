/*
 * One blueprint as loaded from data: what it produces, which game modes offer it, and how many of
 * each component item it needs. CanBeAssembled checks the player's inventory totals against those
 * needs, and Save and Load mirror each other's field order.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class BlueprintData : ISerializable
{
	// What assembling the blueprint gives: an item, or a recipe to learn (an artifact's recipe for ARTIFACT)
	public enum EntityTypes
	{
		ITEM = 0,
		RECIPE,
		ARTIFACT
	}

	private byte version;

	public int ID = -1;
	public EntityTypes EntityType = EntityTypes.ITEM;
	public int EntityID = -1;
	public string IconName = string.Empty;
	public List<GameModes> SupportedGameModes = new List<GameModes>();
	public Dictionary<int, int> RequiredComponentsMap = new Dictionary<int, int>();

	public string Title
	{
		// The title and description come from the locale under the blueprint's identifier. For
		// example, identifier X gives the keys Blueprints/X and Blueprints/X/Description.
		get { return Locale.Instance.Get("Blueprints/" + BlueprintIdentifiers.S.GetValue(ID)); }
	}

	public string Description
	{
		get { return Locale.Instance.Get("Blueprints/" + BlueprintIdentifiers.S.GetValue(ID) + "/Description"); }
	}

	public bool CanBeAssembled()
	{
		foreach (var kvp in RequiredComponentsMap)
		{
			// The player must hold at least the listed amount of each required item, so a
			// blueprint with no components can always be assembled.
			if (GameClient.player.Inventory.GetTotalAmount(kvp.Key, true) < kvp.Value)
				return false;
		}
		return true;
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(ID);
		writer.Write((byte)EntityType);
		writer.Write(EntityID);
		writer.Write(IconName);

		writer.Write(SupportedGameModes.Count);
		for (int i = 0; i < SupportedGameModes.Count; i++)
			writer.Write((byte)SupportedGameModes[i]);

		writer.Write(RequiredComponentsMap.Count);
		foreach (var kvp in RequiredComponentsMap)
		{
			writer.Write(kvp.Key);
			writer.Write(kvp.Value);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		ID = reader.ReadInt32();
		EntityType = (EntityTypes)reader.ReadByte();
		EntityID = reader.ReadInt32();
		IconName = reader.ReadString();

		SupportedGameModes.Clear();
		for (int count = reader.ReadInt32(), i = 0; i < count; i++)
			SupportedGameModes.Add((GameModes)reader.ReadByte());

		RequiredComponentsMap.Clear();
		for (int count = reader.ReadInt32(), i = 0; i < count; i++)
		{
			int itemID = reader.ReadInt32();
			// Add throws on a repeated component item ID.
			RequiredComponentsMap.Add(itemID, reader.ReadInt32());
		}
	}
}
