/*
 * Describes one crafting recipe: the station type, interaction, resulting item and amount, craft
 * time, and ingredients keyed by item ID. Static helpers map station types to compatible, blocking
 * and colored types, and to item types by shared enum name. Save and Load use one fixed order,
 * with enums as single bytes and collections as an Int32 count followed by their entries, so both
 * must change together.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

public class RecipeData : ISerializable
{
	// Where a recipe is crafted: by hand (DEFAULT) or at a construction
	public enum Types
	{
		/// <summary>
		/// DEFAULT, NONE, INVALID and UNDEFINED all equal 0, so CONSTRUCTION is 1 and each later
		/// member counts on from it.
		/// </summary>
		DEFAULT = 0,
		NONE = DEFAULT,
		INVALID = DEFAULT,
		UNDEFINED = DEFAULT,
		CONSTRUCTION,
		CAMPFIRE,
		FIREPLACE,
		STOVE,
		FUMATORY,
		POT_STILL,
		LAB_BENCH,
		ANVIL,
		WORKBENCH,
		METAL_WORKBENCH,
		PUDDLE,
		CONSTRUCTION_BLOCK_UPGRADE
	}

	public enum InteractionTypes
	{
		DEFAULT = 0,
		ACTIVATION,
		RECHARGE,
		RESEARCH,
		CONSTRUCTION_BLOCK
	}

	/// <summary>
	/// Never assigned here, so Save writes 0 as the first byte.
	/// </summary>
	private byte version;

	public int ID = -1;
	public Types Type = Types.DEFAULT;
	public InteractionTypes InteractionType = InteractionTypes.DEFAULT;
	public int ResultingItemID = -1;
	public int Amount = 1;
	public float BaseCraftTime;
	public int IngredientsRecoveryProbability;
	public bool IsAvailableByDefault = true;
	public bool IsBonusRecipe;
	public bool IsHidden;
	public bool IsQTESupported;
	public PlatformTypes PlatformType;
	public List<GameModes> SupportedGameModes = new List<GameModes>();
	public Dictionary<int, int> RequiredIngredientsMap = new Dictionary<int, int>();
	public List<int> LinkedQuestIDs = new List<int>();

	// Crafting blocks the player unless the recipe is cooked or built at a construction that keeps a queue
	public bool IsBlockingCraft
	{
		get { return IsBlockingCraftType(Type); }
	}

	public float GetActualCraftTime(float multiplier = 1f)
	{
		// Scales linearly: a BaseCraftTime of 30 with multiplier 0.5 gives 15.
		return BaseCraftTime * multiplier;
	}

	/// <summary>
	/// Only CONSTRUCTION and the six types from CAMPFIRE to LAB_BENCH return false; every other
	/// type, DEFAULT included, falls through to true.
	/// </summary>
	public static bool IsBlockingCraftType(Types type)
	{
		switch (type)
		{
			case Types.CONSTRUCTION:
			case Types.CAMPFIRE:
			case Types.FIREPLACE:
			case Types.STOVE:
			case Types.FUMATORY:
			case Types.POT_STILL:
			case Types.LAB_BENCH:
				return false;
		}
		return true;
	}

	// The recipe types that can be crafted at a construction of the given type
	public static void GetCompatibleRecipeTypes(Types constructionType, ref HashSet<Types> recipeTypes)
	{
		// The set is cleared first so it holds only this call's result, and it must not be null.
		// Example: STOVE yields STOVE, FIREPLACE and CAMPFIRE.
		recipeTypes.Clear();
		recipeTypes.Add(constructionType);
		switch (constructionType)
		{
			case Types.STOVE:
				recipeTypes.Add(Types.FIREPLACE);
				recipeTypes.Add(Types.CAMPFIRE);
				break;
			case Types.FIREPLACE:
				recipeTypes.Add(Types.CAMPFIRE);
				break;
			case Types.METAL_WORKBENCH:
				recipeTypes.Add(Types.WORKBENCH);
				break;
		}
	}

	public static Color GetColor(Types type)
	{
		switch (type)
		{
			case Types.CAMPFIRE: return new Color(1f, 0.6f, 0.2f);
			case Types.FIREPLACE: return new Color(1f, 0.4f, 0.3f);
			case Types.STOVE: return new Color(1f, 0.8f, 0.3f);
			case Types.FUMATORY: return new Color(0.8f, 0.7f, 0.5f);
			case Types.POT_STILL: return new Color(0.5f, 0.8f, 1f);
			case Types.LAB_BENCH: return new Color(0.6f, 1f, 0.6f);
			case Types.ANVIL: return new Color(0.7f, 0.7f, 0.8f);
			case Types.WORKBENCH: return new Color(0.9f, 0.8f, 0.6f);
			case Types.METAL_WORKBENCH: return new Color(0.6f, 0.8f, 0.9f);
		}
		// DEFAULT, CONSTRUCTION, PUDDLE and CONSTRUCTION_BLOCK_UPGRADE have no case and get white.
		return Color.white;
	}

	// A construction recipe type and the item type of the construction share their name
	public static Item.Types ConvertTypeToItemType(Types type)
	{
		Item.Types itemType;
		// DEFAULT is turned away first, as it shares 0 with three aliases and ToString's name for
		// it is not fixed; a name missing from Item.Types also gives UNKNOWN.
		return type != Types.DEFAULT && Enum.TryParse(type.ToString(), out itemType) ? itemType : Item.Types.UNKNOWN;
	}

	public static Types ConvertFromItemType(Item.Types itemType)
	{
		Types type;
		// The reverse lookup by name: an item type with no same-named recipe type becomes DEFAULT.
		return Enum.TryParse(itemType.ToString(), out type) ? type : Types.DEFAULT;
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(ID);
		writer.Write((byte)Type);
		writer.Write((byte)InteractionType);
		writer.Write(ResultingItemID);
		writer.Write(Amount);
		writer.Write(BaseCraftTime);
		writer.Write(IngredientsRecoveryProbability);
		writer.Write(IsAvailableByDefault);
		writer.Write(IsBonusRecipe);
		writer.Write(IsHidden);
		writer.Write(IsQTESupported);
		writer.Write((byte)PlatformType);

		writer.Write(SupportedGameModes.Count);
		for (int i = 0; i < SupportedGameModes.Count; i++)
			writer.Write((byte)SupportedGameModes[i]);

		writer.Write(RequiredIngredientsMap.Count);
		foreach (var kvp in RequiredIngredientsMap)
		{
			writer.Write(kvp.Key);
			writer.Write(kvp.Value);
		}

		writer.Write(LinkedQuestIDs.Count);
		for (int i = 0; i < LinkedQuestIDs.Count; i++)
			writer.Write(LinkedQuestIDs[i]);
	}

	public void Load(BinaryReader reader)
	{
		// The version byte is read only to keep the stream in step with Save's layout.
		byte loadedVersion = reader.ReadByte();
		ID = reader.ReadInt32();
		Type = (Types)reader.ReadByte();
		InteractionType = (InteractionTypes)reader.ReadByte();
		ResultingItemID = reader.ReadInt32();
		Amount = reader.ReadInt32();
		BaseCraftTime = reader.ReadSingle();
		IngredientsRecoveryProbability = reader.ReadInt32();
		IsAvailableByDefault = reader.ReadBoolean();
		IsBonusRecipe = reader.ReadBoolean();
		IsHidden = reader.ReadBoolean();
		IsQTESupported = reader.ReadBoolean();
		PlatformType = (PlatformTypes)reader.ReadByte();

		// Each collection is cleared first, so loading into a used instance replaces its contents
		// rather than appending to them.
		SupportedGameModes.Clear();
		for (int count = reader.ReadInt32(), i = 0; i < count; i++)
			SupportedGameModes.Add((GameModes)reader.ReadByte());

		RequiredIngredientsMap.Clear();
		for (int count = reader.ReadInt32(), i = 0; i < count; i++)
		{
			int itemID = reader.ReadInt32();
			RequiredIngredientsMap.Add(itemID, reader.ReadInt32());
		}

		LinkedQuestIDs.Clear();
		for (int count = reader.ReadInt32(), i = 0; i < count; i++)
			LinkedQuestIDs.Add(reader.ReadInt32());
	}
}
