/*
 * Holds a set of float multipliers for combat, survival, protection, medicine and crafting values,
 * each starting at 1.0 so that an untouched factor leaves whatever it scales unchanged. Reset
 * returns every factor to that neutral 1.0, so one instance can be reused and rebuilt from
 * scratch.
 */
using UnityEngine;

public class Boosts
{
	/// <summary>
	/// Factors are plain public fields with no bounds checks, so a value of 0 or a negative value
	/// is stored as given.
	/// </summary>
	public float CraftMasteryFactor = 1.0f;

	public float RangedWeaponDamageFactor = 1.0f;
    public float UnarmedDamageFactor = 1.0f;
	public float WeaponDamageFactor = 1.0f;

	public float MaxHealthFactor = 1.0f;
	public float StaminaFactor = 1.0f;
	public float VitalityFactor = 1.0f;

	public float VirusResistFactor = 1.0f;

	public float BowDamageFactor = 1.0f;

	public float MoraleDecreaseSpeedFactor = 1.0f;
	public float MovementNoiseFactor = 1.0f;

	public float RunningSpedFactor = 1.0f;

	public float RangedWeaponAccuracyFactor = 1.0f;
    public float RangedWeaponRecoilFactor = 1.0f;
	public float StrengthFactor = 1.0f;

	public float PoisonDamageFactor = 1.0f;

	public float AntiRadiationMedicineEfficiencyFactor = 1.0f;
	public float HealingMedicineEfficiencyFactor = 1.0f;

	public float RadiationProtectionFactor = 1.0f;
	public float BioProtectionFactor = 1.0f;
	public float PsiProtectionFactor = 1.0f;
	public float ChemicalProtectionFactor = 1.0f;
	public float ElectricalProtectionFactor = 1.0f;
	public float ThermalProtectionFactor = 1.0f;
    public float CraftSpeedFactor = 1.0f;
	
	/// <summary>
	/// Assigns each field by hand to the same 1.0 its initializer uses, so a newly added factor
	/// must also be added here or it will keep its old value across a reset.
	/// </summary>
	public void Reset()
	{
		CraftMasteryFactor = 1.0f;
		RangedWeaponDamageFactor = 1.0f;
		UnarmedDamageFactor = 1.0f;
		WeaponDamageFactor = 1.0f;
		MaxHealthFactor = 1.0f;
		StaminaFactor = 1.0f;
		VitalityFactor = 1.0f;
		VirusResistFactor = 1.0f;
		BowDamageFactor = 1.0f;
		MoraleDecreaseSpeedFactor = 1.0f;
		MovementNoiseFactor = 1.0f;
		RunningSpedFactor = 1.0f;
		RangedWeaponAccuracyFactor = 1.0f;
        RangedWeaponRecoilFactor = 1.0f;
		StrengthFactor = 1.0f;
		PoisonDamageFactor = 1.0f;
		AntiRadiationMedicineEfficiencyFactor = 1.0f;
		HealingMedicineEfficiencyFactor = 1.0f;
		RadiationProtectionFactor = 1.0f;
		BioProtectionFactor = 1.0f;
		PsiProtectionFactor = 1.0f;
		ChemicalProtectionFactor = 1.0f;
		ElectricalProtectionFactor = 1.0f;
		ThermalProtectionFactor = 1.0f;
		CraftSpeedFactor = 1.0f;
	}
}
