/// <summary>
/// Generated special items always stack, take the template's SpecialType and, with a two-value
/// AmountRange, get an integer Amount drawn inclusively between the bounds. SpecialType is saved as
/// one byte before the range.
/// </summary>
public class SpecialItemTemplate : ItemTemplate
{
    public SpecialItem.Types SpecialType = SpecialItem.Types.PLASM;
    public int[] AmountRange = new int[0];

    public SpecialItemTemplate ()
    {

    }

    protected override void overrideItemParameters(Item generatedItem, Player player)
    {
        SpecialItem item = (SpecialItem)generatedItem;
        if (AmountRange.Length == 2)
        {
            item.Amount = CalculateParameter(AmountRange);
        }
        item.AlwaysStacks = true;
        // Set unconditionally, so the template's type always replaces the base item's.
        item.SpecialType = SpecialType;
    }

    public override void Save(System.IO.BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write((byte)SpecialType);
        writeIntegerArray(writer, AmountRange);
    }

    public override void Load(System.IO.BinaryReader reader)
    {
        base.Load(reader);
        SpecialType = (SpecialItem.Types)reader.ReadByte();
        readIntegerArray(reader, ref AmountRange);
    }
}
