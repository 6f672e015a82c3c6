/*
 * Generates remedy items that always stack and, when DebuffsList has entries, replaces the item's
 * debuffs with ones looked up by ID in DebuffsDescriptions; an empty list keeps the base item's
 * debuffs. The ID list is saved as an Int32 count plus IDs after the base template fields, and
 * cleared before loading.
 */
using System.Collections.Generic;

public class RemedyItemTemplate : ItemTemplate
{
    public List<int> DebuffsList = new List<int>();

    public RemedyItemTemplate ()
    {

    }

    protected override void overrideItemParameters(Item generatedItem, Player player)
    {
        RemedyItem item = (RemedyItem)generatedItem;
        item.AlwaysStacks = true;
        if (DebuffsList.Count > 0)
        {
            item.MyEffects.DebuffsList.Clear();
            for (int i = 0; i < DebuffsList.Count; i++)
            {
                item.MyEffects.DebuffsList.Add(DebuffsDescriptions.S.GetDebuffByID(DebuffsList[i]));
            }
        }
    }

    public override void Save(System.IO.BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(DebuffsList.Count);
        for (int i = 0; i < DebuffsList.Count; i++)
        {
            writer.Write(DebuffsList[i]);
        }
    }

    public override void Load(System.IO.BinaryReader reader)
    {
        base.Load(reader);
        DebuffsList.Clear();
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            int d = reader.ReadInt32();
            DebuffsList.Add(d);
        }
    }
}
