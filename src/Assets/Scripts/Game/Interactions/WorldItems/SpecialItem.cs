/*
 * Models a special item whose kind is picked by SpecialType. Most kinds carry no data of their
 * own, while the anomaly detector and plasma collector extensions carry extra stats. The kind
 * drives every method: cloneItem copies, GetCharacteristics lists, and Save and Load stream only
 * the fields that belong to the current kind. Save writes the kind before its payload, and Load
 * reads the kind first to decide what to read next, so the two methods must branch identically.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[Serializable]
public class SpecialItem : Item
{
    /// <summary>
    /// Save stores these values as a single byte, so the order of the existing members fixes their
    /// saved meaning; inserting or reordering members changes what older saves load as.
    /// </summary>
    public enum Types
    {
        EXPERIENCE,
        HARD_CURRENCY,
        PLASM,
        SKILL_POINTS,
        SOFT_CURRENCY,
        ANOMALY_DETECTOR_EXTENSION,
        PLASMA_COLLECTOR_EXTENSION,
        GOLD_TOKENS,
        CRYSTALS
    }

    public SpecialItem.Types SpecialType = SpecialItem.Types.PLASM;

    public bool DoesAnomalyDetectorResistInterference;

    public float AnomalyDetectorPelengationDistanceBoost;

    /// <summary>
    /// Both identifier lists are created per instance, so a clone's AddRange fills its own lists
    /// rather than sharing the source's lists.
    /// </summary>
    public List<int> AnomalyDetectorAdditionalSupportedAnomalyPropertyIdentifiers = new List<int>(2);

    public List<int> AnomalyDetectorAdditionalSupportedMonsterIdentifiers = new List<int>(2);

    public int PlasmaCollectorLimitBoost;

    private byte innerVersion;

    public SpecialItem()
    {
    }

    public SpecialItem(Item.Types type, int typeIndex = 0) : base(type, typeIndex)
    {
    }

    /// <summary>
    /// Only the fields of the current kind are copied; for any other kind the extension fields stay
    /// at their defaults in the clone.
    /// </summary>
    protected override Item cloneItem()
    {
        SpecialItem specialItem = new SpecialItem();
        specialItem.SpecialType = this.SpecialType;
        if (this.SpecialType == SpecialItem.Types.ANOMALY_DETECTOR_EXTENSION)
        {
            specialItem.DoesAnomalyDetectorResistInterference = this.DoesAnomalyDetectorResistInterference;
            specialItem.AnomalyDetectorPelengationDistanceBoost = this.AnomalyDetectorPelengationDistanceBoost;
            specialItem.AnomalyDetectorAdditionalSupportedAnomalyPropertyIdentifiers.AddRange(this.AnomalyDetectorAdditionalSupportedAnomalyPropertyIdentifiers);
            specialItem.AnomalyDetectorAdditionalSupportedMonsterIdentifiers.AddRange(this.AnomalyDetectorAdditionalSupportedMonsterIdentifiers);
        }
        else if (this.SpecialType == SpecialItem.Types.PLASMA_COLLECTOR_EXTENSION)
        {
            // Only the limit boost belongs to this kind; the detector fields are not copied.
            specialItem.PlasmaCollectorLimitBoost = this.PlasmaCollectorLimitBoost;
        }
        return specialItem;
    }

    public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
    {
        switch (this.SpecialType)
        {
            case SpecialItem.Types.ANOMALY_DETECTOR_EXTENSION:
            {
                ItemCharacteristic itemCharacteristic = new ItemCharacteristic();
                itemCharacteristic.Title = Locale.Instance.Get("UI/Characteristics/PelengationDistanceBoost", null);
                // The boost is floored before display, so a boost of 12.7 shows as "+12".
                itemCharacteristic.Value = "+" + Mathf.FloorToInt(this.AnomalyDetectorPelengationDistanceBoost).ToString();
                itemCharacteristic.OldValue = string.Empty;
                characteristicsList.Add(itemCharacteristic);
                ItemCharacteristic itemCharacteristic2 = new ItemCharacteristic();
                itemCharacteristic2.Title = Locale.Instance.Get("UI/Characteristics/AdditionalRadarSupportedAnomaliesCount", null);
                // Shows how many identifiers the list holds, not the identifiers themselves.
                itemCharacteristic2.Value = this.AnomalyDetectorAdditionalSupportedAnomalyPropertyIdentifiers.Count.ToString();
                itemCharacteristic2.OldValue = string.Empty;
                characteristicsList.Add(itemCharacteristic2);
                ItemCharacteristic itemCharacteristic3 = new ItemCharacteristic();
                itemCharacteristic3.Title = Locale.Instance.Get("UI/Characteristics/AdditionalRadarSupportedBotsCount", null);
                itemCharacteristic3.Value = this.AnomalyDetectorAdditionalSupportedMonsterIdentifiers.Count.ToString();
                itemCharacteristic3.OldValue = string.Empty;
                characteristicsList.Add(itemCharacteristic3);
                ItemCharacteristic itemCharacteristic4 = new ItemCharacteristic();
                itemCharacteristic4.Title = Locale.Instance.Get("UI/Characteristics/InterferenceResist", null);
                itemCharacteristic4.Value = Locale.Instance.Get((!this.DoesAnomalyDetectorResistInterference) ? "UI/Global/No" : "UI/Global/Yes", null);
                itemCharacteristic4.OldValue = string.Empty;
                characteristicsList.Add(itemCharacteristic4);
                break;
            }
            case SpecialItem.Types.PLASMA_COLLECTOR_EXTENSION:
            {
                ItemCharacteristic itemCharacteristic5 = new ItemCharacteristic();
                itemCharacteristic5.Title = Locale.Instance.Get("UI/Characteristics/PlasmaLimitBoost", null);
                itemCharacteristic5.Value = this.PlasmaCollectorLimitBoost.ToString();
                itemCharacteristic5.OldValue = string.Empty;
                characteristicsList.Add(itemCharacteristic5);
                break;
            }
        }
        // Kinds other than the two extensions get only the description row.
        this.AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(this.innerVersion);
        // The kind is cast to byte, which holds all nine current values (0 to 8).
        writer.Write((byte)this.SpecialType);
        if (this.SpecialType == SpecialItem.Types.ANOMALY_DETECTOR_EXTENSION)
        {
            writer.Write(this.DoesAnomalyDetectorResistInterference);
            writer.Write(this.AnomalyDetectorPelengationDistanceBoost);
            // Each list is written as an Int32 count followed by that many Int32 values; an empty
            // list writes just a count of 0.
            writer.Write(this.AnomalyDetectorAdditionalSupportedAnomalyPropertyIdentifiers.Count);
            for (int i = 0; i < this.AnomalyDetectorAdditionalSupportedAnomalyPropertyIdentifiers.Count; i++)
            {
                writer.Write(this.AnomalyDetectorAdditionalSupportedAnomalyPropertyIdentifiers[i]);
            }
            writer.Write(this.AnomalyDetectorAdditionalSupportedMonsterIdentifiers.Count);
            for (int j = 0; j < this.AnomalyDetectorAdditionalSupportedMonsterIdentifiers.Count; j++)
            {
                writer.Write(this.AnomalyDetectorAdditionalSupportedMonsterIdentifiers[j]);
            }
        }
        else if (this.SpecialType == SpecialItem.Types.PLASMA_COLLECTOR_EXTENSION)
        {
            writer.Write(this.PlasmaCollectorLimitBoost);
        }
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);
        // Read to keep the stream aligned; the payload layout does not depend on this value.
        byte b = reader.ReadByte();
        this.SpecialType = (SpecialItem.Types)reader.ReadByte();
        if (this.SpecialType == SpecialItem.Types.ANOMALY_DETECTOR_EXTENSION)
        {
            this.DoesAnomalyDetectorResistInterference = reader.ReadBoolean();
            this.AnomalyDetectorPelengationDistanceBoost = reader.ReadSingle();
            // Lists are cleared before filling, so loading into an already populated item replaces
            // its contents rather than appending. For example, a stored count of 2 leaves exactly
            // two identifiers.
            this.AnomalyDetectorAdditionalSupportedAnomalyPropertyIdentifiers.Clear();
            int num = reader.ReadInt32();
            for (int i = 0; i < num; i++)
            {
                int item = reader.ReadInt32();
                this.AnomalyDetectorAdditionalSupportedAnomalyPropertyIdentifiers.Add(item);
            }
            this.AnomalyDetectorAdditionalSupportedMonsterIdentifiers.Clear();
            int num2 = reader.ReadInt32();
            for (int j = 0; j < num2; j++)
            {
                int item2 = reader.ReadInt32();
                this.AnomalyDetectorAdditionalSupportedMonsterIdentifiers.Add(item2);
            }
        }
        else if (this.SpecialType == SpecialItem.Types.PLASMA_COLLECTOR_EXTENSION)
        {
            // For kinds other than the two extensions nothing follows the type byte, so the
            // extension fields keep whatever values this instance already had.
            this.PlasmaCollectorLimitBoost = reader.ReadInt32();
        }
    }
}
