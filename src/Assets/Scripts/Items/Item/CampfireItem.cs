/*
 * Describes a fuel item that builds and configures fire constructions. It carries burn lifetime,
 * regeneration, healing, morale and rain tuning values, and lists them for the UI, optionally
 * compared against another campfire item. It hands itself to whichever fire component a
 * construction carries. Save and Load must stay in lockstep: the base data first, then the version
 * byte, then the fields in one fixed order.
 */
using UnityEngine;
using System.IO;

[System.Serializable]
public class CampfireItem : Item
{
    /// <summary>
    /// Save writes this as the layout version; Load reads RainMultiplier only when the stored byte
    /// is 1 or more.
    /// </summary>
    private byte innerVersion = 1;

    public float MaxLifetime = 120;
    public float LifeLoss = 1;
    public float LifeRegenMod = 0.5f;
    public float HPPerSecond = 0.5f;
    public float MoralePerSecond = 2;
    public float RainMultiplier = 3;

    public CampfireItem()
		: base()
	{
    }

    public CampfireItem(Types type, int typeIndex = 0)
		: base(type, typeIndex)
    {
    }

    override protected Item cloneItem()
    {
        // Copies only the tuning fields declared in this class into a fresh instance.
        return new CampfireItem()
        {
            MaxLifetime = this.MaxLifetime,
            LifeLoss = this.LifeLoss,
            LifeRegenMod = this.LifeRegenMod,
            HPPerSecond = this.HPPerSecond,
            MoralePerSecond = this.MoralePerSecond,
            RainMultiplier = this.RainMultiplier
        };
    }

    public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
    {
        AddExpirationCharacteristics(ref characteristicsList, anotherItem);
        
        // When comparing, anotherItem must be a CampfireItem or the cast throws; without one, the
        // item compares against itself so Value still has a source.
        CampfireItem anotherFireFuelItem = anotherItem != null ? (CampfireItem) anotherItem : this;
        ItemCharacteristic fireTime;
        {
            fireTime = new ItemCharacteristic();
            fireTime.Title = Locale.Instance.Get("UI/Characteristics/CampLifeTime");
            fireTime.Value = DayController.GHoursToString(anotherFireFuelItem.MaxLifetime);
            // Value holds the other item's figure and OldValue this item's, so a comparison reads
            // as old versus new; with no other item OldValue stays empty.
            if (anotherItem != null)
                fireTime.OldValue = DayController.GHoursToString(this.MaxLifetime);
            else
                fireTime.OldValue = string.Empty;
            characteristicsList.Add(fireTime);
        }
        ItemCharacteristic fireEfficiency;
        {
            fireEfficiency = new ItemCharacteristic();
            fireEfficiency.Title = Locale.Instance.Get("UI/Characteristics/Efficiency");
            // Efficiency is shown as a whole percentage, e.g. LifeRegenMod 0.5 becomes "50".
            fireEfficiency.Value = (anotherFireFuelItem.LifeRegenMod * 100).ToString("0");
            if (anotherItem != null)
                fireEfficiency.OldValue = (this.LifeRegenMod * 100).ToString("0");
            else
                fireEfficiency.OldValue = string.Empty;
            characteristicsList.Add(fireEfficiency);
        }
        ItemCharacteristic HPRegen;
        {
            HPRegen = new ItemCharacteristic();
            HPRegen.Title = Locale.Instance.Get("UI/Characteristics/Healing");
            HPRegen.Value = anotherFireFuelItem.HPPerSecond.ToString("0.00");
            if (anotherItem != null)
                HPRegen.OldValue = this.HPPerSecond.ToString("0.00");
            else
                HPRegen.OldValue = string.Empty;
            characteristicsList.Add(HPRegen);
        }
        // Morale is listed on the primary map in every case, and on other maps only when the
        // setting that hides it is off.
        if (Useful.GetCurrentMapType() == MapTypes.PRIMARY || !GameSettings.S.STORY2IsMoraleHidden)
        {
            ItemCharacteristic morale;
            {
                morale = new ItemCharacteristic();
                morale.Title = Locale.Instance.Get("UI/Characteristics/Morale");
                morale.Value = anotherFireFuelItem.MoralePerSecond.ToString("0.00");
                if (anotherItem != null)
                    morale.OldValue = this.MoralePerSecond.ToString("0.00");
                else
                    morale.OldValue = string.Empty;
                characteristicsList.Add(morale);
            }
        }
        AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
    }

    public override bool Construct(GameObject construction)
    {
        // Components are tried in the order Campfire, Fireplace, Stove. The first one found gets
        // ManualConstructionItemID -1 and is initialized from this item, and the later ones are
        // not checked.
        Campfire campfire = construction.GetComponent<Campfire>();
        if (campfire != null)
        {
            campfire.ManualConstructionItemID = -1;
            campfire.Initialize(this);
            return true;
        }

        Fireplace fireplace = construction.GetComponent<Fireplace>();
        if (fireplace != null)
        {
            fireplace.ManualConstructionItemID = -1;
            fireplace.Initialize(this);
            return true;
        }

        Stove stove = construction.GetComponent<Stove>();
        if (stove != null)
        {
            stove.ManualConstructionItemID = -1;
            stove.Initialize(this);
            return true;
        }

        // False tells the caller the construction has none of the three fire components.
        return false;
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);

        // The version byte sits between the base data and the fields so Load can decide which
        // fields exist.
        writer.Write(innerVersion);

        writer.Write(MaxLifetime);
        writer.Write(LifeLoss);
        writer.Write(LifeRegenMod);
        writer.Write(HPPerSecond);
        writer.Write(MoralePerSecond);
        writer.Write(RainMultiplier);
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);

        byte version = reader.ReadByte();

        MaxLifetime = reader.ReadSingle();
        LifeLoss = reader.ReadSingle();
        LifeRegenMod = reader.ReadSingle();
        HPPerSecond = reader.ReadSingle();
        MoralePerSecond = reader.ReadSingle();
        
        // Data saved before RainMultiplier existed stores a version below 1; the field then keeps
        // its current value, 3 on a freshly constructed item.
        if (version >= 1)
        {
            RainMultiplier = reader.ReadSingle();
        }
    }
}
