/*
 * Item that sets up a Workbench component when placed: Construct finds the component on the given
 * object, sets its ManualConstructionItemID to -1 and initializes it with this item. It has no
 * fields of its own, so cloning makes an empty instance and serialization adds only a version byte
 * after the base data.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class WorkbenchItem : Item
{
    private byte innerVersion = 0;

    public WorkbenchItem()
    {

    }

    public WorkbenchItem(Item.Types type, int typeIndex = 0) : base(type, typeIndex)
    {

    }

    protected override Item cloneItem()
    {
        WorkbenchItem w = new WorkbenchItem()
        {

        };
        return w;
    }

    public override void GetCharacteristics (ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
    {
        AddExpirationCharacteristics(ref characteristicsList, anotherItem);
        AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
    }

    public override bool Construct (GameObject construction)
    {
        Workbench w = construction.GetComponent<Workbench>();
        w.ManualConstructionItemID = -1;
        w.Initialize(this);

        return true;
    }

    public override void Save (BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(innerVersion);
    }

    public override void Load (BinaryReader reader)
    {
        base.Load(reader);
        byte version = reader.ReadByte();
    }
}
