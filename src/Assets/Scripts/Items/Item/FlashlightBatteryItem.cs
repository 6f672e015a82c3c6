/*
 * Defines a battery item carrying one charge amount. It is listed for the UI by weight, expiry and
 * description, and is cloned and saved after the base data and a version byte.
 */
using UnityEngine;
using System.IO;

[System.Serializable]
public class FlashlightBatteryItem : Item
{
    private byte innerVersion;

    public float BatteryAmount;
	
	public FlashlightBatteryItem()
		: base()
	{
	}
	
	public FlashlightBatteryItem(Types type, int typeIndex = 0)
		: base(type, typeIndex)
	{
    }

    override protected Item cloneItem()
    {
        // Only BatteryAmount is copied into the new instance.
        return new FlashlightBatteryItem()
        {
            BatteryAmount = this.BatteryAmount,
        };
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

        writer.Write(BatteryAmount);
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);

        // The version is read so that BatteryAmount is taken from the right position.
        byte version = reader.ReadByte();

        BatteryAmount = reader.ReadSingle();
    }
}
