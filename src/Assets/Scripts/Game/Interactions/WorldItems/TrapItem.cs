/*
 * Describes a placeable trap item whose drop, timing and HP settings are handed to a TrapTrigger
 * when it is built. cloneItem copies all ten settings, and GetCharacteristics shows only the
 * expiration and description rows. Save and Load stream the settings after the base item data in
 * one fixed order that both methods must keep.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class TrapItem : Item
{
    public int DropProbability;

    public float DropDelay;

    public float TrappedItemTTL;

    /// <summary>
    /// Starts at 1. Both drop list IDs start at -1 and HPReductionMultiplicatorWhenFull at 1, while
    /// every other setting starts at zero.
    /// </summary>
    public int ItemsLimit = 1;

    public int DropListID = -1;

    public int SeconAreaDropListID = -1;

    public float HP;

    public float HPReductionAmount;

    public float HPReductionPeriod;

    public float HPReductionMultiplicatorWhenFull = 1f;

    private byte innerVersion;

    public TrapItem()
    {
    }

    public TrapItem(Item.Types type, int typeIndex = 0) : base(type, typeIndex)
    {
    }

    protected override Item cloneItem()
    {
        TrapItem trapItem = new TrapItem();
        trapItem.ItemsLimit = this.ItemsLimit;
        trapItem.DropListID = this.DropListID;
        trapItem.SeconAreaDropListID = this.SeconAreaDropListID;
        trapItem.DropProbability = this.DropProbability;
        trapItem.DropDelay = this.DropDelay;
        trapItem.TrappedItemTTL = this.TrappedItemTTL;
        trapItem.HP = this.HP;
        trapItem.HPReductionAmount = this.HPReductionAmount;
        trapItem.HPReductionPeriod = this.HPReductionPeriod;
        trapItem.HPReductionMultiplicatorWhenFull = this.HPReductionMultiplicatorWhenFull;
        return trapItem;
    }

    public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
    {
        this.AddExpirationCharacteristics(ref characteristicsList, anotherItem);
        this.AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
    }

    public override bool Construct(GameObject construction)
    {
        // The construction object must carry a TrapTrigger. ManualConstructionItemID is set to -1
        // before Initialize receives this item.
        TrapTrigger component = construction.GetComponent<TrapTrigger>();
        component.ManualConstructionItemID = -1;
        component.Initialize(this);
        return true;
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(this.innerVersion);
        writer.Write(this.ItemsLimit);
        writer.Write(this.DropListID);
        writer.Write(this.SeconAreaDropListID);
        writer.Write(this.DropProbability);
        writer.Write(this.DropDelay);
        writer.Write(this.TrappedItemTTL);
        writer.Write(this.HP);
        writer.Write(this.HPReductionAmount);
        writer.Write(this.HPReductionPeriod);
        writer.Write(this.HPReductionMultiplicatorWhenFull);
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);
        // Read only to keep the stream aligned; the layout is the same for every version value.
        byte b = reader.ReadByte();
        this.ItemsLimit = reader.ReadInt32();
        this.DropListID = reader.ReadInt32();
        this.SeconAreaDropListID = reader.ReadInt32();
        // DropProbability is an Int32 in the stream, while DropDelay and the fields after it are
        // floats; changing a field's type shifts every later read.
        this.DropProbability = reader.ReadInt32();
        this.DropDelay = reader.ReadSingle();
        this.TrappedItemTTL = reader.ReadSingle();
        this.HP = reader.ReadSingle();
        this.HPReductionAmount = reader.ReadSingle();
        this.HPReductionPeriod = reader.ReadSingle();
        this.HPReductionMultiplicatorWhenFull = reader.ReadSingle();
    }
}
