/*
 * Models a blueprint that stores the ID of a weapon, shows only weight, expiration and description
 * characteristics, and saves the ID after the base item data and a version byte.
 */
using UnityEngine;
using System;
using Debuffs;
using System.IO;

[Serializable]
public class BlueprintItem : Item
{
    public int WeaponID;

    private byte innerVersion;

    public BlueprintItem() : base() { }

    public BlueprintItem(Types type, int typeIndex = 0) : base(type, typeIndex) { }

    protected override Item cloneItem()
    {
        return new BlueprintItem()
        {
            WeaponID = WeaponID,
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
        writer.Write(WeaponID);
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);

        // The version byte is read only to keep the stream aligned before the weapon ID.
        byte innerVersion = reader.ReadByte();
        WeaponID = reader.ReadInt32();
    }
}
