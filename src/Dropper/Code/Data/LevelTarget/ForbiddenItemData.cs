/*
 * Holds one weighted entry that a forbidden-item draw can return, and reads or writes it in a
 * binary layout where the melee flag is present only for weapon entries.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class ForbiddenItemData : ISerializable
{
  public Item.Types ItemType = Item.Types.UNKNOWN;
  public bool IsMeleeWeapon;
  public int Weight;

  byte version;

  public ForbiddenItemData() { }

  /// <summary>
  /// Orders entries by ascending Weight for List.Sort; the same reference or equal weights give 0.
  /// </summary>
  public static int WeightComparator(ForbiddenItemData a, ForbiddenItemData b)
  {
    if (a != b)
    {
      if (a.Weight < b.Weight)
        return -1;
      else if (a.Weight > b.Weight)
        return 1;
    }

    return 0;
  }

  public virtual void Save(BinaryWriter writer)
  {
    writer.Write(version);
    writer.Write((int)ItemType);

    // Load reads this flag under the same condition, so writing it for other types would shift
    // every following field.
    if (ItemType == Item.Types.WEAPON)
      writer.Write(IsMeleeWeapon);

    writer.Write(Weight);
  }

  public virtual void Load(BinaryReader reader)
  {
    byte curFileVersion = reader.ReadByte();
    ItemType = (Item.Types)reader.ReadInt32();

    if (ItemType == Item.Types.WEAPON)
      IsMeleeWeapon = reader.ReadBoolean();

    Weight = reader.ReadInt32();
  }
}
