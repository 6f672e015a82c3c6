/*
 * An anvil item with no data of its own: a clone is a fresh instance, its rows are expiration and
 * description, Save and Load handle only the base data and a version byte, and Construct passes
 * this item to the Anvil component on a built object and reports success.
 */
using UnityEngine;
using System;
using System.IO;

[Serializable]
public class AnvilItem : Item
{
    public AnvilItem() : base()
    {
    }

    public AnvilItem(Item.Types type, int typeIndex = 0) : base(type, typeIndex)
    {
    }

    protected override Item cloneItem()
    {
        AnvilItem item = new AnvilItem();
        return item;
    }

    public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
    {
        AddExpirationCharacteristics(ref characteristicsList, anotherItem);

        AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
    }

    public override bool Construct(GameObject construction)
    {
        Anvil constructionComponent = construction.GetComponent<Anvil>();
        // Set before Initialize, so the value is already in place when the component sets itself
        // up from this item.
        constructionComponent.ManualConstructionItemID = -1; // prevent embedment
        constructionComponent.Initialize(this);
        return true;
    }

    #region Serialization

    private byte innerVersion = 0; // increment this after deciding to change serialization format

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);

        writer.Write(innerVersion);
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);

        byte version = reader.ReadByte();
    }

    #endregion Serialization
}
