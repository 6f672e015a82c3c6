/// <summary>
/// Sets AlwaysStacks to false on generated health kits and, when HealAmountRange holds exactly two
/// values, rolls HealAmount between them; otherwise the base value stays. The range follows the
/// base template fields in the saved stream.
/// </summary>
public class HealthKitItemTemplate : ItemTemplate
{
    public float[] HealAmountRange = new float[0];

    public HealthKitItemTemplate()
    {

    }

    protected override void overrideItemParameters(Item generatedItem, Player player)
    {
        HealthKitItem item = (HealthKitItem)generatedItem;
        item.AlwaysStacks = false;
        if (HealAmountRange.Length == 2)
        {
            item.HealAmount = CalculateParameter(HealAmountRange);
        }
    }

    public override void Save(System.IO.BinaryWriter writer)
    {
        base.Save(writer);
        writeSingleArray(writer, HealAmountRange);
    }

    public override void Load(System.IO.BinaryReader reader)
    {
        base.Load(reader);
        readSingleArray(reader, ref HealAmountRange);
    }
}
