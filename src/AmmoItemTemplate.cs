/// <summary>
/// Fills in an ammo item cloned from its base item: it always stacks, and each damage range of
/// exactly two values yields a rolled, rounded damage. Save and Load append both ranges after the
/// base template fields in one fixed order.
/// </summary>
public class AmmoItemTemplate : ItemTemplate
{
    public float[] MinDamageRange = new float[0];
    public float[] MaxDamageRange = new float[0];

    public AmmoItemTemplate ()
    {

    }

    protected override void overrideItemParameters(Item generatedItem, Player player)
    {
        AmmoItem item = (AmmoItem)generatedItem;
        item.AlwaysStacks = true;
        if (MinDamageRange.Length == 2)
        {
            item.MinDamage = UnityEngine.Mathf.Round(CalculateParameter(MinDamageRange));
        }
        if (MaxDamageRange.Length == 2)
        {
            item.MaxDamage = UnityEngine.Mathf.Round(CalculateParameter(MaxDamageRange));
        }
        if (MinDamageRange.Length == 2 || MaxDamageRange.Length == 2)
        {
            // If only one bound was rolled, the other keeps the base item's value; e.g. a min
            // rolled to 12 against a max of 10 raises the max to 12.
            if (item.MaxDamage < item.MinDamage)
            {
                item.MaxDamage = item.MinDamage;
            }
        }
    }

    public override void Save(System.IO.BinaryWriter writer)
    {
        base.Save(writer);
        writeSingleArray(writer, MinDamageRange);
        writeSingleArray(writer, MaxDamageRange);
    }

    public override void Load(System.IO.BinaryReader reader)
    {
        base.Load(reader);
        readSingleArray(reader, ref MinDamageRange);
        readSingleArray(reader, ref MaxDamageRange);
    }
}
