/*
 * Models an item of type scope, silencer or magazine that carries whole-number and percentage
 * modifiers plus three shot-sound values, and turns them into display rows. GetCharacteristics
 * builds tooltip rows for this item alone or compares it with another modifier, formatting each
 * number with an explicit sign through convertCharacteristic. Save and Load write and read the
 * fields in one fixed order after the base item data, led by a version byte, so the two methods
 * must change together.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class WeaponModifierItem : Item
{
    public enum Types
    {
        SCOPE,
        SILENCER,
        MAGAZINE
    }

    public enum ScopeTypes
    {
        NONE,
        COLLIMNATING_SCOPE,
        LASER_SCOPE
    }

    /// <summary>
    /// Defaults to PISTOL; Save stores it as a single byte, like both enum fields below.
    /// </summary>
    public WeaponItem.Types CompatibleWeaponType = WeaponItem.Types.PISTOL;
    public Types ModifierType;
    public ScopeTypes ScopeType;

    /// <summary>
    /// Whole-number modifiers, each shown with a sign by GetCharacteristics, e.g. 5 as "+5", 0 as
    /// "0" and -5 as "-5".
    /// </summary>
    public int ExtraBulletsCount;
    public int ExtraRange;
    public int DamageModPercent;
    public int AccuracyModPercent;
    public int FireRateModPercent;
    public int RecoilModPercent;
    /// <summary>
    /// Only ExtraShotSoundRange is displayed, and only for silencers; all three values are still
    /// cloned and saved.
    /// </summary>
    public float ExtraShotSoundRange;
    public float ExtraShotSoundAgressionPoints;
    public float ExtraShotSoundMemoryTime;

    /// <summary>
    /// Written as the first byte after the base item data; Load reads it back into a local so the
    /// following fields stay aligned.
    /// </summary>
    private byte innerVersion = 0;

    public WeaponModifierItem()
    {

    }

    public WeaponModifierItem(Item.Types type, int typeIndex = 0) : base(type, typeIndex)
    {

    }

    /// <summary>
    /// Copies the modifier fields into a fresh instance; innerVersion is not copied but keeps its
    /// default of 0.
    /// </summary>
    protected override Item cloneItem()
    {
        WeaponModifierItem a = new WeaponModifierItem()
        {
            ModifierType = this.ModifierType,
            ScopeType = this.ScopeType,
            CompatibleWeaponType = this.CompatibleWeaponType,
            ExtraBulletsCount = this.ExtraBulletsCount,
            ExtraRange = this.ExtraRange,
            DamageModPercent = this.DamageModPercent,
            AccuracyModPercent = this.AccuracyModPercent,
            FireRateModPercent = this.FireRateModPercent,
            RecoilModPercent = this.RecoilModPercent,
            ExtraShotSoundRange = this.ExtraShotSoundRange,
            ExtraShotSoundAgressionPoints = this.ExtraShotSoundAgressionPoints,
            ExtraShotSoundMemoryTime = this.ExtraShotSoundMemoryTime
        };
        return a;
    }

    /// <summary>
    /// Adds weight and expiration rows, then six modifier rows in fixed order, an optional noise
    /// row, then the description. With anotherItem, Value shows the other item's figure and
    /// OldValue this item's, so each row compares the two; without it OldValue is empty.
    /// </summary>
    public override void GetCharacteristics (ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
    {
        AddWeightCharacterisitc(ref characteristicsList, anotherItem);
        AddExpirationCharacteristics(ref characteristicsList, anotherItem);

        // A non-null anotherItem must be a WeaponModifierItem, or this cast throws
        // InvalidCastException.
        WeaponModifierItem w = (anotherItem != null) ? (WeaponModifierItem)anotherItem : null;

        ItemCharacteristic i1 = new ItemCharacteristic();
        i1.Title = Locale.Instance.Get("UI/Characteristics/Modifier/ExtraDamage");
        if (w != null)
        {
            i1.Value = convertCharacteristic(w.DamageModPercent);
            i1.OldValue = convertCharacteristic(DamageModPercent);
        }
        else
        {
            i1.Value = convertCharacteristic(DamageModPercent);
            i1.OldValue = string.Empty;
        }
        characteristicsList.Add(i1);

        ItemCharacteristic i2 = new ItemCharacteristic();
        i2.Title = Locale.Instance.Get("UI/Characteristics/Modifier/ExtraBullets");
        if (w != null)
        {
            i2.Value = convertCharacteristic(w.ExtraBulletsCount);
            i2.OldValue = convertCharacteristic(ExtraBulletsCount);
        }
        else
        {
            i2.Value = convertCharacteristic(ExtraBulletsCount);
            i2.OldValue = string.Empty;
        }
        characteristicsList.Add(i2);

        ItemCharacteristic i3 = new ItemCharacteristic();
        i3.Title = Locale.Instance.Get("UI/Characteristics/Modifier/ExtraRange");
        if (w != null)
        {
            i3.Value = convertCharacteristic(w.ExtraRange);
            i3.OldValue = convertCharacteristic(ExtraRange);
        }
        else
        {
            i3.Value = convertCharacteristic(ExtraRange);
            i3.OldValue = string.Empty;
        }
        characteristicsList.Add(i3);

        ItemCharacteristic i4 = new ItemCharacteristic();
        i4.Title = Locale.Instance.Get("UI/Characteristics/Accuracy");
        if (w != null)
        {
            i4.Value = convertCharacteristic(w.AccuracyModPercent);
            i4.OldValue = convertCharacteristic(AccuracyModPercent);
        }
        else
        {
            i4.Value = convertCharacteristic(AccuracyModPercent);
            i4.OldValue = string.Empty;
        }
        characteristicsList.Add(i4);

        ItemCharacteristic i5 = new ItemCharacteristic();
        i5.Title = Locale.Instance.Get("UI/Characteristics/Modifier/FireRate");
        if (w != null)
        {
            i5.Value = convertCharacteristic(w.FireRateModPercent);
            i5.OldValue = convertCharacteristic(FireRateModPercent);
        }
        else
        {
            i5.Value = convertCharacteristic(FireRateModPercent);
            i5.OldValue = string.Empty;
        }
        characteristicsList.Add(i5);

        ItemCharacteristic i6 = new ItemCharacteristic();
        i6.Title = Locale.Instance.Get("UI/Characteristics/Recoil");
        if (w != null)
        {
            i6.Value = convertCharacteristic(w.RecoilModPercent);
            i6.OldValue = convertCharacteristic(RecoilModPercent);
        }
        else
        {
            i6.Value = convertCharacteristic(RecoilModPercent);
            i6.OldValue = string.Empty;
        }
        characteristicsList.Add(i6);

        // Decided by this item's ModifierType, not anotherItem's, so comparing a non-silencer
        // against a silencer shows no noise row.
        if(ModifierType == Types.SILENCER)
        {
            ItemCharacteristic i7 = new ItemCharacteristic();
            i7.Title = Locale.Instance.Get("UI/Characteristics/NoiseReduction");
            if (w != null)
            {
                i7.Value = convertCharacteristic(w.ExtraShotSoundRange);
                i7.OldValue = convertCharacteristic(ExtraShotSoundRange);
            }
            else
            {
                i7.Value = convertCharacteristic(ExtraShotSoundRange);
                i7.OldValue = string.Empty;
            }
            characteristicsList.Add(i7);
        }

        AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
    }

    /// <summary>
    /// Rounds to the nearest integer before formatting, e.g. 2.6 becomes "+3".
    /// </summary>
    private string convertCharacteristic (float characteristic)
    {
        return convertCharacteristic(Mathf.RoundToInt(characteristic));
    }

    private string convertCharacteristic (int characteristic)
    {
        // Only strictly positive values get a "+"; negatives already carry "-" from ToString, and
        // zero prints as "0".
        if(characteristic > 0)
        {
            return "+" + characteristic;
        }
        else
        {
            return characteristic.ToString();
        }
    }

    /// <summary>
    /// This order is the stream format: base data, version byte, three enum bytes, six Int32
    /// values, three Singles. Load must read the same sequence.
    /// </summary>
    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(innerVersion);
        writer.Write((byte)ModifierType);
        writer.Write((byte)ScopeType);
        writer.Write((byte)CompatibleWeaponType);
        writer.Write(ExtraBulletsCount);
        writer.Write(ExtraRange);
        writer.Write(DamageModPercent);
        writer.Write(AccuracyModPercent);
        writer.Write(FireRateModPercent);
        writer.Write(RecoilModPercent);
        writer.Write(ExtraShotSoundRange);
        writer.Write(ExtraShotSoundAgressionPoints);
        writer.Write(ExtraShotSoundMemoryTime);
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);
        // Read to consume the version byte; its value does not change how the rest is parsed.
        byte version = reader.ReadByte();
        ModifierType = (Types)reader.ReadByte();
        ScopeType = (ScopeTypes)reader.ReadByte();
        CompatibleWeaponType = (WeaponItem.Types)reader.ReadByte();
        ExtraBulletsCount = reader.ReadInt32();
        ExtraRange = reader.ReadInt32();
        DamageModPercent = reader.ReadInt32();
        AccuracyModPercent = reader.ReadInt32();
        FireRateModPercent = reader.ReadInt32();
        RecoilModPercent = reader.ReadInt32();
        ExtraShotSoundRange = reader.ReadSingle();
        ExtraShotSoundAgressionPoints = reader.ReadSingle();
        ExtraShotSoundMemoryTime = reader.ReadSingle();
    }
}
