/*
 * Describes one craft in progress: the recipe, the item and quantity it produces, activation,
 * speed multiplier, start time, a position, and optionally the items removed to pay for it. Save
 * always writes the newest layout, marked with version 2, and Load reads version 0, 1 or 2
 * streams, skipping fields the older layouts lack. Time is stored relative to Time.time so that it
 * can be re-based on load.
 */
using UnityEngine;
using System.IO;

public class CraftedItemData : ISerializable
{
	public int RecipeID = -1;
	public int ItemID = -1;
	public int Quantity;
    public int Activation;
    public float CraftSpeeMultiplier = 1.0f;
    public float CraftStartTime = 0.0f;
	public ItemsStorage RemovedItemsStorage = null;
    public Vector3 NearestLinkedEntityPosition = Vector3.zero;

    /// <summary>
    /// Version 2 added Activation and version 1 added CraftSpeeMultiplier; Load branches on this
    /// number.
    /// </summary>
    private byte version = 2;

	public CraftedItemData() { }

	public CraftedItemData(int recipeID, int itemID, int quantity, int activation, float craftStartTime, float craftSpeeMultiplier, ItemsStorage removedItemsStorage)
	{
		RecipeID = recipeID;
		ItemID = itemID;
		Quantity = quantity;
        Activation = activation;
        CraftStartTime = craftStartTime;
        CraftSpeeMultiplier = craftSpeeMultiplier;
		RemovedItemsStorage = removedItemsStorage;
	}
    
	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(RecipeID);
		writer.Write(ItemID);
		writer.Write(Quantity);
        writer.Write(Activation);
        // Stored as an offset from the current time rather than as an absolute time.
        writer.Write(CraftStartTime - Time.time);
        writer.Write(CraftSpeeMultiplier);
        writer.Write(NearestLinkedEntityPosition.x);
        writer.Write(NearestLinkedEntityPosition.y);
        writer.Write(NearestLinkedEntityPosition.z);

		bool hasRemovedItems = RemovedItemsStorage != null;
		writer.Write(hasRemovedItems);
		if (hasRemovedItems)
		{
			RemovedItemsStorage.Save(writer);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte savedVersion = reader.ReadByte();
		RecipeID = reader.ReadInt32();
		ItemID = reader.ReadInt32();
	    Quantity = reader.ReadInt32();
        // Older streams carry no Activation, so it keeps its default of 0.
        if (savedVersion >= 2)
        {
            Activation = reader.ReadInt32();
        }
        CraftStartTime = Time.time + reader.ReadSingle();
        // For version 0 streams the multiplier stays at the value already in the field, 1.0 for a
        // freshly built instance.
        if (savedVersion >= 1)
        {
            CraftSpeeMultiplier = reader.ReadSingle();
        }
        NearestLinkedEntityPosition.x = reader.ReadSingle();
        NearestLinkedEntityPosition.y = reader.ReadSingle();
        NearestLinkedEntityPosition.z = reader.ReadSingle();
		// A flag byte comes before the optional storage so that Load knows whether to read it.
		bool hasRemovedItems = reader.ReadBoolean();
		if (hasRemovedItems)
		{
			// Restored as a plain ItemsStorage whatever type was saved, so only the base storage
			// fields come back.
			RemovedItemsStorage = new ItemsStorage();
			RemovedItemsStorage.Load(reader);
		}
	}
}
