/*
 * A lab bench item: it shows expiration and description characteristics, hands itself to the
 * LabBench component of the placed object when constructed, and saves one version byte after the
 * base Item data.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class LabBenchItem : Item
{
    public LabBenchItem() {}

    public LabBenchItem(Types type, int typeIndex = 0) : base(type, typeIndex)
    {}

    /// <summary>
    /// Returns a blank instance; Item.Clone copies the base fields onto it.
    /// </summary>
    protected override Item cloneItem()
    {
        LabBenchItem item = new LabBenchItem();
        return item;
    }

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
    {
        AddExpirationCharacteristics(ref characteristicsList, anotherItem);
        AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
    }

    public override bool Construct(GameObject construction)
    {
        LabBench labBench = construction.GetComponent<LabBench>();
        labBench.ManualConstructionItemID = -1;
        labBench.Initialize(this);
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
