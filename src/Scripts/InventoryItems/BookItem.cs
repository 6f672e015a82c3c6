/*
 * Models a book that grants skill points, links recipe IDs, and can be one part of a series. For a
 * series part, the title is built from a locale key made of the item identifier and the part
 * index, and it is cached on first use. Save writes version 2. Load handles older data by reading
 * the series fields only from version 2 and the header icon only from version 1 onward.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Debuffs;
using System.IO;

[Serializable]
public class BookItem : Item
{
    public bool IsVirtual;
    public bool IsForced;

    public bool IsPartOfSeries;
    public bool IsRead;
    public int RequiredBookID = -1;
    public int CurrentSeriesIndex = -1;
    public int SkillPoints;

    public string HeaderIconName = string.Empty;

    public List<int> LinkedRecipeIDs = new List<int>();

    private byte innerVersion = 2;

    public BookItem() : base() { }

    public BookItem(Types type, int typeIndex = 0) : base(type, typeIndex) { }


    /// <summary>
    /// Checks whether a locale entry exists for part index of book id, using the same key shape as
    /// Title.
    /// </summary>
    public static bool IsValidSeriesPartIndex(int id, int index)
    {
        return Locale.Instance.ContainsKey("Items/" + ItemIdentifiers.S.GetValue(id) + "/" + index);
    }

    public override string Title
    {
        get
        {
            if (IsPartOfSeries)
            {
                // The title is built only while the cached one is empty, so a missing locale entry
                // that gives an empty string is looked up again on each read.
                if (title.Length == 0)
                    title = Locale.Instance.Get("Items/" + ItemIdentifiers.S.GetValue(ID) + "/" + CurrentSeriesIndex, string.Empty);
                return title;
            }
            return base.Title;
        }
    }

    protected override Item cloneItem()
    {
        BookItem item = new BookItem();
        item.IsVirtual = IsVirtual;
        item.IsForced = IsForced;
        item.IsPartOfSeries = IsPartOfSeries;
        item.IsRead = IsRead;
        item.RequiredBookID=RequiredBookID;
        item.CurrentSeriesIndex = CurrentSeriesIndex;
        item.SkillPoints = SkillPoints;
        item.HeaderIconName = HeaderIconName;
        item.LinkedRecipeIDs.AddRange(LinkedRecipeIDs);
        return item;
    }


    /// <summary>
    /// Books add no characteristics at all, not even weight or description.
    /// </summary>
    public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
    {
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(innerVersion);
        writer.Write(IsVirtual);
        writer.Write(IsForced);
        writer.Write(IsPartOfSeries);
        writer.Write(IsRead);
        // The series fields are written only for a series part, and Load reads them under the same
        // condition.
        if (IsPartOfSeries)
        {
            writer.Write(RequiredBookID);
            writer.Write(CurrentSeriesIndex);
        }
        writer.Write(SkillPoints);
        writer.Write(HeaderIconName);
        writer.Write(LinkedRecipeIDs.Count);
        for (int i = 0; i < LinkedRecipeIDs.Count; i++)
            writer.Write(LinkedRecipeIDs[i]);
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);

        byte innerVersion = reader.ReadByte();
        IsVirtual = reader.ReadBoolean();
        IsForced = reader.ReadBoolean();
        if(innerVersion>=2)
            IsPartOfSeries = reader.ReadBoolean();
        IsRead = reader.ReadBoolean();
        // Data older than version 2 has no series flag or fields, so they keep their defaults of
        // false and -1.
        if (innerVersion >= 2 && IsPartOfSeries)
        {
            RequiredBookID = reader.ReadInt32();
            CurrentSeriesIndex = reader.ReadInt32();
        }
        SkillPoints = reader.ReadInt32();
        if (innerVersion >= 1)
            HeaderIconName = reader.ReadString();
        // The list is cleared before reading, so loading replaces the recipe IDs instead of adding
        // to them.
        LinkedRecipeIDs.Clear();
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            int id = reader.ReadInt32();
            LinkedRecipeIDs.Add(id);
        }
    }
}
