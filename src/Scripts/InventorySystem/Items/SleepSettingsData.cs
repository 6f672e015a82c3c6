/*
 * Sleep effect settings used by sleeping bags and sanctuaries: CopySettings copies all six values
 * into another instance, and Save and Load write a version byte followed by the six Int32 values
 * in declaration order.
 */
using System.IO;

[System.Serializable]
public class SleepSettingsData : ISerializable
{
	public int HitPointsRecovery;
	public int MoraleRecovery;
	public int SatiationReduction;
	public int MaxHitPointsRecovery;
	public int MinSatiationReduction;
	public int SleepingHours;

	byte innerVersion;

	public SleepSettingsData()
	{}

	/// <summary>
	/// Copies from this instance into target, which must not be null; target's own values are
	/// overwritten.
	/// </summary>
	public void CopySettings(SleepSettingsData target)
	{
		target.HitPointsRecovery = HitPointsRecovery;
		target.MoraleRecovery = MoraleRecovery;
		target.SatiationReduction = SatiationReduction;
		target.MaxHitPointsRecovery = MaxHitPointsRecovery;
		target.MinSatiationReduction = MinSatiationReduction;
		target.SleepingHours = SleepingHours;
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(innerVersion);
		writer.Write(HitPointsRecovery);
		writer.Write(MoraleRecovery);
		writer.Write(SatiationReduction);
		writer.Write(MaxHitPointsRecovery);
		writer.Write(MinSatiationReduction);
		writer.Write(SleepingHours);
	}

	public void Load(BinaryReader reader)
	{
		byte version 			= reader.ReadByte();
		HitPointsRecovery 		= reader.ReadInt32();
		MoraleRecovery 			= reader.ReadInt32();
		SatiationReduction 		= reader.ReadInt32();
		MaxHitPointsRecovery 	= reader.ReadInt32();
		MinSatiationReduction 	= reader.ReadInt32();
		SleepingHours			= reader.ReadInt32();
	}
}
