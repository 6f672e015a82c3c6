/*
 * Describes a placeable item that, when built, hands its own settings to a SpawnerConstruct on the
 * target object. It carries a lifetime, a spawn zone identifier and a delay between spawn
 * iterations. cloneItem copies all three, and GetCharacteristics shows the lifetime. Save and Load
 * stream the three settings after the base item data, so both methods must keep the same field
 * order.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class SpawnConstructItem : Item
{
    private byte innerVersion;

    public float TTL = 120f;

    public int SpawnZoneID = -1;

    public float SpawnIterationDelay = 30f;

    public SpawnConstructItem()
    {
    }

    public SpawnConstructItem(Item.Types type, int typeIndex = 0) : base(type, typeIndex)
    {
    }

    protected override Item cloneItem()
    {
        SpawnConstructItem spawnConstructItem = new SpawnConstructItem();
        spawnConstructItem.TTL = this.TTL;
        spawnConstructItem.SpawnZoneID = this.SpawnZoneID;
        spawnConstructItem.SpawnIterationDelay = this.SpawnIterationDelay;
        return spawnConstructItem;
    }

    public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
    {
        this.AddExpirationCharacteristics(ref characteristicsList, anotherItem);
        ItemCharacteristic itemCharacteristic = new ItemCharacteristic();
        itemCharacteristic.Title = Locale.Instance.Get("UI/Characteristics/CampLifeTime", null);
        // TTL is formatted through DayController.GHoursToString, and this row sits between the
        // expiration row and the description row.
        itemCharacteristic.Value = DayController.GHoursToString(this.TTL);
        itemCharacteristic.OldValue = string.Empty;
        characteristicsList.Add(itemCharacteristic);
        this.AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
    }

    public override bool Construct(GameObject construction)
    {
        // The construction object must carry a SpawnerConstruct; if it does not, component is null
        // and the next line throws.
        SpawnerConstruct component = construction.GetComponent<SpawnerConstruct>();
        component.ManualConstructionItemID = -1;
        component.Initialize(this);
        return true;
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(this.innerVersion);
        writer.Write(this.TTL);
        writer.Write(this.SpawnZoneID);
        writer.Write(this.SpawnIterationDelay);
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);
        // The version byte is read only to keep the stream aligned with what Save wrote; no later
        // read depends on its value.
        byte b = reader.ReadByte();
        this.TTL = reader.ReadSingle();
        this.SpawnZoneID = reader.ReadInt32();
        this.SpawnIterationDelay = reader.ReadSingle();
    }
}
