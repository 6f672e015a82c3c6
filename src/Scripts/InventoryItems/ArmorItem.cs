/*
 * Models wearable armor whose durability, kept in the 0 to 1 range, drives its broken state,
 * damage factor, skill-point cost and a durability readout. Resistances are scaled down by a
 * shared decrease factor both when they are listed as tooltip characteristics and when Equip turns
 * them into hidden, permanent resistance debuffs on the player. Equip fills buffsList with those
 * debuffs in ResistancesList order, and UnEquip clears and empties the list again. Repair resets
 * both durability and the decrease factor. Save and Load write and read the fields in one fixed
 * order behind a version byte.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Debuffs;
using System.IO;

[Serializable]
public class ArmorItem : Item
{
    /// <summary>
    /// Number of extra artifact slots the armor unlocks. It is shown as a characteristic only when
    /// this armor or the one it is compared with has more than zero.
    /// </summary>
    public int AdditionalArtifactSlots;

    /// <summary>
    /// Chest or drop list handed to the player when durability reaches zero. A negative value means
    /// nothing is given.
    /// </summary>
    public int BrokenDropListID = -1;
    /// <summary>
    /// Remaining durability, where 1 is intact. LowerDurability subtracts from it and Repair sets
    /// it back to 1.
    /// </summary>
    public float Durability = 1f;
    public float DurabilityPerTakenDamage = 0.1f;

    /// <summary>
    /// Fraction by which every resistance percent is scaled down, as in Percent * (1 - factor).
    /// Repair sets it to 0.
    /// </summary>
    private float resistancesDecreaseFactor;
    public List<Resistance> ResistancesList = new List<Resistance>();
	
	/// <summary>
	/// Debuffs created by Equip, one per resistance in ResistancesList order, kept so that UnEquip
	/// can remove them.
	/// </summary>
	private BetterList<ResistanceDownDebuff> buffsList = new BetterList<ResistanceDownDebuff>();

    /// <summary>
    /// Format version written by Save. Load reads BrokenDropListID only when the stored version is
    /// at least 1.
    /// </summary>
    private byte innerVersion = 1;

    public ArmorItem() : base() { }

    public ArmorItem(Types type, int typeIndex = 0) : base(type, typeIndex) { }

    public float ResistancesDecreaseFactor
    {
        get { return resistancesDecreaseFactor; }
        set
        {
            if (resistancesDecreaseFactor != value)
            {
                resistancesDecreaseFactor = value;
            }
        }
    }

    /// <summary>
    /// Broken when the base item says so, or when durability falls to the threshold setting, which
    /// is read as a percent. With a threshold of 20, durability 0.2 or lower counts as broken.
    /// </summary>
    public override bool IsBroken
    {
        get
        {
            if (base.IsBroken)
                return true;

            return Durability <= GameSettings.S.ArmorDurabilityThreshold / 100f;
        }
    }

    /// <summary>
    /// Passes through a base factor of exactly 1. Otherwise it returns the worn share, so
    /// durability 0.7 gives 0.3.
    /// </summary>
    public override float DamageFactor
    {
        get
        {
            if (base.DamageFactor == 1f)
                return 1f;

            return 1f - Durability;
        }
    }

    public override int CostInSkillPoints
    {
        // Scales the base cost by durability and floors the result at 1 when there is any cost.
        // With BaseCost 10 and durability 0.04, RoundToInt(0.4) is 0, so the cost is raised to 1.
        // A BaseCost of 0 or less gives 0.
        get { return BaseCost > 0 ? Mathf.Max(Mathf.RoundToInt(BaseCost * Durability), 1) : 0; }
    }

    public override bool CanLowerDurability()
    {
        return true;
    }

    /// <summary>
    /// Once durability reaches zero or below, the armor leaves its slot, the broken drop list is
    /// handed out, and one unit is taken from the stack. Each further call that keeps durability at
    /// or below zero repeats all three steps.
    /// </summary>
    public override void LowerDurability(float cost)
    {
        Durability -= cost;
        if (Durability <= 0f)
        {
            // A SlotID of 0 means the item is not in a slot, so there is nothing to remove.
            if (SlotID != 0)
                GameClient.player.InventorySlots.RemoveItem(this);
            if (BrokenDropListID >= 0)
                GameClient.player.GiveItemsFromChest(BrokenDropListID, true);
            --Amount;
        }
    }

    public override bool Repair()
    {
        Durability = 1f;
        ResistancesDecreaseFactor = 0;
        return true;
    }

    protected override Item cloneItem()
    {
        ArmorItem a = new ArmorItem();
        a.AdditionalArtifactSlots = AdditionalArtifactSlots;
        a.BrokenDropListID = BrokenDropListID;
        a.Durability = this.Durability;
        a.DurabilityPerTakenDamage = this.DurabilityPerTakenDamage;
        a.ResistancesDecreaseFactor = this.ResistancesDecreaseFactor;
        // The clone gets its own list, but Resistance is a reference type, so both lists hold the
        // same Resistance objects.
        a.ResistancesList.AddRange(this.ResistancesList);
        return a;
    }

    public bool HasResist(DamageType type)
    {
        for (int i = 0; i < ResistancesList.Count; i++)
        {
            if (ResistancesList[i].Type == type)
                return true;
        }
        return false;
    }

    /// <summary>
    /// anotherItem must be null or an ArmorItem, because the cast below throws for any other item
    /// type. When a second armor is given, Value holds that armor's figure and OldValue holds this
    /// one's, so the tooltip can show the change.
    /// </summary>
    public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
    {
        AddWeightCharacterisitc(ref characteristicsList, anotherItem);
        AddExpirationCharacteristics(ref characteristicsList, anotherItem);

        ArmorItem anotherArmor = anotherItem != null ? ((ArmorItem)anotherItem) : null;

        if (AdditionalArtifactSlots > 0 || (anotherArmor != null && anotherArmor.AdditionalArtifactSlots > 0))
        {
            var characteristic = new ItemCharacteristic();
            characteristic.Title = Locale.Instance.Get("UI/Characteristics/UnlockedSlots");
            if (anotherArmor != null)
            {
                characteristic.Value = anotherArmor.AdditionalArtifactSlots.ToString();
                characteristic.OldValue = AdditionalArtifactSlots.ToString();
            }
            else
            {
                characteristic.Value = AdditionalArtifactSlots.ToString();
                characteristic.OldValue = string.Empty;
            }

            characteristicsList.Add(characteristic);
        }

        // Durability is shown as percent worn, so durability 0.75 shows as 25.
        if (!InventoryWindow.IsStackSelected)
        {
            var characteristic = new ItemCharacteristic();
            characteristic.Title = Locale.Instance.Get("UI/Characteristics/Durability");
            if (anotherArmor != null)
            {
                characteristic.Value = Mathf.RoundToInt((1f - anotherArmor.Durability) * 100f).ToString();
                characteristic.OldValue = Mathf.RoundToInt((1f - this.Durability) * 100f).ToString();
            }
            else
            {
                characteristic.Value = Mathf.RoundToInt((1f - this.Durability) * 100f).ToString();
                characteristic.OldValue = string.Empty;
            }

            characteristicsList.Add(characteristic);
        }

        // First lists every resistance this armor has, paired with the other armor's resistance of
        // the same type if it has one.
        for (int i = 0; i < ResistancesList.Count; i++)
        {
            Resistance resist = ResistancesList[i];
            Resistance resist2 = anotherArmor != null ? anotherArmor.getResist(resist.Type) : null;
            addResistCharacteristic(ref characteristicsList, resist, resist2, anotherArmor);
        }
        // Then adds the resistances that only the other armor has, passing null as this armor's
        // side so that OldValue shows "0".
        if (anotherArmor != null)
            for (int i = 0; i < anotherArmor.ResistancesList.Count; i++)
            {
                Resistance resist = anotherArmor.ResistancesList[i];
                Resistance resist2 = this.getResist(resist.Type);
                if (resist2 == null)
                    addResistCharacteristic(ref characteristicsList, resist2, resist, anotherArmor);
            }

        AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
    }


    /// <summary>
    /// Linear search that returns the first resistance of the given type, or null when there is
    /// none.
    /// </summary>
    Resistance getResist(DamageType Type)
    {
        for (int i = 0; i < ResistancesList.Count; i++)
        {
            Resistance resist = ResistancesList[i];
            if (resist.Type == Type)
                return resist;
        }
        return null;
    }
    /// <summary>
    /// resist and anotherArmorResist cannot both be null, because the damage type comes from
    /// whichever one is set. A type with no case leaves the locale key empty.
    /// </summary>
    void addResistCharacteristic(ref BetterList<ItemCharacteristic> characteristicsList, Resistance resist, Resistance anotherArmorResist, ArmorItem anotherArmor)
    {
        string titlePostfix = string.Empty;
        switch ((resist != null ? resist.Type : anotherArmorResist.Type))
        {
            case DamageType.BIO:
                titlePostfix = "UI/Skills/Characteristics/BioResistance";
                break;
            case DamageType.CHEMICAL:
                titlePostfix = "UI/Skills/Characteristics/ChemicalResistance";
                break;
            case DamageType.ELECTRIC:
                titlePostfix = "UI/Skills/Characteristics/ElectricalResistance";
                break;
            case DamageType.PSI:
                titlePostfix = "UI/Skills/Characteristics/PsiResistance";
                break;
            case DamageType.PHYSICAL:
                titlePostfix = "UI/Skills/Characteristics/PhysicalResistance";
                break;
            case DamageType.RADIATION:
                titlePostfix = "UI/Skills/Characteristics/RadiationResistance";
                break;
            case DamageType.TERMAL:
                titlePostfix = "UI/Skills/Characteristics/ThermalResistance";
                break;
        }

        var characteristic = new ItemCharacteristic();
        characteristic.Title = Locale.Instance.Get(titlePostfix);
        if (anotherArmor != null)
        {
            characteristic.Value = (anotherArmorResist != null ? anotherArmorResist.Percent : 0).ToString();
            // This armor's own percent is scaled by the decrease factor, so 40 with a factor of
            // 0.25 shows 30. The other armor's percent is shown unscaled.
            characteristic.OldValue = resist != null ? Mathf.RoundToInt(resist.Percent * (1f - resistancesDecreaseFactor)).ToString() : "0";
        }
        else
        {
            characteristic.Value = Mathf.RoundToInt(resist.Percent * (1f - resistancesDecreaseFactor)).ToString();
            characteristic.OldValue = string.Empty;
        }

        characteristicsList.Add(characteristic);
    }


    public override void Equip()
    {
        base.Equip();
        // Debuff popups are blocked while any UI window is open, animating or stacked, and
        // unblocked again after the debuffs are applied.
        if (UIWindowsManager.TopWindow != null || UIWindowsManager.IsAnimating || !UIWindowsManager.IsStackEmpty)
        {
            FPSPlayer.AreDebuffPopupsBlocked = true;
        }
        for (int i = 0; i < ResistancesList.Count; i++)
        {
            Resistance resist = ResistancesList[i];
			// The debuff value is a multiplier. Percent 40 with a decrease factor of 0 gives 1 -
			// 0.4 = 0.6.
			var buff = new ResistanceDownDebuff(resist.Type, 1f - resist.Percent * (1f - resistancesDecreaseFactor) / 100f, 10f);
            buff.IsIsolated = true;
            // The debuff is made permanent and hidden, so it lasts exactly as long as the armor is
            // equipped. UnEquip switches LastingForever off before clearing it.
            buff.LastingForever = true;
            buff.IsHidden = true;
            GameClient.player.PlayerData.ApplyDebuff(buff);
			buffsList.Add(buff);
		}

        FPSPlayer.AreDebuffPopupsBlocked = false;
    }

    private void UpdateBuffs()
    {
        for (int i=0;i<buffsList.size;i++)
        {
			ResistanceDownDebuff buff = buffsList.buffer[i];
			// The debuff and the resistance are matched by index, which relies on Equip adding
			// them in the same order.
			Resistance resist = ResistancesList[i];
			buff.UpgradeDebuff(1f - resist.Percent / 100f);
        }
    }

    public override void UnEquip()
    {
        base.UnEquip();
        if (UIWindowsManager.TopWindow != null || UIWindowsManager.IsAnimating || !UIWindowsManager.IsStackEmpty)
        {
            FPSPlayer.AreDebuffPopupsBlocked = true;
        }
        // Each debuff loses its forever flag, is cleared from the player and is marked inactive
        // before the list is emptied, so the next Equip starts with a fresh list.
        for (int i = 0; i < buffsList.size; i++)
        {
			ResistanceDownDebuff buff = buffsList.buffer[i];
            buff.LastingForever = false;
            buff.Clear(GameClient.player.PlayerData);
            buff.isActive = false;
        }
        FPSPlayer.AreDebuffPopupsBlocked = false;
        buffsList.Clear();
    }


    /// <summary>
    /// The field order here must match Load exactly, because the stream holds no field names.
    /// </summary>
    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(innerVersion);
        writer.Write(AdditionalArtifactSlots);
        writer.Write(BrokenDropListID);
        writer.Write(Durability);
        writer.Write(DurabilityPerTakenDamage);
        writer.Write(resistancesDecreaseFactor);

        writer.Write(ResistancesList.Count);
        for (int j = 0; j < ResistancesList.Count; j++)
        {
            Resistance resist = ResistancesList[j];
            resist.Save(writer);
        }
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);

        byte innerVersion = reader.ReadByte();
        AdditionalArtifactSlots = reader.ReadInt32();
        if (innerVersion >= 1)
            BrokenDropListID = reader.ReadInt32();
        Durability = reader.ReadSingle();
        DurabilityPerTakenDamage = reader.ReadSingle();
        resistancesDecreaseFactor = reader.ReadSingle();
        // The list is cleared first, so loading into an existing item replaces its resistances
        // instead of adding to them.
        ResistancesList.Clear();

        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            Resistance resist = new Resistance();
            resist.Load(reader);
            ResistancesList.Add(resist);
        }
    }
}
