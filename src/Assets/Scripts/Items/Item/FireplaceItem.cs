/*
 * Defines a fire item with a single time-to-live value, shown as a whole number in its
 * characteristics and saved after the base data and a version byte. Building with it does not
 * touch the construction.
 */
using UnityEngine;
using System.IO;

[System.Serializable]
public class FireplaceItem : Item
{
    private byte innerVersion;

    public float TTL = 120;

    public FireplaceItem()
		: base()
	{
    }

    public FireplaceItem(Types type, int typeIndex = 0)
		: base(type, typeIndex)
    {
    }

    protected override Item cloneItem()
    {
        return new FireplaceItem()
        {
            TTL = this.TTL
        };
    }

    public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
    {
        AddExpirationCharacteristics(ref characteristicsList, anotherItem);

        ItemCharacteristic fireTime;
        {
            fireTime = new ItemCharacteristic();
            fireTime.Title = Locale.Instance.Get("UI/Characteristics/CampLifeTime");
            // TTL is printed as a rounded number, e.g. 120.4 gives "120", and no comparison value
            // is shown even when anotherItem is passed.
            fireTime.Value = TTL.ToString("0");
            fireTime.OldValue = string.Empty;
            characteristicsList.Add(fireTime);
        }
        AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
    }

    public override bool Construct(GameObject construction)
    {
        // Logs an error and still returns true, so callers treat the build as done although no
        // component was set up.
        Debug.LogError("There is no fireplace item anymore");

        return true;
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);

        writer.Write(innerVersion);

        writer.Write(TTL);
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);

        // The byte is read for alignment only, before TTL.
        byte version = reader.ReadByte();

        TTL = reader.ReadSingle();
    }
}
