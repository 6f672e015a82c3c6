/*
 * Shapes a generated weapon modifier from this template's ranges, in the same way as the weapon
 * template. For each field whose array holds exactly two bounds, CalculateParameter derives the
 * value; any other length leaves the item's generated value alone. Bullet count, range and the
 * percentage modifiers use integer ranges, and the shot-sound extras use float ranges. Save and
 * Load write and read the arrays in one shared order after the base data.
 */
using System.IO;
using UnityEngine;
using Random = UnityEngine.Random;
public class WeaponModifierItemTemplate : ItemTemplate
{
	/// <summary>
	/// An empty array, the default, means the matching field is not overridden.
	/// </summary>
	public int[] ExtraBulletsCountRange = new int[0];

	public int[] ExtraRangeRange = new int[0];

	public int[] DamageModPercentRange = new int[0];

	public int[] AccuracyModPercentRange = new int[0];

	public int[] FireRateModPercentRange = new int[0];

	public int[] RecoilModPercentRange = new int[0];

	public float[] ExtraShotSoundRangeRange = new float[0];

	public float[] ExtraShotSoundAgressionPointsRange = new float[0];

	public float[] ExtraShotSoundMemoryTimeRange = new float[0];

	protected override void overrideItemParameters(Item generatedItem, Player player)
	{
		// The generated item must be a WeaponModifierItem, or the cast throws.
		WeaponModifierItem weaponModifierItem = (WeaponModifierItem)generatedItem;
		if (ExtraBulletsCountRange.Length == 2)
		{
			weaponModifierItem.ExtraBulletsCount = CalculateParameter(ExtraBulletsCountRange);
		}
		if (ExtraRangeRange.Length == 2)
		{
			weaponModifierItem.ExtraRange = CalculateParameter(ExtraRangeRange);
		}
		if (DamageModPercentRange.Length == 2)
		{
			weaponModifierItem.DamageModPercent = CalculateParameter(DamageModPercentRange);
		}
		if (AccuracyModPercentRange.Length == 2)
		{
			weaponModifierItem.AccuracyModPercent = CalculateParameter(AccuracyModPercentRange);
		}
		if (FireRateModPercentRange.Length == 2)
		{
			weaponModifierItem.FireRateModPercent = CalculateParameter(FireRateModPercentRange);
		}
		if (RecoilModPercentRange.Length == 2)
		{
			weaponModifierItem.RecoilModPercent = CalculateParameter(RecoilModPercentRange);
		}
		if (ExtraShotSoundRangeRange.Length == 2)
		{
			weaponModifierItem.ExtraShotSoundRange = CalculateParameter(ExtraShotSoundRangeRange);
		}
		if (ExtraShotSoundAgressionPointsRange.Length == 2)
		{
			weaponModifierItem.ExtraShotSoundAgressionPoints = CalculateParameter(ExtraShotSoundAgressionPointsRange);
		}
		if (ExtraShotSoundMemoryTimeRange.Length == 2)
		{
			weaponModifierItem.ExtraShotSoundMemoryTime = CalculateParameter(ExtraShotSoundMemoryTimeRange);
		}
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		// The integer and single writers produce different encodings, so each field must keep the
		// same writer here as its reader in Load, in the same position.
		writeIntegerArray(writer, ExtraBulletsCountRange);
		writeIntegerArray(writer, ExtraRangeRange);
		writeIntegerArray(writer, DamageModPercentRange);
		writeIntegerArray(writer, AccuracyModPercentRange);
		writeIntegerArray(writer, FireRateModPercentRange);
		writeIntegerArray(writer, RecoilModPercentRange);
		writeSingleArray(writer, ExtraShotSoundRangeRange);
		writeSingleArray(writer, ExtraShotSoundAgressionPointsRange);
		writeSingleArray(writer, ExtraShotSoundMemoryTimeRange);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);
		// This order must mirror Save exactly, or every later field is read from the wrong bytes.
		readIntegerArray(reader, ref ExtraBulletsCountRange);
		readIntegerArray(reader, ref ExtraRangeRange);
		readIntegerArray(reader, ref DamageModPercentRange);
		readIntegerArray(reader, ref AccuracyModPercentRange);
		readIntegerArray(reader, ref FireRateModPercentRange);
		readIntegerArray(reader, ref RecoilModPercentRange);
		readSingleArray(reader, ref ExtraShotSoundRangeRange);
		readSingleArray(reader, ref ExtraShotSoundAgressionPointsRange);
		readSingleArray(reader, ref ExtraShotSoundMemoryTimeRange);
	}
}
