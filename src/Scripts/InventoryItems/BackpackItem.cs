/*
 * Models a backpack that sets a weight limit and may unlock extra artifact slots. A non-default
 * backpack, while equipped, applies a hidden, permanent strength debuff scaled from its weight
 * limit, which UnEquip clears and drops. Tooltip characteristics compare two backpacks as a new
 * Value against an OldValue. Save and Load write and read the fields in a fixed order after the
 * base item data.
 */
using UnityEngine;
using System;
using Debuffs;
using System.IO;

[Serializable]
public class BackpackItem : Item
{
    public int WeightLimit;

    /// <summary>
    /// A default backpack applies no debuff on Equip and skips removal on UnEquip.
    /// </summary>
    public bool IsDefault;

    public int AdditionalArtifactSlots;

    private byte innerVersion;

    /// <summary>
    /// Debuff applied by the last Equip of a non-default backpack. UnEquip sets it back to null.
    /// </summary>
    private StrengthDownDebuff buff;

    public BackpackItem() : base() { }

    public BackpackItem(Types type, int typeIndex = 0) : base(type, typeIndex) { }

    protected override Item cloneItem()
    {
        return new BackpackItem()
        {
            IsDefault = IsDefault,
            WeightLimit = WeightLimit,
            AdditionalArtifactSlots = AdditionalArtifactSlots
        };
    }

    public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
    {
        // anotherItem must be null or a BackpackItem, because the cast throws for other item
        // types. Unlike other items, no weight or expiration rows are added here.
        BackpackItem anotherBackpack = (BackpackItem)anotherItem;

        if (AdditionalArtifactSlots > 0 || (anotherBackpack != null && anotherBackpack.AdditionalArtifactSlots > 0))
        {
            var characteristic = new ItemCharacteristic();
            characteristic.Title = Locale.Instance.Get("UI/Characteristics/UnlockedSlots");
            if (anotherBackpack != null)
            {
                characteristic.Value = anotherBackpack.AdditionalArtifactSlots.ToString();
                characteristic.OldValue = AdditionalArtifactSlots.ToString();
            }
            else
            {
                characteristic.Value = AdditionalArtifactSlots.ToString();
                characteristic.OldValue = string.Empty;
            }

            characteristicsList.Add(characteristic);
        }

        var characteristic2 = new ItemCharacteristic();
        characteristic2.Title = Locale.Instance.Get("UI/Characteristics/BackpackWeightLimit");
        if (anotherBackpack != null)
        {
            characteristic2.Value = anotherBackpack.WeightLimit.ToString();
            characteristic2.OldValue = WeightLimit.ToString();
        }
        else
        {
            characteristic2.Value = WeightLimit.ToString();
            characteristic2.OldValue = string.Empty;
        }

        characteristicsList.Add(characteristic2);
        AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
    }

    public override void Equip()
    {
        base.Equip();

        if (!IsDefault)
        {
            if (UIWindowsManager.TopWindow != null || UIWindowsManager.IsAnimating || !UIWindowsManager.IsStackEmpty)
            {
                FPSPlayer.AreDebuffPopupsBlocked = true;
            }
            // The debuff strength scales with the limit, so a WeightLimit of 60 gives 3.
            buff = new StrengthDownDebuff(WeightLimit / 20f, 10f);
            buff.IsIsolated = true;
            buff.LastingForever = true;
            buff.IsHidden = true;
            GameClient.player.PlayerData.ApplyDebuff(buff);
            FPSPlayer.AreDebuffPopupsBlocked = false;
        }
    }

    public override void UnEquip()
    {
        base.UnEquip();
        // The null check makes a second UnEquip, or an UnEquip without an earlier Equip, do
        // nothing.
        if (!IsDefault && buff != null)
        {
            if (UIWindowsManager.TopWindow != null || UIWindowsManager.IsAnimating || !UIWindowsManager.IsStackEmpty)
            {
                FPSPlayer.AreDebuffPopupsBlocked = true;
            }
            buff.Clear(GameClient.player.PlayerData);
            buff.isActive = false;
            buff = null;
            FPSPlayer.AreDebuffPopupsBlocked = false;
        }
    }


    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(innerVersion);
        writer.Write(WeightLimit);
        writer.Write(IsDefault);
        writer.Write(AdditionalArtifactSlots);
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);

        // The version byte is read to keep the stream aligned, but no field depends on it yet.
        byte innerVersion = reader.ReadByte();
        WeightLimit = reader.ReadInt32();
        IsDefault = reader.ReadBoolean();
        AdditionalArtifactSlots = reader.ReadInt32();
    }
}
