/*
 * Defines a placeable charge with timing, blast and sound-alert settings. Building with it passes
 * the item to the construction's DemolitionCharge component through Init. The seven floats are
 * cloned and saved in one fixed order after the base data and a version byte, and Load reads them
 * back in that same order.
 */
using UnityEngine;
using System.IO;

[System.Serializable]
public class DemolitionChargeItem : Item
{
    /// <summary>
    /// The sound settings have no initializer and stay 0 until they are set or loaded.
    /// </summary>
    public float ExplosionSoundRange;
    public float ExplosionSoundAgressionPoints;
    public float ExplosionSoundMemoryTime;
    
    private byte innerVersion;

    /// <summary>
    /// These defaults apply only to items created through the constructors; Load and cloning
    /// overwrite them.
    /// </summary>
    public float ActivationDelay = 5;
    public float DetonationDelay = 2;
    public float ExplosionRadius = 10;
	public float ExplosionDamage = 500;

    public DemolitionChargeItem()
		: base()
	{
    }

    public DemolitionChargeItem(Types type, int typeIndex = 0)
		: base(type, typeIndex)
    {
    }

    override protected Item cloneItem()
    {
        return new DemolitionChargeItem()
        {
            ActivationDelay = this.ActivationDelay,
            DetonationDelay = this.DetonationDelay,
            ExplosionRadius = this.ExplosionRadius,
            ExplosionDamage = this.ExplosionDamage,
            ExplosionSoundRange = this.ExplosionSoundRange,
            ExplosionSoundAgressionPoints = this.ExplosionSoundAgressionPoints,
            ExplosionSoundMemoryTime = this.ExplosionSoundMemoryTime
        };
    }

    public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
    {
        AddExpirationCharacteristics(ref characteristicsList, anotherItem);
        AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
    }

    public override bool Construct(GameObject construction)
    {
        // Expects a DemolitionCharge component on the construction; the call returns true in every
        // case.
        DemolitionCharge demolitionChargeConstruction = construction.GetComponent<DemolitionCharge>();
        demolitionChargeConstruction.Init(this);

        return true;
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);

        // innerVersion is never assigned in this class, so 0 is written.
        writer.Write(innerVersion);

        writer.Write(ActivationDelay);
        writer.Write(DetonationDelay);
        writer.Write(ExplosionRadius);
        writer.Write(ExplosionDamage);
        // The sound fields come after the blast fields here and in Load. Swapping any pair would
        // load values into the wrong fields with no error.
        writer.Write(ExplosionSoundRange);
        writer.Write(ExplosionSoundAgressionPoints);
        writer.Write(ExplosionSoundMemoryTime);
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);

        // The version is read only to keep the stream aligned.
        byte version = reader.ReadByte();

        ActivationDelay = reader.ReadSingle();
        DetonationDelay = reader.ReadSingle();
        ExplosionRadius = reader.ReadSingle();
        ExplosionDamage = reader.ReadSingle();
        ExplosionSoundRange = reader.ReadSingle();
        ExplosionSoundAgressionPoints = reader.ReadSingle();
        ExplosionSoundMemoryTime = reader.ReadSingle();
    }
}
