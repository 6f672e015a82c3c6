/*
 * Defines a food item with no data of its own. It lists weight, expiry and description, clones to
 * a blank instance and saves just a version byte after the base data.
 */
using UnityEngine;
using System.IO;

[System.Serializable]
public class FoodItem : Item
{
    private byte innerVersion;

    public FoodItem()
        : base()
	{
    }

    public FoodItem(Types type, int typeIndex = 0)
		: base(type, typeIndex)
    {
    }

    override protected Item cloneItem()
    {
        FoodItem newItem = new FoodItem();
        return newItem;
    }
	
	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddWeightCharacterisitc(ref characteristicsList, anotherItem);
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);

        writer.Write(innerVersion);
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);

        // The byte is consumed to keep Load in step with Save.
        byte version = reader.ReadByte();
    }
}
