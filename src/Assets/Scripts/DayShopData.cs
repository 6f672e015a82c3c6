/*
 * Describes one daily shop offer, which is either a single item or recipe with an amount, or a set
 * that holds nested offers with its own icon and localized title. Save and Load write a common
 * header of ID, type and cost, then branch on the type, recursing into nested offers for sets.
 */
using System.Collections.Generic;
using System.IO;

public class DayShopData : ISerializable
{
    private string title = string.Empty;

    public int ID = -1;
    public EntityTypes Type;
    public int EntityID;
    public int Amount;
    public int CostInSkillPoints;
    public string SetIconName = string.Empty;
    public string SetTitleLocalizationKey = string.Empty;
    public List<DayShopData> SetItems = new List<DayShopData>();
    
    public string Title
    {
        get
        {
            // The title is fetched from Locale once and cached; if the lookup returns an empty
            // string, the next read asks Locale again.
            if (title.Length == 0)
            {
                title = Locale.Instance.Get(SetTitleLocalizationKey);
            }

            return this.title;
        }
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(ID);
        // The type is stored as one byte, and Load uses it to choose which branch to read.
        writer.Write((byte)Type);
        writer.Write(CostInSkillPoints);
        // Only sets carry an icon, a localization key and child offers; the other types carry
        // EntityID and Amount, so the fields of the branch not taken are not written.
        if (Type == EntityTypes.SET)
        {
            writer.Write(SetIconName);
            writer.Write(SetTitleLocalizationKey);
            writer.Write(SetItems.Count);
            for (int i = 0; i < SetItems.Count; i++)
            {
                DayShopData t = SetItems[i];
                // Nested offers are written by the same method, so a set may itself hold sets.
                t.Save(writer);
            }
        }
        else
        {
            writer.Write(EntityID);
            writer.Write(Amount);
        }
    }

    public void Load(BinaryReader reader)
    {
        // The field order must match Save: ID, type, cost, and then the fields of the branch that
        // matches the type.
        ID = reader.ReadInt32();        
        Type = (EntityTypes) reader.ReadByte();
        CostInSkillPoints = reader.ReadInt32();
        if (Type == EntityTypes.SET)
        {
            SetIconName = reader.ReadString();
            SetTitleLocalizationKey = reader.ReadString();
            // Cleared before refilling so that loading into a reused instance does not keep old
            // children.
            SetItems.Clear();
            var countSetItems = reader.ReadInt32();
            for (var i = 0; i < countSetItems; i++)
            {
                var data = new DayShopData();
                data.Load(reader);
                SetItems.Add(data);
            }
        }
        else
        {
            EntityID = reader.ReadInt32();
            Amount = reader.ReadInt32();
        }
            
    }

    public enum EntityTypes
    {
        ITEM,
        RECIPE,
        SET
    }
}
