/*
 * Defines fuel that feeds the player's current camp. Its thermal power, in game hours, is listed
 * for the UI and converted to real seconds when used. RealThermalPower scales it by the camp's
 * efficiency. The item is cloned and saved after the base data and a version byte.
 */
using UnityEngine;
using System.IO;

[System.Serializable]
public class FirewoodItem : Item
{
    private byte innerVersion;

    /// <summary>
    /// -1 marks no thermal power; GetCharacteristics lists the value only when it is above zero.
    /// </summary>
    public float ThermalPower = -1;

    public FirewoodItem()
		: base()
	{
    }

    public FirewoodItem(Types type, int typeIndex = 0)
		: base(type, typeIndex)
    {
    }

    /// <summary>
    /// Scales by the current camp's efficiency, e.g. 2 with efficiency 0.5 gives 1; with no camp
    /// the raw value is returned.
    /// </summary>
    public float RealThermalPower
    {
        get
        {
            ICampfireConstruction currentCamp = GameClient.player.PlayerData.GetCurrentCamp();
            if (currentCamp == null) return ThermalPower;
            return ThermalPower * currentCamp.Efficiency;
        }
    }

    override protected Item cloneItem()
    {
        return new FirewoodItem()
        {
            ThermalPower = this.ThermalPower
        };
    }

    public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
    {
        AddWeightCharacterisitc(ref characteristicsList, anotherItem);
        AddExpirationCharacteristics(ref characteristicsList, anotherItem);

        if (ThermalPower > 0)
        {
            ItemCharacteristic fireCharacteristic;
            {
                fireCharacteristic = new ItemCharacteristic();
                fireCharacteristic.Title = Locale.Instance.Get("UI/Characteristics/ThermalPower");
                fireCharacteristic.Value = DayController.GHoursToString(ThermalPower);
                fireCharacteristic.OldValue = string.Empty;
                characteristicsList.Add(fireCharacteristic);
            }
        }
        AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
    }

    /// <summary>
    /// Fails when the player has no current camp. Otherwise it feeds the unscaled ThermalPower,
    /// converted from game hours to real seconds; RealThermalPower is not used here.
    /// </summary>
    public override bool Use()
    {
        ICampfireConstruction currentCamp = GameClient.player.PlayerData.GetCurrentCamp();

        if (currentCamp == null)
            return false;

        currentCamp.Feed(DayController.GHoursToRSeconds(this.ThermalPower));

        return true;
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);

        writer.Write(innerVersion);

        writer.Write(ThermalPower);
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);

        byte version = reader.ReadByte();

        // Read after the version byte to match the order Save uses.
        ThermalPower = reader.ReadSingle();
    }
}
