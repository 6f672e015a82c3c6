/*
 * Turns a generated weapon into one shaped by this template's stat ranges and modifier list. Each
 * stat has a two-element range array; CalculateParameter derives the stat from those two bounds,
 * and a stat whose array has any other length keeps the value the item was generated with. After
 * the stats are set, a non-empty ModifiersDataMap replaces the weapon's modifiers with one per
 * entry, taken from shops or built from another template for the same player. Save and Load handle
 * the arrays in one fixed order, then a byte count and key/data pairs, so the two must change
 * together.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
public class WeaponItemTemplate : ItemTemplate
{
	/// <summary>
	/// Each range array holds two bounds; the default empty array means the matching stat is not
	/// overridden.
	/// </summary>
	public float[] BaseRangeRange = new float[0];

	public float[] BaseMinDamageRange = new float[0];

	public float[] BaseMaxDamageRange = new float[0];

	public int[] BaseMagazineSizeRange = new int[0];

	public float[] BaseAccuracyRange = new float[0];

	public float[] BaseFireRateRange = new float[0];

	public float[] BaseRecoilRange = new float[0];

	public float[] BaseShotSoundRangeRange = new float[0];

	public float[] BaseShotSoundAgressionPointsRange = new float[0];

	public float[] BaseShotSoundMemoryTimeRange = new float[0];

	public float[] HeadShotMultiplierRange = new float[0];

	public float[] DurabilityPerAttackRange = new float[0];

	public float[] DurabilityRange = new float[0];

	public float[] RustFactorRange = new float[0];

	/// <summary>
	/// Holds at most one entry per modifier type, because RegisterModifierData refuses a type that
	/// is already present.
	/// </summary>
	public Dictionary<WeaponModifierItem.Types, WeaponModifierTemplateData> ModifiersDataMap = new Dictionary<WeaponModifierItem.Types, WeaponModifierTemplateData>();

	protected override void overrideItemParameters(Item generatedItem, Player player)
	{
		// The generated item must be a WeaponItem; a direct cast throws InvalidCastException for
		// any other item type.
		WeaponItem weaponItem = (WeaponItem)generatedItem;
		if (BaseRangeRange.Length == 2)
		{
			weaponItem.BaseRange = CalculateParameter(BaseRangeRange);
		}
		if (BaseMinDamageRange.Length == 2)
		{
			weaponItem.BaseMinDamage = CalculateParameter(BaseMinDamageRange);
		}
		if (BaseMaxDamageRange.Length == 2)
		{
			weaponItem.BaseMaxDamage = CalculateParameter(BaseMaxDamageRange);
		}
		// Keeps max damage at or above min damage whenever either bound was overridden; e.g. a new
		// min of 12 against an unchanged max of 10 raises max to 12.
		if (BaseMinDamageRange.Length == 2 || BaseMaxDamageRange.Length == 2)
		{
			if (weaponItem.BaseMaxDamage < weaponItem.BaseMinDamage)
			{
				weaponItem.BaseMaxDamage = weaponItem.BaseMinDamage;
			}
		}
		if (BaseMagazineSizeRange.Length == 2)
		{
			weaponItem.BaseMagazineSize = CalculateParameter(BaseMagazineSizeRange);
		}
		if (BaseAccuracyRange.Length == 2)
		{
			weaponItem.BaseAccuracy = CalculateParameter(BaseAccuracyRange);
		}
		if (BaseFireRateRange.Length == 2)
		{
			weaponItem.BaseFireRate = CalculateParameter(BaseFireRateRange);
		}
		if (BaseRecoilRange.Length == 2)
		{
			weaponItem.BaseRecoil = CalculateParameter(BaseRecoilRange);
		}
		if (BaseShotSoundRangeRange.Length == 2)
		{
			weaponItem.BaseShotSoundRange = CalculateParameter(BaseShotSoundRangeRange);
		}
		if (BaseShotSoundAgressionPointsRange.Length == 2)
		{
			weaponItem.BaseShotSoundAgressionPoints = CalculateParameter(BaseShotSoundAgressionPointsRange);
		}
		if (BaseShotSoundMemoryTimeRange.Length == 2)
		{
			weaponItem.BaseShotSoundMemoryTime = CalculateParameter(BaseShotSoundMemoryTimeRange);
		}
		if (HeadShotMultiplierRange.Length == 2)
		{
			weaponItem.HeadShotMultiplier = CalculateParameter(HeadShotMultiplierRange);
		}
		if (DurabilityPerAttackRange.Length == 2)
		{
			weaponItem.DurabilityPerAttack = CalculateParameter(DurabilityPerAttackRange);
		}
		if (DurabilityRange.Length == 2)
		{
			weaponItem.Durability = CalculateParameter(DurabilityRange);
		}
		if (RustFactorRange.Length == 2)
		{
			weaponItem.RustFactor = CalculateParameter(RustFactorRange);
		}
		// With no modifier data, the weapon keeps whatever modifiers it was generated with.
		if (ModifiersDataMap.Count <= 0)
		{
			return;
		}
		// Existing modifiers are stripped first, so the template's set replaces them instead of
		// adding to them.
		weaponItem.RemoveAllModifiers();
		using (Dictionary<WeaponModifierItem.Types, WeaponModifierTemplateData>.Enumerator enumerator = ModifiersDataMap.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				KeyValuePair<WeaponModifierItem.Types, WeaponModifierTemplateData> current = enumerator.Current;
				WeaponModifierItem weaponModifierItem = null;
				// A SourceType outside the two cases leaves the modifier null, which falls through
				// to the error log below.
				switch (current.Value.SourceType)
				{
				case WeaponModifierTemplateData.TemplateSourceTypes.SHOPS:
					// SHOPS treats ModifierID as an existing shop item ID and uses the item
					// returned by the lookup.
					weaponModifierItem = (WeaponModifierItem)ShopsManager.S.GetAnyShopItem(current.Value.ModifierID);
					break;
				case WeaponModifierTemplateData.TemplateSourceTypes.TEMPLATES:
				{
					WeaponModifierItemTemplate weaponModifierItemTemplate = (WeaponModifierItemTemplate)ItemTemplatesManager.S.GetItemTemplate(current.Value.ModifierID);
					// TEMPLATES treats ModifierID as another template's ID and generates a new
					// modifier for the same player.
					weaponModifierItem = (WeaponModifierItem)weaponModifierItemTemplate.GenerateItem(player);
					break;
				}
				}
				if (weaponModifierItem != null)
				{
					weaponItem.InstallModifier(weaponModifierItem);
				}
				else
				{
					Debug.LogError("Unexpected error - failed to instantiate and register weapon modifier with id " + current.Value.ModifierID + " from " + current.Value.SourceType);
				}
			}
		}
	}

	/// <summary>
	/// Returns false and logs an error when the type is already registered, leaving the earlier
	/// entry in place; otherwise adds it and returns true.
	/// </summary>
	public bool RegisterModifierData(WeaponModifierTemplateData modifierData)
	{
		if (ModifiersDataMap.ContainsKey(modifierData.ModifierType))
		{
			Debug.LogError("Logic error - can't register modifier template data of type " + modifierData.ModifierType + ", because a modifier template data of this type is already registered!");
			return false;
		}
		ModifiersDataMap.Add(modifierData.ModifierType, modifierData);
		return true;
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		writeSingleArray(writer, BaseRangeRange);
		writeSingleArray(writer, BaseMinDamageRange);
		writeSingleArray(writer, BaseMaxDamageRange);
		writeIntegerArray(writer, BaseMagazineSizeRange);
		writeSingleArray(writer, BaseAccuracyRange);
		writeSingleArray(writer, BaseFireRateRange);
		writeSingleArray(writer, BaseRecoilRange);
		writeSingleArray(writer, BaseShotSoundRangeRange);
		writeSingleArray(writer, BaseShotSoundAgressionPointsRange);
		writeSingleArray(writer, BaseShotSoundMemoryTimeRange);
		writeSingleArray(writer, HeadShotMultiplierRange);
		writeSingleArray(writer, DurabilityPerAttackRange);
		writeSingleArray(writer, DurabilityRange);
		writeSingleArray(writer, RustFactorRange);
		// The count is written as one byte, so the format has room for up to 255 entries.
		writer.Write((byte)ModifiersDataMap.Count);
		foreach(var val in ModifiersDataMap)
		{
			// The key is written before each entry's data, and Load reads it in that same order.
			writer.Write((byte)val.Key);
			val.Value.Save(writer);
		}
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);
		readSingleArray(reader, ref BaseRangeRange);
		readSingleArray(reader, ref BaseMinDamageRange);
		readSingleArray(reader, ref BaseMaxDamageRange);
		readIntegerArray(reader, ref BaseMagazineSizeRange);
		readSingleArray(reader, ref BaseAccuracyRange);
		readSingleArray(reader, ref BaseFireRateRange);
		readSingleArray(reader, ref BaseRecoilRange);
		readSingleArray(reader, ref BaseShotSoundRangeRange);
		readSingleArray(reader, ref BaseShotSoundAgressionPointsRange);
		readSingleArray(reader, ref BaseShotSoundMemoryTimeRange);
		readSingleArray(reader, ref HeadShotMultiplierRange);
		readSingleArray(reader, ref DurabilityPerAttackRange);
		readSingleArray(reader, ref DurabilityRange);
		readSingleArray(reader, ref RustFactorRange);
		// Entries are added to whatever the map already holds, and Dictionary.Add throws on a key
		// that is already present.
		byte b = reader.ReadByte();
		for(int i = 0; i < b; ++i)
		{
			WeaponModifierItem.Types key = (WeaponModifierItem.Types)reader.ReadByte();
			WeaponModifierTemplateData weaponModifierTemplateData = new WeaponModifierTemplateData();
			weaponModifierTemplateData.Load(reader);
			// The map key comes from the byte read just above, not from the ModifierType stored
			// inside the data.
			ModifiersDataMap.Add(key, weaponModifierTemplateData);
		}
	}
}
