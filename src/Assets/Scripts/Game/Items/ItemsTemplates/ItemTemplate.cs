/*
 * Defines templates that produce concrete items: GenerateItem clones a base item looked up by
 * BaseItemID, stamps the template's identity and any overrides onto it, then calls the subclass's
 * overrideItemParameters to roll type-specific values. Ranges are arrays of two bounds, drawn by
 * the CalculateParameter overloads. Save and Load handle the shared fields, and subclasses append
 * their own after calling the base; the array helpers store a one-byte length followed by the
 * elements. ItemTemplatesFactory creates the subclass for an item type and sets Type and
 * TypeIndex, which the stream does not carry.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class ItemTemplate : ISerializable
{
    public Item.Types Type;
    public int TypeIndex;

    public int ID = -1;
    public int BaseItemID = -1;
    /// <summary>
    /// A value of -1 here and in the next two fields keeps the base item's value in GenerateItem.
    /// </summary>
    public int GradeOverride = -1;
    public int WeightOverride = -1;
    public long BasePriceOverride = -1;
    /// <summary>
    /// When non-empty, replaces the base item's properties completely.
    /// </summary>
    public List<int> Properties = new List<int>();

    protected abstract void overrideItemParameters(Item generatedItem, Player player);

    protected ItemTemplate()
    {

    }

    /// <summary>
    /// Unity's integer Random.Range excludes its upper bound, hence the +1: {2, 4} yields 2, 3 or
    /// 4. Needs at least two elements.
    /// </summary>
    protected int CalculateParameter (int[] range)
    {
        return Random.Range(range[0], range[1] + 1);
    }

    /// <summary>
    /// The float overload includes both bounds, so no adjustment is made.
    /// </summary>
    protected float CalculateParameter (float[] range)
    {
        return Random.Range(range[0], range[1]);
    }

    /// <summary>
    /// Looks up the base item in ShopsManager and clones it; the overrides are applied before
    /// overrideItemParameters, so subclasses see them and can overwrite them.
    /// </summary>
    public Item GenerateItem(Player player)
    {
        Item baseItem = ShopsManager.S.GetAnyShopItem(BaseItemID);
        Item result = baseItem.Clone();
        result.Type = Type;
        result.TypeIndex = TypeIndex;
        result.ID = ID;
        result.CurrencyType = Item.CurrencyTypes.Ingame;
        result.IsSellable = true;

        if (GradeOverride != -1)
        {
            result.Grade = GradeOverride;
        }

        if (WeightOverride != -1)
        {
            result.Weight = WeightOverride;
        }

        if(BasePriceOverride != -1)
        {
            result.BasePrice = BasePriceOverride;
        }

        if(Properties.Count != 0)
        {
            result.Properties.Clear();
            result.Properties.AddRange(Properties);
        }

        // Without a player, this method assigns no server ID.
        if (player != null)
        {
            result.ServerID = player.Account.GetNewItemServerID();
        }

        overrideItemParameters(result, player);

        return result;
    }

    /// <summary>
    /// Writes ID, BaseItemID, the three overrides and the counted property list; Type and TypeIndex
    /// are not written.
    /// </summary>
    public virtual void Save(System.IO.BinaryWriter writer)
    {
        writer.Write(ID);
        writer.Write(BaseItemID);
        writer.Write(GradeOverride);
        writer.Write(WeightOverride);
        writer.Write(BasePriceOverride);

        int count = Properties.Count;
        writer.Write(count);
        for (int i = 0; i < count; i++)
        {
            writer.Write(Properties[i]);
        }
    }

    public virtual void Load(System.IO.BinaryReader reader)
    {
        ID = reader.ReadInt32();
        BaseItemID = reader.ReadInt32();
        GradeOverride = reader.ReadInt32();
        WeightOverride = reader.ReadInt32();
        BasePriceOverride = reader.ReadInt64();
        int count = reader.ReadInt32();
        // Cleared before reading so repeated loads do not accumulate properties.
        Properties.Clear();
        for (int i = 0; i < count; i++)
        {
            int p = reader.ReadInt32();
            Properties.Add(p);
        }
    }

    /// <summary>
    /// The length is cast to a byte before the elements; readSingleArray mirrors this layout.
    /// </summary>
    protected void writeSingleArray (System.IO.BinaryWriter writer, float[] array)
    {
        writer.Write((byte)array.Length);
        for (int i = 0; i < array.Length; i++)
        {
            writer.Write(array[i]);
        }
    }

    protected void writeIntegerArray (System.IO.BinaryWriter writer, int[] array)
    {
        writer.Write((byte)array.Length);
        for (int i = 0; i < array.Length; i++)
        {
            writer.Write(array[i]);
        }
    }

    protected void readSingleArray(System.IO.BinaryReader reader, ref float[] array)
    {
        byte count = reader.ReadByte();
        array = new float[count];
        for (int i = 0; i < count; i++)
        {
            array[i] = reader.ReadSingle();
        }
    }

    protected void readIntegerArray(System.IO.BinaryReader reader, ref int[] array)
    {
        byte count = reader.ReadByte();
        array = new int[count];
        for (int i = 0; i < count; i++)
        {
            array[i] = reader.ReadInt32();
        }
    }
}

public static class ItemTemplatesFactory
{
    /// <summary>
    /// Types without a case log an error and return null; otherwise Type and TypeIndex are set on
    /// the new template.
    /// </summary>
    public static ItemTemplate CreateItemTemplate(Item.Types type, int typeIndex = 0)
    {
        ItemTemplate template = null;
        switch (type)
        {
            case Item.Types.AMMO:
                template = new AmmoItemTemplate();
                break;
            case Item.Types.ANOMALY_DETECTOR:
                template = new AnomalyDetectorItemTemplate();
                break;
            case Item.Types.ARMOR:
                template = new ArmorItemTemplate();
                break;
            case Item.Types.COLLECTIBLE:
                template = new CollectibleItemTemplate();
                break;
            case Item.Types.DRINK:
                template = new DrinkItemTemplate();
                break;
            case Item.Types.EXPLOSIVE:
                template = new ExplosiveItemTemplate();
                break;
            case Item.Types.FLASHLIGHT_BATTERY:
                template = new FlashlightBatteryItemTemplate();
                break;
            case Item.Types.FOOD:
                template = new FoodItemTemplate();
                break;
            case Item.Types.HEALTH_KIT:
                template = new HealthKitItemTemplate();
                break;
            case Item.Types.REMEDY:
                template = new RemedyItemTemplate();
                break;
            case Item.Types.SIREN:
                template = new SirenItemTemplate();
                break;
            case Item.Types.WEAPON:
                template = new WeaponItemTemplate();
                break;
            case Item.Types.WEAPON_MODIFIER:
                template = new WeaponModifierItemTemplate();
                break;
            default:
                Debug.LogError("Failed to create item template of type " + type + " - type is unknown!");
                break;
        }
        if(template != null)
        {
            template.Type = type;
            template.TypeIndex = typeIndex;
        }
        return template;
    }
}
