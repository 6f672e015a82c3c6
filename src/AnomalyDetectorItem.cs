/*
 * Holds a detector item's range, whether it resists interference, and two sets of supported
 * anomaly-property and monster ids, and turns them into UI rows. GetCharacteristics adds four rows
 * of its own, each with an empty OldValue, and then the shared description row, so these values
 * are never shown side by side with a compared item. cloneItem copies each set element by element.
 * Save and Load exchange the base data, a version byte, the flag, the range, and then each set as
 * a count followed by its ids, in the same order on both sides.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.IO;

[Serializable]
public class AnomalyDetectorItem : Item
{
    public bool DoesResistInterference; // Does this detector have jammer-resistant circuits?
    public float PelengationDistance; // Range of anomaly detection
    /// <summary>
    /// These are sets, so each id counts once; the UI shows only how many each set holds.
    /// </summary>
    public HashSet<int> SupportedAnomalyPropertyIdentifiers = new HashSet<int>();
    public HashSet<int> SupportedMonsterIdentifiers = new HashSet<int>();

    public AnomalyDetectorItem() : base()
    {
    }

    public AnomalyDetectorItem(Item.Types type, int typeIndex = 0) : base(type, typeIndex)
    {
    }

    protected override Item cloneItem()
    {
        AnomalyDetectorItem item = new AnomalyDetectorItem();
        item.DoesResistInterference = DoesResistInterference;
        item.PelengationDistance = PelengationDistance;
        // Copying element by element gives the clone its own sets, so later edits to one item's
        // sets do not reach the other.
        foreach (int anomalyId in SupportedAnomalyPropertyIdentifiers)
        {
            item.SupportedAnomalyPropertyIdentifiers.Add(anomalyId);
        }
        foreach (int monsterId in SupportedMonsterIdentifiers)
        {
            item.SupportedMonsterIdentifiers.Add(monsterId);
        }
        return item;
    }

    public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
    {
        ItemCharacteristic rangeCharacteristic = new ItemCharacteristic();
        rangeCharacteristic.Title = Locale.Instance.Get("UI/Characteristics/PelengationDistance");
        // The range is floored for display, so 24.9 shows as 24.
        rangeCharacteristic.Value = Mathf.FloorToInt(this.PelengationDistance).ToString();
        rangeCharacteristic.OldValue = string.Empty;
        characteristicsList.Add(rangeCharacteristic);

        ItemCharacteristic anomaliesCharacteristic = new ItemCharacteristic();
        anomaliesCharacteristic.Title = Locale.Instance.Get("UI/Characteristics/RadarSupportedAnomaliesCount");
        anomaliesCharacteristic.Value = this.SupportedAnomalyPropertyIdentifiers.Count.ToString();
        anomaliesCharacteristic.OldValue = string.Empty;
        characteristicsList.Add(anomaliesCharacteristic);

        ItemCharacteristic botsCharacteristic = new ItemCharacteristic();
        botsCharacteristic.Title = Locale.Instance.Get("UI/Characteristics/RadarSupportedBotsCount");
        botsCharacteristic.Value = this.SupportedMonsterIdentifiers.Count.ToString();
        botsCharacteristic.OldValue = string.Empty;
        characteristicsList.Add(botsCharacteristic);

        ItemCharacteristic jammerResistCharacteristic = new ItemCharacteristic();
        jammerResistCharacteristic.Title = Locale.Instance.Get("UI/Characteristics/InterferenceResist");
        // The flag is shown as a localized yes or no word instead of a raw bool.
        jammerResistCharacteristic.Value = Locale.Instance.Get(this.DoesResistInterference ? "UI/Global/Yes" : "UI/Global/No");
        jammerResistCharacteristic.OldValue = string.Empty;
        characteristicsList.Add(jammerResistCharacteristic);

        AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
    }

    #region Serialization

    private byte innerVersion = 0; // increment this after deciding to change serialization format

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);

        writer.Write(innerVersion);

        writer.Write(DoesResistInterference);
        writer.Write(PelengationDistance);
        // HashSet iteration order is not defined, so the ids may be written in any order; Load
        // rebuilds sets, so the order does not change the result.
        writer.Write(SupportedAnomalyPropertyIdentifiers.Count);
        foreach (int anomalyId in SupportedAnomalyPropertyIdentifiers)
        {
            writer.Write(anomalyId);
        }
        writer.Write(SupportedMonsterIdentifiers.Count);
        foreach (int monsterId in SupportedMonsterIdentifiers)
        {
            writer.Write(monsterId);
        }
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);

        byte version = reader.ReadByte();

        DoesResistInterference = reader.ReadBoolean();
        PelengationDistance = reader.ReadSingle();
        // Clearing before reading makes Load replace existing ids, and duplicate ids in the stream
        // collapse into one entry.
        SupportedAnomalyPropertyIdentifiers.Clear();
        int anomalyPropertyIdentifiersCount = reader.ReadInt32();
        for (int i = 0; i < anomalyPropertyIdentifiersCount; i += 1)
        {
            int anomalyId = reader.ReadInt32();
            SupportedAnomalyPropertyIdentifiers.Add(anomalyId);
        }
        SupportedMonsterIdentifiers.Clear();
        int monsterIdentifiersCount = reader.ReadInt32();
        for (int i = 0; i < monsterIdentifiersCount; i += 1)
        {
            int monsterId = reader.ReadInt32();
            SupportedMonsterIdentifiers.Add(monsterId);
        }
    }

    #endregion Serialization
}
