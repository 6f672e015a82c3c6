/*
 * Sets out what a debuff needs from the character it acts on. It can read health and whether the
 * character is the player. It has flags and multipliers that debuffs set and reset. It has calls
 * that deal damage or change max HP, morale and satiation. Coroutine calls let a timed debuff run
 * on the character.
 */
using System.Collections;
using UnityEngine;

namespace Debuffs
{
	/// <summary>
	/// A character that debuffs act on: the player's data or a monster.
	/// </summary>
	public interface ISupportDebuffs
	{
		float HP { get; }
		float MaxHP { get; }
		bool IsPlayer { get; }
		Transform CachedTransform { get; }

		bool IsParalyzed { get; set; }
		bool IsKnockedDown { get; set; }
		bool RadiationBlock { get; set; }
		bool MoraleReductionBlock { get; set; }
		float SlowdownMultiplier { get; set; }
		float StaminaMultiplier { get; set; }
		float StrengthMultiplier { get; set; }
		float VitalityMultiplier { get; set; }
		float WeaponDurabMultiplier { get; set; }
		float ArmorDurabMultiplier { get; set; }
		float MeleeDamageMultiplier { get; set; }
		float AccuracyMultiplier { get; set; }
		float RecoilMultiplier { get; set; }
		float CraftSpeedMultiplier { get; set; }
		float DrunkMultiplier { get; set; }
		float FullResistance { get; set; }
		float OverweightValue { get; set; }
		float SilencerMult { get; set; }
		float BlackoutPower { get; set; }
		float InvisibleMult { get; set; }
		float RadiationMult { get; set; }

		void ApplyDamage(Transform attacker, float damage, DamageType damageType, bool bAttackedByPlayer, DeathReason source,
		                 bool bFromDebuff, bool bRangedAttack, float impulse, Color? painColor = null);
		void ApplyDebuff(BaseDebuff debuffData);
		void AddDamageMod(DamageType type, float mul, bool bRemoveModifier);
		void ChangeMaxHP(float amount, DeathReason source);
		void ChangeMorale(float amount, DeathReason source);
		void ChangeSatiation(float amount, DeathReason source);

		/// <summary>
		/// These match MonoBehaviour's own StartCoroutine(IEnumerator) and StopCoroutine(string),
		/// so a MonoBehaviour implementer already has them.
		/// </summary>
		Coroutine StartCoroutine(IEnumerator routine);
		void StopCoroutine(string methodName);
	}
}
