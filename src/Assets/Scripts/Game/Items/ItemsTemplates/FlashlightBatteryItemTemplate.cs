/// <summary>
/// Sets a battery item's BatteryAmount to a random float between the two values of
/// BatteryAmountRange when it holds exactly two; otherwise the base amount stays. The range is
/// saved after the base template fields.
/// </summary>
public class FlashlightBatteryItemTemplate : ItemTemplate
{
    public float[] BatteryAmountRange = new float[0];

    public FlashlightBatteryItemTemplate()
    {

    }

    protected override void overrideItemParameters(Item generatedItem, Player player)
    {
        FlashlightBatteryItem item = (FlashlightBatteryItem)generatedItem;
        if (BatteryAmountRange.Length == 2)
        {
            item.BatteryAmount = CalculateParameter(BatteryAmountRange);
        }
    }

    public override void Save(System.IO.BinaryWriter writer)
    {
        base.Save(writer);
        writeSingleArray(writer, BatteryAmountRange);
    }

    public override void Load(System.IO.BinaryReader reader)
    {
        base.Load(reader);
        readSingleArray(reader, ref BatteryAmountRange);
    }
}
