/*
 * Represents an extra condition attached to a task, such as a forbidden item type or a time goal,
 * together with its state. Changing State shows a HUD message. Tick lets the owning TaskData fail
 * the fast-completion condition. Description builds localized text on first read and caches it.
 * Save and Load write only the fields for the sub-task's kind, so the type byte must be read
 * before them.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class SubTaskData : ISerializable
{
  public enum Types { FORBID_ITEMS_USAGE, NO_DIRECT_DAMAGE, NO_DAMAGE_FROM_BOTS, FAST_COMPLETION, }

  public Types Type;
  public Item.Types ForbiddenItemUsageType = Item.Types.UNKNOWN;
  public bool IsMeleeWeaponUsageForbidden;
  public int FastTaskCompletionMinutes;

  BaseTaskData.States state;
  /// <summary>
  /// The setter reacts only to a real change, so assigning the current state shows no message. Load
  /// writes the backing field directly and stays silent.
  /// </summary>
  public BaseTaskData.States State
  {
    get { return state; }
    set
    {
      if (state != value)
      {
        state = value;

        if (HUD.Instance != null)
          HUD.Instance.ShowMessage(new HUD.MessageData(this, 0, false), false);
      }
    }
  }

  string description = string.Empty;

  byte version;
  public int ServerID;

  public SubTaskData() { }

  /// <summary>
  /// The text is built once and cached. Because an empty cache triggers the lookup, a type with no
  /// matching case repeats the lookup on every read.
  /// </summary>
  public string Description
  {
    get
    {
      if (description.Length == 0)
      {
        switch (Type)
        {
          case Types.FAST_COMPLETION:
            // Inserts the minute count: 15 replaces {FastCompletionTime} with "15".
            description = Locale.Instance.Get("SubTasks/FastCompletion").Replace("{FastCompletionTime}", FastTaskCompletionMinutes.ToString());
            break;
          case Types.FORBID_ITEMS_USAGE:
            // Weapons split into melee and ranged texts by the flag; each other supported item
            // type has its own key.
            if (ForbiddenItemUsageType == Item.Types.WEAPON)
              description = Locale.Instance.Get(IsMeleeWeaponUsageForbidden ? "SubTasks/ForbiddenMeleeWeaponUsage" : "SubTasks/ForbiddenRangedWeaponUsage");
            else
            {
              switch (ForbiddenItemUsageType)
              {
                case Item.Types.EXPLOSIVE:
                  description = Locale.Instance.Get("SubTasks/ForbiddenExplosiveUsage");
                  break;
                case Item.Types.HEALTH_KIT:
                  description = Locale.Instance.Get("SubTasks/ForbiddenHealthKitUsage");
                  break;
                case Item.Types.REMEDY:
                  description = Locale.Instance.Get("SubTasks/ForbiddenRemedyUsage");
                  break;
                case Item.Types.SIREN:
                  description = Locale.Instance.Get("SubTasks/ForbiddenSirenUsage");
                  break;
                default:
                  Debug.LogError("Forbidden item type " + ForbiddenItemUsageType + " is unsupported!");
                  break;
              }
            }
            break;
          case Types.NO_DAMAGE_FROM_BOTS:
            description = Locale.Instance.Get("SubTasks/NoDamageFromBots");
            break;
          case Types.NO_DIRECT_DAMAGE:
            description = Locale.Instance.Get("SubTasks/NoDirectDamage");
            break;
        }
      }

      return description;
    }
  }

  /// <summary>
  /// Only active sub-tasks are checked. A fast-completion sub-task fails once fewer than
  /// FastTaskCompletionMinutes remain before the owner's expiration, so 20 minutes left against a
  /// 30-minute goal fails it.
  /// </summary>
  public void Tick(TaskData owner)
  {
    if (State == BaseTaskData.States.ACTIVE)
    {
      if (Type == Types.FAST_COMPLETION)
      {
        if ((owner.ExpirationTime - Shared.ServerTime.S.DateTime).TotalMinutes < FastTaskCompletionMinutes)
          State = BaseTaskData.States.FAILED;
      }
    }
  }

  public void Save(BinaryWriter writer)
  {
    writer.Write(version);
    writer.Write((byte)Type);
    writer.Write((int)state);
    writer.Write(ServerID);

    // Only FAST_COMPLETION and FORBID_ITEMS_USAGE carry extra fields. Load uses the same branches,
    // so a new field for one type needs matching changes in both methods.
    if (Type == Types.FAST_COMPLETION)
      writer.Write(FastTaskCompletionMinutes);
    else if (Type == Types.FORBID_ITEMS_USAGE)
    {
      writer.Write((int)ForbiddenItemUsageType);
      writer.Write(IsMeleeWeaponUsageForbidden);
    }
  }

  public void Load(BinaryReader reader)
  {
    byte curFileVersion = reader.ReadByte();
    Type = (Types)reader.ReadByte();
    // Assigns the backing field so that loading does not raise the HUD message in the State
    // setter.
    state = (BaseTaskData.States)reader.ReadInt32();
    ServerID = reader.ReadInt32();

    if (Type == Types.FAST_COMPLETION)
      FastTaskCompletionMinutes = reader.ReadInt32();
    else if (Type == Types.FORBID_ITEMS_USAGE)
    {
      ForbiddenItemUsageType = (Item.Types)reader.ReadInt32();
      IsMeleeWeaponUsageForbidden = reader.ReadBoolean();
    }
  }
}
