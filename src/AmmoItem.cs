/*
 * Describes an ammunition item: a damage range, the ids of the weapons it fits and a prefab name,
 * and turns them into text and stat rows for the UI. getInformationString joins localized short
 * weapon names into one line. GetCharacteristics builds weight, expiration, damage and description
 * rows, optionally set against a compared item. cloneItem copies every field, and Save/Load write
 * and read the base item, a version byte, the damages, the id list and the prefab name in one
 * fixed order that both sides must keep.
 */
using System;
using UnityEngine;
using System.IO;
using System.Collections.Generic;

[Serializable]
public class AmmoItem : Item
{
    public float MinDamage; // Damage modifier by default
    public float MaxDamage = 10.0f; // Damage modifier by default

    /// <summary>
    /// Each id is looked up by weapon name in getInformationString, and the list order sets the
    /// order the names are printed in.
    /// </summary>
    public List<int> SupportedWeaponIDs = new List<int>();

    /// <summary>
    /// Replace item in world with prefab instantiation. Useful to track for ammo boxes
    /// </summary>
    public string AmmoPrefab = string.Empty;

    public AmmoItem() : base()
    {
    }

    public AmmoItem(Item.Types type, int typeIndex = 0) : base(type, typeIndex)
    {
    }

    protected override string getInformationString(bool bAddPrefix = true)
    {
        // Get supported weapons list as string
        string supportedWeapons = string.Empty;
        // Several ids can give the same localized name, so names already printed are tracked; if
        // ids 3 and 7 both give the same name, it is printed once.
        HashSet<string> printedWeaponNames = new HashSet<string>();
        for (int i = 0; i < SupportedWeaponIDs.Count; i += 1)
        {
            int weaponId = SupportedWeaponIDs[i];
            string weaponName = Locale.Instance.Get("Items/Short/" + ItemIdentifiers.S.GetValue(weaponId), string.Empty);
            // Ids with no localized short name are skipped, because the lookup falls back to an
            // empty string.
            if (weaponName.Length == 0 || printedWeaponNames.Contains(weaponName))
            {
                continue;
            }
            // The prefix or the separator is chosen by whether anything has been appended yet;
            // with bAddPrefix false the first name starts the string bare, and if no name
            // qualifies the result stays empty.
            if (supportedWeapons.Length == 0)
            {
                if (bAddPrefix)
                {
                    supportedWeapons = Locale.Instance.Get("UI/Ammo/SupportedWeapons") + " ";
                }
            }
            else
            {
                supportedWeapons += ", ";
            }
            supportedWeapons += weaponName;
            printedWeaponNames.Add(weaponName);
        }
        return supportedWeapons;
    }

    public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
    {
        AddWeightCharacterisitc(ref characteristicsList, anotherItem);

        AddExpirationCharacteristics(ref characteristicsList, anotherItem);

        // A non-null compared item must be an AmmoItem, or the cast throws.
        AmmoItem ammoItem = anotherItem != null ? (AmmoItem)anotherItem : null;

        ItemCharacteristic damageChar = new ItemCharacteristic();
        damageChar.Title = Locale.Instance.Get("UI/Characteristics/Damage");
        // When comparing, Value shows the other item's range and OldValue shows this one's, for
        // example 5-12 against 0-10.
        if (ammoItem != null)
        {
            damageChar.Value = ammoItem.MinDamage + "-" + ammoItem.MaxDamage;
            damageChar.OldValue = MinDamage + "-" + MaxDamage;
        }
        else
        {
            damageChar.Value = MinDamage + "-" + MaxDamage;
            damageChar.OldValue = string.Empty;
        }
        characteristicsList.Add(damageChar);

        AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
    }

    protected override Item cloneItem()
    {
        AmmoItem item = new AmmoItem();
        item.MinDamage = MinDamage;
        item.MaxDamage = MaxDamage;
        item.AmmoPrefab = AmmoPrefab;
        item.SupportedWeaponIDs.AddRange(SupportedWeaponIDs);
        return item;
    }

    #region Serialization

    private byte innerVersion = 0; // increment this after deciding to change serialization format

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);

        writer.Write(innerVersion);

        writer.Write(MinDamage);
        writer.Write(MaxDamage);
        // The count goes before the ids so Load knows how many Int32 values to read.
        writer.Write(SupportedWeaponIDs.Count);
        for (int i = 0; i < SupportedWeaponIDs.Count; i += 1)
        {
            writer.Write(SupportedWeaponIDs[i]);
        }
        writer.Write(AmmoPrefab);
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);

        byte version = reader.ReadByte();

        MinDamage = reader.ReadSingle();
        MaxDamage = reader.ReadSingle();

        // Clearing first makes Load replace any ids already in the list, such as ones set by a
        // constructor, instead of appending to them.
        SupportedWeaponIDs.Clear();
        int supportedWeaponsCount = reader.ReadInt32();
        for (int i = 0; i < supportedWeaponsCount; i += 1)
        {
            int supportedWeaponId = reader.ReadInt32();
            SupportedWeaponIDs.Add(supportedWeaponId);
        }

        AmmoPrefab = reader.ReadString();
    }

    #endregion Serialization
}
