/*
 * A metal workbench item: it shows expiration and description characteristics, hands itself to the
 * MetalWorkbench component of the placed object when constructed, and saves one version byte after
 * the base Item data.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class MetalWorkbenchItem : Item
{
    public MetalWorkbenchItem() {}

    public MetalWorkbenchItem(Types type, int typeIndex = 0) : base(type, typeIndex)
    {}

    /// <summary>
    /// Returns a blank instance; Item.Clone copies the base fields onto it.
    /// </summary>
    protected override Item cloneItem()
    {
        MetalWorkbenchItem item = new MetalWorkbenchItem();
        return item;
    }

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
    {
        AddExpirationCharacteristics(ref characteristicsList, anotherItem);
        AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
    }

    public override bool Construct(GameObject construction)
    {
        MetalWorkbench workbench = construction.GetComponent<MetalWorkbench>();
        workbench.ManualConstructionItemID = -1;
        workbench.Initialize(this);
        return true;
    }

    byte innerVersion = 0;

    public override void Save(BinaryWriter writer)
    {
		base.Save(writer);

        writer.Write(innerVersion);
    }

    public override void Load(BinaryReader reader)
    {
		base.Load(reader);

        // Consumes the byte that Save appended, keeping the reader aligned.
        byte innerVersion = reader.ReadByte();
    }
}
