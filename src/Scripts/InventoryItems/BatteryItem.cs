/*
 * Models a consumable battery that restores a set amount and may be rechargeable. Its tooltip
 * lists weight, expiration, a recharge notice when activation is required, and the restored amount
 * rounded to a whole number. Save writes version 1, and Load reads IsRechargeable only from data
 * of that version or later.
 */
using UnityEngine;
using System;
using Debuffs;
using System.IO;

[Serializable]
public class BatteryItem : Item
{
    public float BatteryAmount;

    public bool IsRechargeable;

    private byte innerVersion = 1;

    public BatteryItem() : base() { }

    public BatteryItem(Types type, int typeIndex = 0) : base(type, typeIndex) { }

    protected override Item cloneItem()
    {
        return new BatteryItem()
        {
            BatteryAmount = BatteryAmount,
            IsRechargeable = IsRechargeable
        };
    }

    public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
    {
        AddWeightCharacterisitc(ref characteristicsList, anotherItem);
        AddExpirationCharacteristics(ref characteristicsList, anotherItem);
        if (RequiresActivation)
        {
            var characteristic = new ItemCharacteristic();
            characteristic.Title = Locale.Instance.Get("UI/RequiresRecharge");
            characteristicsList.Add(characteristic);
        }

        var characteristic2 = new ItemCharacteristic();
        characteristic2.Title = Locale.Instance.Get("UI/Characteristics/BatteryRecoveryAmmount");
        // The amount is rounded for display, so 12.6 shows as 13.
        characteristic2.Value = Mathf.RoundToInt(BatteryAmount).ToString();
        characteristic2.OldValue = string.Empty;
        characteristicsList.Add(characteristic2);

        AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
    }


    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(innerVersion);
        writer.Write(BatteryAmount);
        writer.Write(IsRechargeable);
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);

        byte innerVersion = reader.ReadByte();
        BatteryAmount = reader.ReadSingle();
        // Older data has no rechargeable flag, so it keeps its default of false.
        if (innerVersion >= 1)
            IsRechargeable = reader.ReadBoolean();
    }
}
