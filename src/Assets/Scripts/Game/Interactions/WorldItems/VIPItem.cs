/*
 * Models a time-limited VIP item whose effect is evacuation, an experience multiplier or
 * resurrection. Activate stamps a real expiration time from the server clock plus TTL seconds.
 * CheckIfExpired, TimeBeforeExpiration and Use all measure against that stamp, and Save and Load
 * persist it as ticks.
 */
using System;
using System.IO;
using Shared;

[Serializable]
public class VIPItem : Item
{
    public enum Types
    {
        EVACUATION,
        EXPERIENCE_MULTIPLIER,
        RESURRECTION
    }

    public VIPItem.Types EffectType;

    /// <summary>
    /// In seconds; 86400 is one day.
    /// </summary>
    public float TTL = 86400f;

    public int ExperienceMultiplier;

    public DateTime ExpirationRealTime = DateTime.MinValue;

    private byte innerVersion;

    public VIPItem()
    {
    }

    public VIPItem(Item.Types type, int typeIndex = 0) : base(type, typeIndex)
    {
    }

    public override void CheckIfExpired()
    {
        // Expiry is sticky: once HasExpired is true it stays true. Before Activate,
        // ExpirationRealTime is DateTime.MinValue, which any server time meets, so an unactivated
        // item reads as expired here.
        this.HasExpired = (this.HasExpired || ServerTime.S.DateTime >= this.ExpirationRealTime);
    }

    public override string TimeBeforeExpiration
    {
        get
        {
            // Before activation the full TTL is shown. Days fold into hours, so 1 day, 3 hours and
            // 5 minutes is formatted from 27 and 5, and seconds are dropped.
            TimeSpan timeSpan = (this.ExpirationRealTime != DateTime.MinValue) ? (this.ExpirationRealTime - ServerTime.S.DateTime) : TimeSpan.FromSeconds((double)this.TTL);
            return UI.ConvertTime(timeSpan.Hours + 24 * timeSpan.Days) + ":" + UI.ConvertTime(timeSpan.Minutes);
        }
    }

    protected override Item cloneItem()
    {
        VIPItem vipitem = new VIPItem();
        vipitem.EffectType = this.EffectType;
        vipitem.ExperienceMultiplier = this.ExperienceMultiplier;
        vipitem.TTL = this.TTL;
        vipitem.ExpirationRealTime = this.ExpirationRealTime;
        return vipitem;
    }

    public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
    {
        ItemCharacteristic itemCharacteristic = new ItemCharacteristic();
        itemCharacteristic.Title = Locale.Instance.Get("UI/Characteristics/TimeBeforeExpiration", null);
        itemCharacteristic.Value = this.TimeBeforeExpiration;
        itemCharacteristic.OldValue = string.Empty;
        characteristicsList.Add(itemCharacteristic);
        if (this.EffectType == VIPItem.Types.EXPERIENCE_MULTIPLIER)
        {
            ItemCharacteristic itemCharacteristic2 = new ItemCharacteristic();
            itemCharacteristic2.Title = Locale.Instance.Get("UI/Characteristics/ExperienceMultiplication", null);
            // The multiplier is stored as a percentage, so 150 shows as "x1.5".
            itemCharacteristic2.Value = "x" + ((float)this.ExperienceMultiplier / 100f).ToString("0.0");
            itemCharacteristic2.OldValue = string.Empty;
            characteristicsList.Add(itemCharacteristic2);
        }
        this.AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
    }

    public override void Activate()
    {
        this.ExpirationRealTime = ServerTime.S.DateTime.AddSeconds((double)this.TTL);
    }

    public override bool Use()
    {
        this.CheckIfExpired();
        // Evaluated left to right, so EvacuatePlayer is called only for an unexpired evacuation
        // item, and its result becomes the return value.
        return this.EffectType == VIPItem.Types.EVACUATION && !this.HasExpired && GameClient.player.EvacuatePlayer(0);
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(this.innerVersion);
        writer.Write((byte)this.EffectType);
        writer.Write(this.TTL);
        // The multiplier is written only for that effect, and Load checks the same effect before
        // reading it.
        if (this.EffectType == VIPItem.Types.EXPERIENCE_MULTIPLIER)
        {
            writer.Write(this.ExperienceMultiplier);
        }
        // Only the ticks are stored, and Load rebuilds the time from them.
        writer.Write(this.ExpirationRealTime.Ticks);
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);
        byte b = reader.ReadByte();
        this.EffectType = (VIPItem.Types)reader.ReadByte();
        this.TTL = reader.ReadSingle();
        if (this.EffectType == VIPItem.Types.EXPERIENCE_MULTIPLIER)
        {
            this.ExperienceMultiplier = reader.ReadInt32();
        }
        long ticks = reader.ReadInt64();
        this.ExpirationRealTime = new DateTime(ticks);
    }
}
