/*
 * Defines a carried item whose only extra data is a prefab name. It is listed for the UI by
 * weight, expiry and description, and is cloned and saved after the base item data with a version
 * byte.
 */
using UnityEngine;
using System.IO;

[System.Serializable]
public class CollectibleItem : Item
{
    private byte innerVersion;

    public string BoltPrefabName = string.Empty;

    public CollectibleItem()
		: base()
	{
    }

    public CollectibleItem(Types type, int typeIndex = 0)
		: base(type, typeIndex)
    {
    }

    override protected Item cloneItem()
    {
        return new CollectibleItem()
        {
            BoltPrefabName = this.BoltPrefabName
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

        // innerVersion is never assigned in this class, so the byte written is 0.
        writer.Write(innerVersion);

        // BinaryWriter stores the string length-prefixed, matching ReadString in Load; a null name
        // would make Write throw.
        writer.Write(BoltPrefabName);
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);

        // The byte is consumed so the following read lines up; nothing branches on it.
        byte version = reader.ReadByte();

        BoltPrefabName = reader.ReadString();
    }
}
