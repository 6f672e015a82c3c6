/*
 * Describes a weapon item, and the same item can also be burned as campfire fuel. Base stats are
 * fixed fields. The Actual* properties and DamageModifier are derived from those fields plus the
 * installed modifiers in ModifiersMap, and only RecalculateCharacteristics sets them, so it has to
 * run after any change to the map; cloning, installing, removing and loading all do so. Durability
 * is lowered per use, and dropping to zero hands the weapon to Useful.ProcessBrokenWeapon.
 * GetCharacteristics and GetExtendedCharacteristics build UI rows, and Save and Load share one
 * binary layout whose optional fields depend on a version byte.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[Serializable]
public class WeaponItem : Item
{
	/// <summary>
	/// Save writes these members as their byte value, so reordering or inserting members changes
	/// how weapons in existing saves load back.
	/// </summary>
	public enum Types
	{
		NONE,
		MELEE,
		PISTOL,
		SUBMACHINE_GUN,
		ASSAULT_RIFLE,
		SHOTGUN,
		SNIPER,
		RPG,
		FLASHLIGHT,
		AXE,
		STICK,
		PICKAXE,
		BOW,
		FISHING_ROD
	}

	public Types WeaponType = Types.PISTOL;

	public string WeaponPrefabName = string.Empty;

	public string Calibre = string.Empty;

	public float BaseRange = 100f;

	public float BaseMinDamage;

	public float BaseMaxDamage = 10f;

	public int BaseMagazineSize = 30;

	public float BaseAccuracy = 1f;

	public float BaseFireRate = 0.1f;

	public float BaseRecoil = 1f;

	public float BaseShotSoundRange = 40f;

	public float BaseShotSoundAgressionPoints = 5f;

	public float BaseShotSoundMemoryTime = 20f;

	/// <summary>
	/// The -1 defaults survive when loading a save whose version byte is below 2, because Load
	/// reads these three values only from version 2 onwards.
	/// </summary>
	public float MeleeSwingDelay = -1f;

	public float MeleeSwingTime = -1f;

	public float MeleeSwingExtra = -1f;

	public int BrokeDropListID = -1;

	public float HeadShotMultiplier = 1.2f;

	/// <summary>
	/// Durability starts at 1 and is restored to 1 by Repair. LowerDurability subtracts from it
	/// with no lower clamp, so it can go below zero.
	/// </summary>
	public float DurabilityPerAttack = 0.5f;

	public float Durability = 1f;

	public float RustFactor;

	/// <summary>
	/// The -1 default keeps a weapon out of the thermal power row in GetCharacteristics, which is
	/// shown only when this value is above zero.
	/// </summary>
	public float ThermalPower = -1f;

	public float SpecialEffectDurabilityCost;

	public float SpecialEffectRainMultiplier;

	/// <summary>
	/// Load reads this flag only from version 4 onwards, so older saves leave it unchanged.
	/// </summary>
	public bool IsRechargeable;

	public FishingRodData RodData;

	/// <summary>
	/// This and the other Actual* properties, along with DamageModifier, are written only by
	/// RecalculateCharacteristics. On a freshly constructed instance they stay 0 until that method
	/// runs, so DamageModifier is 0 rather than 1 at that point.
	/// </summary>
	public int ActualMagazineSize { get; private set; }

	public float ActualRange { get; private set; }

	public float DamageModifier { get; private set; }

	public float ActualAccuracyFactor { get; private set; }

	public float ActualFireRate { get; private set; }

	public float ActualRecoilFactor { get; private set; }

	public float ActualShotSoundRange { get; private set; }

	public float ActualShotSoundAgressionPoints { get; private set; }

	public float ActualShotSoundMemoryTime { get; private set; }

	/// <summary>
	/// Save writes the count of this list as a single byte, so the list round-trips through a save
	/// only with up to 255 ids.
	/// </summary>
	public List<int> SupportedAmmoIDs = new List<int>();

	/// <summary>
	/// Keyed by modifier type, so a weapon holds at most one modifier of each type. InstallModifier
	/// checks for an existing key before adding, and Dictionary.Add throws if a repeated key is
	/// added anywhere else.
	/// </summary>
	public Dictionary<WeaponModifierItem.Types, WeaponModifierItem> ModifiersMap = new Dictionary<WeaponModifierItem.Types, WeaponModifierItem>();

	/// <summary>
	/// Written straight after the base item data. Load compares the stored value against 2, 3 and 4
	/// to decide which optional fields are present.
	/// </summary>
	private byte innerVersion = 4;

	/// <summary>
	/// Scales by the efficiency of the player's current camp. For example, ThermalPower 2 with
	/// Efficiency 0.5 gives 1. With no camp, the raw ThermalPower is returned.
	/// </summary>
	public float RealThermalPower
	{
		get
		{
			ICampfireConstruction currentCamp = GameClient.player.PlayerData.GetCurrentCamp();
			if (currentCamp == null)
			{
				return ThermalPower;
			}
			return ThermalPower * currentCamp.Efficiency;
		}
	}

	/// <summary>
	/// Six types count as melee. NONE, BOW and the firearm types do not, and GetCharacteristics
	/// uses this test to decide whether to show the ranged rows.
	/// </summary>
	public static bool IsMeleeWeapon(Types weaponType)
	{
		return weaponType == Types.AXE || weaponType == Types.FISHING_ROD || weaponType == Types.FLASHLIGHT || weaponType == Types.MELEE || weaponType == Types.PICKAXE || weaponType == Types.STICK;
	}

	/// <summary>
	/// The settings threshold is a percentage and is divided by 100 before comparing. For example,
	/// a threshold of 10 marks the weapon broken once Durability is at or below 0.1. Melee types
	/// use the dulling threshold and all other types use the jamming one.
	/// </summary>
	public override bool IsBroken
	{
		get
		{
			if (base.IsBroken)
			{
				return true;
			}
			float num = (IsMeleeWeapon(WeaponType) ? GameSettings.S.MeleeWeaponsDullingDurabilityThreshold : GameSettings.S.RangedWeaponsJammingDurabilityThreshold);
			return Durability <= num / 100f;
		}
	}

	/// <summary>
	/// When the base factor is exactly 1, that value is passed through. Otherwise the result is 1 -
	/// Durability, so a Durability of 0.8 yields 0.2.
	/// </summary>
	public override float DamageFactor
	{
		get
		{
			if (base.DamageFactor == 1f)
			{
				return 1f;
			}
			return 1f - Durability;
		}
	}

	/// <summary>
	/// Scales BaseCost by Durability, rounds, and never goes below 1 while BaseCost is positive.
	/// For example, BaseCost 10 with Durability 0.04 gives 0.4, which rounds to 0 and is raised to
	/// 1. A BaseCost of zero or less yields 0.
	/// </summary>
	public override int CostInSkillPoints
	{
		get
		{
			if (BaseCost > 0)
			{
				return Mathf.Max(Mathf.RoundToInt((float)BaseCost * Durability), 1);
			}
			return 0;
		}
	}

	public WeaponItem()
	{
	}

	public WeaponItem(Item.Types type, int typeIndex = 0)
		: base(type, typeIndex)
	{
	}

	public override bool CanLowerDurability()
	{
		return true;
	}

	/// <summary>
	/// Each call that leaves Durability at or below zero invokes ProcessBrokenWeapon again,
	/// including calls made on a weapon that was already at zero.
	/// </summary>
	public override void LowerDurability(float cost)
	{
		Durability -= cost;
		if (Durability <= 0f)
		{
			Useful.ProcessBrokenWeapon(this);
		}
	}

	public override bool Repair()
	{
		Durability = 1f;
		return true;
	}

	/// <summary>
	/// The new map receives the same modifier instances as this weapon, whereas InstallModifier
	/// stores a clone. RecalculateCharacteristics runs only after the map is filled, so the copy's
	/// Actual values match its modifiers. RodData is cloned only for fishing rods.
	/// </summary>
	protected override Item cloneItem()
	{
		WeaponItem weaponItem = new WeaponItem();
		weaponItem.WeaponType = WeaponType;
		weaponItem.BaseRange = BaseRange;
		weaponItem.BaseMinDamage = BaseMinDamage;
		weaponItem.BaseMaxDamage = BaseMaxDamage;
		weaponItem.BrokeDropListID = BrokeDropListID;
		weaponItem.HeadShotMultiplier = HeadShotMultiplier;
		weaponItem.DurabilityPerAttack = DurabilityPerAttack;
		weaponItem.Durability = Durability;
		weaponItem.RustFactor = RustFactor;
		weaponItem.ThermalPower = ThermalPower;
		weaponItem.SpecialEffectDurabilityCost = SpecialEffectDurabilityCost;
		weaponItem.SpecialEffectRainMultiplier = SpecialEffectRainMultiplier;
		weaponItem.IsRechargeable = IsRechargeable;
		weaponItem.BaseMagazineSize = BaseMagazineSize;
		weaponItem.BaseAccuracy = BaseAccuracy;
		weaponItem.BaseFireRate = BaseFireRate;
		weaponItem.BaseRecoil = BaseRecoil;
		weaponItem.BaseShotSoundRange = BaseShotSoundRange;
		weaponItem.BaseShotSoundAgressionPoints = BaseShotSoundAgressionPoints;
		weaponItem.BaseShotSoundMemoryTime = BaseShotSoundMemoryTime;
		weaponItem.MeleeSwingDelay = MeleeSwingDelay;
		weaponItem.MeleeSwingTime = MeleeSwingTime;
		weaponItem.MeleeSwingExtra = MeleeSwingExtra;
		weaponItem.WeaponPrefabName = WeaponPrefabName;
		weaponItem.Calibre = Calibre;
		weaponItem.SupportedAmmoIDs.AddRange(SupportedAmmoIDs);
		foreach (KeyValuePair<WeaponModifierItem.Types, WeaponModifierItem> modifiers in ModifiersMap)
		{
			weaponItem.ModifiersMap.Add(modifiers.Key, modifiers.Value);
		}
		weaponItem.RecalculateCharacteristics();
		if (WeaponType == Types.FISHING_ROD)
		{
			weaponItem.RodData = RodData.Clone();
		}
		return weaponItem;
	}

	/// <summary>
	/// Burns the weapon as fuel. ThermalPower is in game hours and is converted to real seconds
	/// before it is fed to the camp. Returns false without doing anything when the player has no
	/// current camp.
	/// </summary>
	public override bool Use()
	{
		ICampfireConstruction currentCamp = GameClient.player.PlayerData.GetCurrentCamp();
		if (currentCamp == null)
		{
			return false;
		}
		currentCamp.Feed(DayController.GHoursToRSeconds(ThermalPower));
		return true;
	}

	/// <summary>
	/// Compares the sum of min and max damage, scaled by each weapon's DamageFactor. DamageModifier
	/// is not included, and equal scores return false.
	/// </summary>
	public bool IsBetter(WeaponItem anotherWeapon)
	{
		float num = (BaseMinDamage + BaseMaxDamage) * DamageFactor;
		float num2 = (anotherWeapon.BaseMinDamage + anotherWeapon.BaseMaxDamage) * anotherWeapon.DamageFactor;
		return num > num2;
	}

	/// <summary>
	/// anotherItem is cast to WeaponItem, so passing a non-weapon throws. When comparing, Value
	/// holds the other weapon's figure and OldValue holds this weapon's figure. Without another
	/// item, Value holds this weapon's figure and OldValue is empty.
	/// </summary>
	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddWeightCharacterisitc(ref characteristicsList, anotherItem);
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		WeaponItem weaponItem = ((anotherItem != null) ? ((WeaponItem)anotherItem) : null);
		// The row appears if this weapon's maximum damage or the other weapon's minimum damage,
		// each scaled by its DamageModifier, is positive.
		if (BaseMaxDamage * DamageModifier > 0f || (weaponItem != null && weaponItem.BaseMinDamage * weaponItem.DamageModifier > 0f))
		{
			ItemCharacteristic itemCharacteristic = new ItemCharacteristic();
			itemCharacteristic.Title = Locale.Instance.Get("UI/Characteristics/Damage");
			if (weaponItem != null)
			{
				itemCharacteristic.Value = (weaponItem.BaseMinDamage * weaponItem.DamageModifier).ToString("0") + "-" + (weaponItem.BaseMaxDamage * weaponItem.DamageModifier).ToString("0");
				itemCharacteristic.OldValue = (BaseMinDamage * DamageModifier).ToString("0") + "-" + (BaseMaxDamage * DamageModifier).ToString("0");
			}
			else
			{
				itemCharacteristic.Value = (BaseMinDamage * DamageModifier).ToString("0") + "-" + (BaseMaxDamage * DamageModifier).ToString("0");
				itemCharacteristic.OldValue = string.Empty;
			}
			characteristicsList.Add(itemCharacteristic);
		}
		if (!IsMeleeWeapon(WeaponType) && WeaponType != Types.NONE)
		{
			ItemCharacteristic itemCharacteristic2 = new ItemCharacteristic();
			itemCharacteristic2.Title = Locale.Instance.Get("UI/Characteristics/MagazineSize");
			if (weaponItem != null)
			{
				itemCharacteristic2.Value = weaponItem.ActualMagazineSize.ToString();
				itemCharacteristic2.OldValue = ActualMagazineSize.ToString();
			}
			else
			{
				itemCharacteristic2.Value = ActualMagazineSize.ToString();
				itemCharacteristic2.OldValue = string.Empty;
			}
			characteristicsList.Add(itemCharacteristic2);
		}
		// The durability row is skipped while a stack is selected in the inventory window. It
		// shows (1 - Durability) as a rounded percentage.
		if (!InventoryWindow.IsStackSelected)
		{
			ItemCharacteristic itemCharacteristic3 = new ItemCharacteristic();
			itemCharacteristic3.Title = Locale.Instance.Get("UI/Characteristics/Durability");
			if (weaponItem != null)
			{
				itemCharacteristic3.Value = Mathf.RoundToInt((1f - weaponItem.Durability) * 100f).ToString();
				itemCharacteristic3.OldValue = Mathf.RoundToInt((1f - Durability) * 100f).ToString();
			}
			else
			{
				itemCharacteristic3.Value = Mathf.RoundToInt((1f - Durability) * 100f).ToString();
				itemCharacteristic3.OldValue = string.Empty;
			}
			characteristicsList.Add(itemCharacteristic3);
		}
		if (!IsMeleeWeapon(WeaponType) && WeaponType != Types.NONE)
		{
			ItemCharacteristic itemCharacteristic4 = new ItemCharacteristic();
			itemCharacteristic4.Title = Locale.Instance.Get("UI/Characteristics/Accuracy");
			if (weaponItem != null)
			{
				itemCharacteristic4.Value = Mathf.RoundToInt(weaponItem.ActualAccuracyFactor * 100f).ToString();
				itemCharacteristic4.OldValue = Mathf.RoundToInt(ActualAccuracyFactor * 100f).ToString();
			}
			else
			{
				itemCharacteristic4.Value = Mathf.RoundToInt(ActualAccuracyFactor * 100f).ToString();
				itemCharacteristic4.OldValue = string.Empty;
			}
			characteristicsList.Add(itemCharacteristic4);
			ItemCharacteristic itemCharacteristic5 = new ItemCharacteristic();
			itemCharacteristic5.Title = Locale.Instance.Get("UI/Characteristics/FireRate");
			if (weaponItem != null)
			{
				itemCharacteristic5.Value = weaponItem.ActualFireRate.ToString("0.000");
				itemCharacteristic5.OldValue = ActualFireRate.ToString("0.000");
			}
			else
			{
				itemCharacteristic5.Value = ActualFireRate.ToString("0.000");
				itemCharacteristic5.OldValue = string.Empty;
			}
			characteristicsList.Add(itemCharacteristic5);
			ItemCharacteristic itemCharacteristic6 = new ItemCharacteristic();
			itemCharacteristic6.Title = Locale.Instance.Get("UI/Characteristics/Recoil");
			if (weaponItem != null)
			{
				itemCharacteristic6.Value = Mathf.RoundToInt(weaponItem.ActualRecoilFactor * 100f).ToString();
				itemCharacteristic6.OldValue = Mathf.RoundToInt(ActualRecoilFactor * 100f).ToString();
			}
			else
			{
				itemCharacteristic6.Value = Mathf.RoundToInt(ActualRecoilFactor * 100f).ToString();
				itemCharacteristic6.OldValue = string.Empty;
			}
			characteristicsList.Add(itemCharacteristic6);
			// Noise reduction is the percentage by which modifiers shrink the shot sound range.
			// For example, a base of 40 and an actual of 30 gives (1 - 0.75) * 100 = 25%. The row
			// is omitted when both figures round to 0, and bows never show it.
			if (WeaponType != Types.BOW)
			{
				int num = Mathf.RoundToInt((1f - ActualShotSoundRange / BaseShotSoundRange) * 100f);
				int num2 = ((weaponItem != null) ? Mathf.RoundToInt((1f - weaponItem.ActualShotSoundRange / weaponItem.BaseShotSoundRange) * 100f) : 0);
				if (num != 0 || num2 != 0)
				{
					ItemCharacteristic itemCharacteristic7 = new ItemCharacteristic();
					itemCharacteristic7.Title = Locale.Instance.Get("UI/Characteristics/NoiseReduction");
					if (weaponItem != null)
					{
						itemCharacteristic7.Value = num2 + "%";
						itemCharacteristic7.OldValue = num + "%";
					}
					else
					{
						itemCharacteristic7.Value = num + "%";
						itemCharacteristic7.OldValue = string.Empty;
					}
					characteristicsList.Add(itemCharacteristic7);
				}
			}
		}
		// The gate tests only this weapon's ThermalPower, although the other weapon's value is
		// what gets displayed when comparing.
		if (ThermalPower > 0f)
		{
			ItemCharacteristic itemCharacteristic8 = new ItemCharacteristic();
			itemCharacteristic8.Title = Locale.Instance.Get("UI/Characteristics/ThermalPower");
			if (weaponItem != null)
			{
				itemCharacteristic8.Value = DayController.GHoursToString(weaponItem.ThermalPower);
				itemCharacteristic8.OldValue = DayController.GHoursToString(ThermalPower);
			}
			else
			{
				itemCharacteristic8.Value = DayController.GHoursToString(ThermalPower);
				itemCharacteristic8.OldValue = string.Empty;
			}
			characteristicsList.Add(itemCharacteristic8);
		}
		// When comparing, only the other rod's data is shown and OldValue stays empty, so no
		// before-and-after is displayed. A comparison against a non-rod skips these rows entirely.
		if (WeaponType == Types.FISHING_ROD && (weaponItem == null || weaponItem.WeaponType == Types.FISHING_ROD))
		{
			int num3 = ((weaponItem != null) ? weaponItem.RodData.FishBiteProbability : RodData.FishBiteProbability);
			int num4 = ((weaponItem != null) ? weaponItem.RodData.LargeFishProbability : RodData.LargeFishProbability);
			int num5 = ((weaponItem != null) ? weaponItem.RodData.PoisonousFishProbability : RodData.PoisonousFishProbability);
			ItemCharacteristic itemCharacteristic9 = new ItemCharacteristic();
			itemCharacteristic9.Title = Locale.Instance.Get("UI/Characteristics/FishingRodQuality");
			itemCharacteristic9.IsWideValue = true;
			string text = string.Empty;
			// Bite probability of 50 or less is Low, 51 to 70 is Medium, and above 70 is High.
			text = ((num3 <= 50) ? "UI/FishingRodQuality/Low" : ((num3 <= 70) ? "UI/FishingRodQuality/Medium" : "UI/FishingRodQuality/High"));
			itemCharacteristic9.Value = Locale.Instance.Get(text);
			itemCharacteristic9.OldValue = string.Empty;
			characteristicsList.Add(itemCharacteristic9);
			ItemCharacteristic itemCharacteristic10 = new ItemCharacteristic();
			itemCharacteristic10.Title = Locale.Instance.Get("UI/Characteristics/LargeFishChance");
			itemCharacteristic10.IsWideValue = true;
			text = string.Empty;
			// Large fish chance below 10 is Low, 10 to 20 inclusive is Medium, and above 20 is
			// High.
			text = ((num4 >= 10) ? ((num4 <= 20) ? "UI/FishingChance/Medium" : "UI/FishingChance/High") : "UI/FishingChance/Low");
			itemCharacteristic10.Value = Locale.Instance.Get(text);
			itemCharacteristic10.OldValue = string.Empty;
			characteristicsList.Add(itemCharacteristic10);
			ItemCharacteristic itemCharacteristic11 = new ItemCharacteristic();
			itemCharacteristic11.Title = Locale.Instance.Get("UI/Characteristics/PoisonousFishChance");
			itemCharacteristic11.IsWideValue = true;
			text = string.Empty;
			// Poisonous fish chance below 10 is Low, 10 to 19 is Medium, and 20 or more is High.
			// The upper boundary differs from the large fish rule.
			text = ((num5 >= 10) ? ((num5 >= 20) ? "UI/FishingChance/High" : "UI/FishingChance/Medium") : "UI/FishingChance/Low");
			itemCharacteristic11.Value = Locale.Instance.Get(text);
			itemCharacteristic11.OldValue = string.Empty;
			characteristicsList.Add(itemCharacteristic11);
		}
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	/// <summary>
	/// Previews stats as if selectedModifier were installed, replacing any installed modifier of
	/// the same type. OldValue always shows the bare base stat. Without a selected modifier the
	/// stored Actual values are shown, and the preview locals stay unused.
	/// </summary>
	public void GetExtendedCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, WeaponModifierItem selectedModifier = null)
	{
		AddWeightCharacterisitc(ref characteristicsList);
		int num = BaseMagazineSize;
		float num2 = BaseShotSoundRange;
		float num3 = 1f;
		float num4 = 1f;
		float num5 = 1f;
		float num6 = 1f;
		if (selectedModifier != null)
		{
			// Percentages add before scaling, as in RecalculateCharacteristics. For example, an
			// installed +10 accuracy scope of another type plus a selected +20 gives 130, so
			// accuracy becomes BaseAccuracy * 1.3. ExtraRange, aggression points and memory time
			// are not previewed.
			int num7 = 100;
			int num8 = 100;
			int num9 = 100;
			foreach (KeyValuePair<WeaponModifierItem.Types, WeaponModifierItem> modifiers in ModifiersMap)
			{
				WeaponModifierItem value = modifiers.Value;
				// Skipping the installed modifier of the selected type keeps its values from being
				// counted twice when the preview swaps one modifier for another.
				if (value.ModifierType != selectedModifier.ModifierType)
				{
					num += value.ExtraBulletsCount;
					num2 += value.ExtraShotSoundRange;
					num3 += value.DamageModPercent / 100f;
					num7 += value.AccuracyModPercent;
					num8 += value.FireRateModPercent;
					num9 += value.RecoilModPercent;
				}
			}
			num += selectedModifier.ExtraBulletsCount;
			num2 += selectedModifier.ExtraShotSoundRange;
			num3 += selectedModifier.DamageModPercent / 100f;
			num7 += selectedModifier.AccuracyModPercent;
			num8 += selectedModifier.FireRateModPercent;
			num9 += selectedModifier.RecoilModPercent;
			num4 = BaseAccuracy * ((float)num7 / 100f);
			num5 = BaseFireRate * ((float)num8 / 100f);
			num6 = BaseRecoil * ((float)num9 / 100f);
		}
		ItemCharacteristic itemCharacteristic = new ItemCharacteristic();
		itemCharacteristic.Title = Locale.Instance.Get("UI/Characteristics/Damage");
		float num10 = ((selectedModifier != null) ? num3 : DamageModifier);
		itemCharacteristic.Value = (BaseMinDamage * num10).ToString("0") + "-" + (BaseMaxDamage * num10).ToString("0");
		itemCharacteristic.OldValue = BaseMinDamage.ToString("0") + "-" + BaseMaxDamage.ToString("0");
		characteristicsList.Add(itemCharacteristic);
		ItemCharacteristic itemCharacteristic2 = new ItemCharacteristic();
		itemCharacteristic2.Title = Locale.Instance.Get("UI/Characteristics/MagazineSize");
		itemCharacteristic2.Value = ((selectedModifier != null) ? num : ActualMagazineSize).ToString();
		itemCharacteristic2.OldValue = BaseMagazineSize.ToString();
		characteristicsList.Add(itemCharacteristic2);
		ItemCharacteristic itemCharacteristic3 = new ItemCharacteristic();
		itemCharacteristic3.Title = Locale.Instance.Get("UI/Characteristics/Durability");
		itemCharacteristic3.Value = Mathf.RoundToInt((1f - Durability) * 100f).ToString();
		itemCharacteristic3.OldValue = string.Empty;
		characteristicsList.Add(itemCharacteristic3);
		ItemCharacteristic itemCharacteristic4 = new ItemCharacteristic();
		itemCharacteristic4.Title = Locale.Instance.Get("UI/Characteristics/Accuracy");
		itemCharacteristic4.Value = Mathf.RoundToInt(((selectedModifier != null) ? num4 : ActualAccuracyFactor) * 100f).ToString();
		itemCharacteristic4.OldValue = Mathf.RoundToInt(BaseAccuracy * 100f).ToString();
		characteristicsList.Add(itemCharacteristic4);
		ItemCharacteristic itemCharacteristic5 = new ItemCharacteristic();
		itemCharacteristic5.Title = Locale.Instance.Get("UI/Characteristics/FireRate");
		itemCharacteristic5.Value = ((selectedModifier != null) ? num5 : ActualFireRate).ToString("0.000");
		itemCharacteristic5.OldValue = BaseFireRate.ToString("0.000");
		characteristicsList.Add(itemCharacteristic5);
		ItemCharacteristic itemCharacteristic6 = new ItemCharacteristic();
		itemCharacteristic6.Title = Locale.Instance.Get("UI/Characteristics/Recoil");
		itemCharacteristic6.Value = Mathf.RoundToInt(((selectedModifier != null) ? num6 : ActualRecoilFactor) * 100f).ToString();
		itemCharacteristic6.OldValue = Mathf.RoundToInt(BaseRecoil * 100f).ToString();
		characteristicsList.Add(itemCharacteristic6);
		// The row is shown only when the previewed reduction is non-zero. Its OldValue is the
		// currently installed reduction when previewing, and 0% otherwise.
		int num11 = Mathf.RoundToInt((1f - ((selectedModifier != null) ? num2 : ActualShotSoundRange) / BaseShotSoundRange) * 100f);
		if (num11 != 0)
		{
			ItemCharacteristic itemCharacteristic7 = new ItemCharacteristic();
			itemCharacteristic7.Title = Locale.Instance.Get("UI/Characteristics/NoiseReduction");
			itemCharacteristic7.Value = num11 + "%";
			itemCharacteristic7.OldValue = ((selectedModifier != null) ? Mathf.RoundToInt((1f - ActualShotSoundRange / BaseShotSoundRange) * 100f) : 0) + "%";
			characteristicsList.Add(itemCharacteristic7);
		}
	}

	/// <summary>
	/// Rejects a type that is already installed and a modifier whose CompatibleWeaponType differs
	/// from this weapon's type. Both cases log an error and return false without changing anything.
	/// On success a clone is stored, so later changes to the caller's instance do not affect the
	/// weapon.
	/// </summary>
	public bool InstallModifier(WeaponModifierItem modifier)
	{
		if (ModifiersMap.ContainsKey(modifier.ModifierType))
		{
			Debug.LogError("Logic error - can't install modifier of type " + modifier.ModifierType + ", because a modifier of this type is already installed!");
			return false;
		}
		if (modifier.CompatibleWeaponType != WeaponType)
		{
			Debug.LogError("Can't install modifier of type " + modifier.ModifierType + " to weapon of type " + WeaponType + ", because modifier is compatible only with weapons of type " + modifier.CompatibleWeaponType + "!");
			return false;
		}
		WeaponModifierItem weaponModifierItem = (WeaponModifierItem)modifier.Clone();
		ModifiersMap.Add(weaponModifierItem.ModifierType, weaponModifierItem);
		RecalculateCharacteristics();
		return true;
	}

	/// <summary>
	/// Returns the instance that was held in the map, or null with a logged error when nothing of
	/// that type is installed. The Actual values are recalculated after removal.
	/// </summary>
	public WeaponModifierItem RemoveModifier(WeaponModifierItem.Types modifierType)
	{
		WeaponModifierItem modifier = GetModifier(modifierType);
		if (modifier == null)
		{
			Debug.LogError("Logic error - can't remove modifier of type " + modifierType + ", because it is not installed!");
			return null;
		}
		ModifiersMap.Remove(modifierType);
		RecalculateCharacteristics();
		return modifier;
	}

	public void RemoveAllModifiers()
	{
		ModifiersMap.Clear();
		RecalculateCharacteristics();
	}

	public WeaponModifierItem GetModifier(WeaponModifierItem.Types modifierType)
	{
		WeaponModifierItem value = null;
		if (!ModifiersMap.TryGetValue(modifierType, out value))
		{
			return null;
		}
		return value;
	}

	/// <summary>
	/// Starts again from the base values every time, so calling it repeatedly cannot stack
	/// modifiers. Flat bonuses are summed directly. Accuracy, fire rate and recoil percentages are
	/// summed onto 100 before scaling, so +10 and -30 give 80, which is 0.8 times the base.
	/// DamageModifier is 1 plus the summed damage percentages divided by 100.
	/// </summary>
	public void RecalculateCharacteristics()
	{
		ActualRange = BaseRange;
		ActualMagazineSize = BaseMagazineSize;
		ActualShotSoundRange = BaseShotSoundRange;
		ActualShotSoundAgressionPoints = BaseShotSoundAgressionPoints;
		ActualShotSoundMemoryTime = BaseShotSoundMemoryTime;
		DamageModifier = 1f;
		int num = 100;
		int num2 = 100;
		int num3 = 100;
		foreach (KeyValuePair<WeaponModifierItem.Types, WeaponModifierItem> modifiers in ModifiersMap)
		{
			WeaponModifierItem value = modifiers.Value;
			ActualMagazineSize += value.ExtraBulletsCount;
			ActualRange += value.ExtraRange;
			ActualShotSoundRange += value.ExtraShotSoundRange;
			ActualShotSoundAgressionPoints += value.ExtraShotSoundAgressionPoints;
			ActualShotSoundMemoryTime += value.ExtraShotSoundMemoryTime;
			DamageModifier += value.DamageModPercent / 100f;
			num += value.AccuracyModPercent;
			num2 += value.FireRateModPercent;
			num3 += value.RecoilModPercent;
		}
		ActualAccuracyFactor = BaseAccuracy * ((float)num / 100f);
		ActualFireRate = BaseFireRate * ((float)num2 / 100f);
		ActualRecoilFactor = BaseRecoil * ((float)num3 / 100f);
	}

	/// <summary>
	/// The field order here must match Load exactly. After the base data come the version byte and
	/// the type as a byte. Each modifier is written as its key byte followed by its own Save. Rod
	/// data is appended last, and only for fishing rods.
	/// </summary>
	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(innerVersion);
		writer.Write((byte)WeaponType);
		writer.Write(BaseRange);
		writer.Write(BaseMinDamage);
		writer.Write(BaseMaxDamage);
		writer.Write(BaseMagazineSize);
		writer.Write(BaseAccuracy);
		writer.Write(BaseFireRate);
		writer.Write(BaseRecoil);
		writer.Write(BaseShotSoundRange);
		writer.Write(BaseShotSoundAgressionPoints);
		writer.Write(BaseShotSoundMemoryTime);
		writer.Write(MeleeSwingDelay);
		writer.Write(MeleeSwingTime);
		writer.Write(MeleeSwingExtra);
		writer.Write(HeadShotMultiplier);
		writer.Write(DurabilityPerAttack);
		writer.Write(Durability);
		writer.Write(RustFactor);
		writer.Write(ThermalPower);
		writer.Write(SpecialEffectDurabilityCost);
		writer.Write(SpecialEffectRainMultiplier);
		writer.Write(IsRechargeable);
		writer.Write(WeaponPrefabName);
		writer.Write(Calibre);
		writer.Write((byte)SupportedAmmoIDs.Count);
		for (int i = 0; i < SupportedAmmoIDs.Count; i++)
		{
			writer.Write(SupportedAmmoIDs[i]);
		}
		writer.Write((byte)ModifiersMap.Count);
		foreach (KeyValuePair<WeaponModifierItem.Types, WeaponModifierItem> modifiers in ModifiersMap)
		{
			writer.Write((byte)modifiers.Key);
			modifiers.Value.Save(writer);
		}
		writer.Write(BrokeDropListID);
		if (WeaponType == Types.FISHING_ROD)
		{
			RodData.Save(writer);
		}
	}

	/// <summary>
	/// Fields that are missing for older version bytes keep whatever values the instance already
	/// had. SupportedAmmoIDs is cleared first, but ModifiersMap is not, so Load expects an instance
	/// with no modifiers; otherwise Add throws on a repeated type.
	/// </summary>
	public override void Load(BinaryReader reader)
	{
		base.Load(reader);
		byte b = reader.ReadByte();
		WeaponType = (Types)reader.ReadByte();
		BaseRange = reader.ReadSingle();
		BaseMinDamage = reader.ReadSingle();
		BaseMaxDamage = reader.ReadSingle();
		BaseMagazineSize = reader.ReadInt32();
		BaseAccuracy = reader.ReadSingle();
		BaseFireRate = reader.ReadSingle();
		BaseRecoil = reader.ReadSingle();
		BaseShotSoundRange = reader.ReadSingle();
		BaseShotSoundAgressionPoints = reader.ReadSingle();
		BaseShotSoundMemoryTime = reader.ReadSingle();
		if (b >= 2)
		{
			MeleeSwingDelay = reader.ReadSingle();
			MeleeSwingTime = reader.ReadSingle();
			MeleeSwingExtra = reader.ReadSingle();
		}
		HeadShotMultiplier = reader.ReadSingle();
		DurabilityPerAttack = reader.ReadSingle();
		Durability = reader.ReadSingle();
		RustFactor = reader.ReadSingle();
		ThermalPower = reader.ReadSingle();
		SpecialEffectDurabilityCost = reader.ReadSingle();
		if (b >= 3)
		{
			SpecialEffectRainMultiplier = reader.ReadSingle();
		}
		if (b >= 4)
		{
			IsRechargeable = reader.ReadBoolean();
		}
		WeaponPrefabName = reader.ReadString();
		Calibre = reader.ReadString();
		SupportedAmmoIDs.Clear();
		byte b2 = reader.ReadByte();
		for (byte b3 = 0; b3 < b2; b3 = (byte)(b3 + 1))
		{
			int item = reader.ReadInt32();
			SupportedAmmoIDs.Add(item);
		}
		byte b4 = reader.ReadByte();
		for (byte b5 = 0; b5 < b4; b5 = (byte)(b5 + 1))
		{
			// The map key comes from the stream, not from the loaded modifier's own ModifierType.
			// The item Type is set before Load is called on the new modifier.
			WeaponModifierItem.Types key = (WeaponModifierItem.Types)reader.ReadByte();
			WeaponModifierItem weaponModifierItem = ItemsFactory.CreateItem<WeaponModifierItem>();
			weaponModifierItem.Type = Item.Types.WEAPON_MODIFIER;
			weaponModifierItem.Load(reader);
			ModifiersMap.Add(key, weaponModifierItem);
		}
		BrokeDropListID = reader.ReadInt32();
		// Recalculation happens before the rod data is read, because the rod block is the last
		// thing in the stream and does not affect any derived stat.
		RecalculateCharacteristics();
		if (WeaponType == Types.FISHING_ROD)
		{
			RodData = new FishingRodData();
			RodData.Load(reader);
		}
	}
}
