/*
 * Describes a storage construction item whose settings are handed to a WarehouseTrigger when
 * built. These include its capacity, expiration modifier, access flags, drop and quest links, and
 * a code with scuffed digits. cloneItem copies them all, and GetCharacteristics shows capacity and
 * the expiration modifier. Save and Load stream them after the base data, with later fields gated
 * by the version byte.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[Serializable]
public class WarehouseItem : Item
{
    public float ExpirationRateModifier = 1f;

    public int WeightLimit = 20;

    public bool IsRefrigerator;

    public bool WithdrawalOnly;

    public bool AutoVanish;

    public int DropListID = -1;

    public int RequiredItemID = -1;

    public int LinkedQuestID = -1;

    public List<int> DigitsWithScuffMark = new List<int>(1);

    public int Code;

    public int CodeItemID = -1;

    /// <summary>
    /// Current layout version 3; Load uses the stored value to skip fields that older saves lack.
    /// </summary>
    private byte innerVersion = (byte)3;

    public WarehouseItem()
    {
    }

    public WarehouseItem(Item.Types type, int typeIndex = 0) : base(type, typeIndex)
    {
    }

    protected override Item cloneItem()
    {
        WarehouseItem warehouseItem = new WarehouseItem();
        warehouseItem.ExpirationRateModifier = this.ExpirationRateModifier;
        warehouseItem.IsRefrigerator = this.IsRefrigerator;
        warehouseItem.WithdrawalOnly = this.WithdrawalOnly;
        warehouseItem.AutoVanish = this.AutoVanish;
        warehouseItem.WeightLimit = this.WeightLimit;
        warehouseItem.DropListID = this.DropListID;
        warehouseItem.RequiredItemID = this.RequiredItemID;
        warehouseItem.LinkedQuestID = this.LinkedQuestID;
        warehouseItem.Code = this.Code;
        warehouseItem.CodeItemID = this.CodeItemID;
        warehouseItem.DigitsWithScuffMark.AddRange(this.DigitsWithScuffMark);
        return warehouseItem;
    }

    public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
    {
        this.AddExpirationCharacteristics(ref characteristicsList, anotherItem);
        ItemCharacteristic itemCharacteristic = new ItemCharacteristic();
        itemCharacteristic.Title = Locale.Instance.Get("UI/Characteristics/WeightLimit", null);
        // Integer division truncates, so a WeightLimit of 2500 shows as "2 Kg".
        itemCharacteristic.Value = this.WeightLimit / 1000 + " " + Locale.Instance.Get("UI/Characteristics/Kg", null);
        characteristicsList.Add(itemCharacteristic);
        ItemCharacteristic itemCharacteristic2 = new ItemCharacteristic();
        itemCharacteristic2.Title = Locale.Instance.Get("UI/Characteristics/ExpirationRateModifier", null);
        // Shown as a percentage, so 0.25 becomes "+25" and the default 1 becomes "+100".
        itemCharacteristic2.Value = "+" + Mathf.RoundToInt(this.ExpirationRateModifier * 100f);
        characteristicsList.Add(itemCharacteristic2);
        this.AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
    }

    public override bool Construct(GameObject construction)
    {
        // The construction object must carry a WarehouseTrigger, or component is null and the next
        // line throws.
        WarehouseTrigger component = construction.GetComponent<WarehouseTrigger>();
        component.ManualConstructionItemID = -1;
        component.Initialize(this);
        return true;
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(this.innerVersion);
        writer.Write(this.ExpirationRateModifier);
        writer.Write(this.WeightLimit);
        writer.Write(this.IsRefrigerator);
        writer.Write(this.WithdrawalOnly);
        writer.Write(this.AutoVanish);
        writer.Write(this.DropListID);
        writer.Write(this.RequiredItemID);
        writer.Write(this.LinkedQuestID);
        writer.Write(this.Code);
        writer.Write(this.CodeItemID);
        // The count and each digit are written as one byte each, so they round-trip only within 0
        // to 255.
        writer.Write((byte)this.DigitsWithScuffMark.Count);
        for (int i = 0; i < this.DigitsWithScuffMark.Count; i++)
        {
            writer.Write((byte)this.DigitsWithScuffMark[i]);
        }
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);
        byte b = reader.ReadByte();
        this.ExpirationRateModifier = reader.ReadSingle();
        this.WeightLimit = reader.ReadInt32();
        this.IsRefrigerator = reader.ReadBoolean();
        // The gates follow the write order rather than the version number. A version 2 stream
        // reads WithdrawalOnly, skips AutoVanish, then reads the version 1 block, while version 0
        // stops after IsRefrigerator.
        if (b >= 2)
        {
            this.WithdrawalOnly = reader.ReadBoolean();
        }
        if (b >= 3)
        {
            this.AutoVanish = reader.ReadBoolean();
        }
        if (b >= 1)
        {
            this.DropListID = reader.ReadInt32();
            this.RequiredItemID = reader.ReadInt32();
            this.LinkedQuestID = reader.ReadInt32();
            this.Code = reader.ReadInt32();
            this.CodeItemID = reader.ReadInt32();
            int num = (int)reader.ReadByte();
            for (int i = 0; i < num; i++)
            {
                // Digits are appended to whatever the list already holds.
                int b2 = (int)reader.ReadByte();
                this.DigitsWithScuffMark.Add(b2);
            }
        }
    }
}
