/*
 * Describes a turret item with no settings of its own. Building it hands the item to the Turret
 * component on the construction object, and its characteristics are just the expiration and
 * description rows. Save and Load add only one version byte after the base data, and both must
 * agree on it to keep the stream aligned.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class TurretItem : Item
{
    private byte innerVersion;

    public TurretItem()
    {
    }

    public TurretItem(Item.Types type, int typeIndex = 0) : base(type, typeIndex)
    {
    }

    protected override Item cloneItem()
    {
        // Only a fresh instance is returned, since the class has no fields to copy beyond the
        // version byte.
        TurretItem turretItem = new TurretItem();
        return turretItem;
    }

    public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
    {
        this.AddExpirationCharacteristics(ref characteristicsList, anotherItem);
        this.AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
    }

    public override bool Construct(GameObject construction)
    {
        Turret component = construction.GetComponent<Turret>();
        component.ManualConstructionItemID = -1;
        component.Initialize(this);
        return true;
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(this.innerVersion);
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);
        byte b = reader.ReadByte();
    }
}
