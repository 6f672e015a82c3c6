/*
 * Defines a building-block item tagged with a construction category and an upgrade recipe ID.
 * Building with it passes the item to the construction's ConstructionBlock component. Save data
 * stores the category as one byte after a version byte.
 */
using UnityEngine;
using System.IO;

[System.Serializable]
public class ConstructionBlockItem : Item
{
	public enum ConstructionTypes
	{
		NONE,
        FENCE,
        FOUNDATION,
        BEAM,
        WALL,
        ROOF,
        /// <summary>
        /// TOTAL_COUNT equals the number of categories before it, six including NONE.
        /// </summary>
        TOTAL_COUNT
	}

	private byte innerVersion;

    public ConstructionTypes ConstructionType = ConstructionTypes.FENCE;
    /// <summary>
    /// -1 is the default when no upgrade recipe is set.
    /// </summary>
    public int UpgradeRecipeID = -1;

    public ConstructionBlockItem()
        : base()
    {
    }

    public ConstructionBlockItem(Types type, int typeIndex = 0)
        : base(type, typeIndex)
	{
    }

    override protected Item cloneItem()
    {
        return new ConstructionBlockItem()
        {
            ConstructionType = this.ConstructionType,
            UpgradeRecipeID = this.UpgradeRecipeID
        };
    }

    public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
    {
        AddExpirationCharacteristics(ref characteristicsList, anotherItem);
        AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
    }

    public override bool Construct(GameObject construction)
    {
        // Expects the construction to carry a ConstructionBlock component, and reports success in
        // every case.
        ConstructionBlock constructionBlock = construction.GetComponent<ConstructionBlock>();
        constructionBlock.Initialize(this);

        return true;
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);

        writer.Write(innerVersion);

        // The enum is narrowed to a byte, so Load must read a byte and cast it back.
        writer.Write((byte)ConstructionType);
        writer.Write(UpgradeRecipeID);
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);

        byte version = reader.ReadByte();

        ConstructionType = (ConstructionTypes)reader.ReadByte();
        UpgradeRecipeID = reader.ReadInt32();
    }
}
