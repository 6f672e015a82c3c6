/*
 * Carries out a mob's attacks and plays its incidental sounds. The attack animation's Fire
 * message, or a direct FireDirect call, takes the current target from BetterAI or AI and rolls the
 * damage and an aim error. It then either launches a projectile whose hit callback deals the
 * damage, or applies the damage at once if the aim lands within the target's radius. Ranged shots
 * use up ammo, which Resupply and OnResetSettings refill, and the damage values are set from
 * outside rather than serialized. Step and idle sounds choose their clips through
 * Useful.GetRandomSound.
 */
using System;
using UnityEngine;
using Debuffs;

/** The attacks of a mob (under AI or BetterAI): damage of its melee and ranged hits, its ammunition, its steps and idle sounds. */
public class NPCAttack : CachedMonoBehaviour
{
	public AudioClip[] DirtSteps = new AudioClip[0];
	public AudioSource StepsSoundSource;
	public AudioClip[] IdleSounds = new AudioClip[0];
	public float IdleSoundMinDelay = 5f;
	public float IdleSoundMaxDelay = 15f;
	/** Ranged attacks fire it; without it they hit at once. */
	public AttackProjectile Projectile;
	public Vector3 AttackOffset = Vector3.up;
	public float MeleeReach = 3f;
	public bool HasRangedWeapon;
	/** Shots before the mob must resupply (negative: no limit). */
	public int MaxAmmo = -1;
	public DebuffsManager debuffsManagerExplosion;

	// Set from the monster's description
	[NonSerialized] public float damage;
	[NonSerialized] public float rangedDamage;
	[NonSerialized] public float minDamageDelta;
	[NonSerialized] public float maxDamageDelta;
	/** Aim error, in meters around the target. */
	[NonSerialized] public float inaccuracy;
	[NonSerialized] public float RangedInaccuracy;
	[NonSerialized] public DamageType damageType = DamageType.PHYSICAL;
	[NonSerialized] public DamageType rangedDamageType = DamageType.PHYSICAL;
	[NonSerialized] public float StandaloneBuildDamageMultiplier = 1f;
	[NonSerialized] public bool IsPlayerAttacked;

	private AI ai;
	private BetterAI betterAI;
	private AudioSource audioSource;
	private int ammo;
	private int lastStepIndex = -1;
	private int lastIdleIndex = -1;
	private float nextIdleSoundTime;

	private void Awake()
	{
		ai = GetComponent<AI>();
		betterAI = GetComponent<BetterAI>();
		audioSource = GetComponent<AudioSource>();
		// The mob starts with full ammo. With a negative MaxAmmo, the count is never decremented.
		ammo = MaxAmmo;
	}

	public bool HasEnoughAmmo()
	{
		// Melee-only mobs and mobs with unlimited ammo always have enough.
		return !HasRangedWeapon || MaxAmmo < 0 || ammo > 0;
	}

	public void Resupply()
	{
		ammo = MaxAmmo;
	}

	public void OnResetSettings()
	{
		ammo = MaxAmmo;
		IsPlayerAttacked = false;
	}

	public void PlayStepSound()
	{
		if (StepsSoundSource != null && DirtSteps.Length > 0)
		{
			StepsSoundSource.PlayOneShot(Useful.GetRandomSound(ref DirtSteps, ref lastStepIndex));
		}
	}

	public void IdleSoundTick()
	{
		if (IdleSounds.Length == 0 || audioSource == null || Time.time < nextIdleSoundTime)
		{
			return;
		}
		// The next attempt is scheduled even when a sound is already playing, so a busy source
		// skips this turn instead of retrying every frame.
		nextIdleSoundTime = Time.time + UnityEngine.Random.Range(IdleSoundMinDelay, IdleSoundMaxDelay);
		if (!audioSource.isPlaying)
		{
			audioSource.PlayOneShot(Useful.GetRandomSound(ref IdleSounds, ref lastIdleIndex));
		}
	}

	// Message that AI broadcasts when its attack animation hits
	private void Fire(bool isRanged)
	{
		FireDirect(isRanged, 1f);
	}

	public void FireDirect(bool isRanged, float mod)
	{
		Transform target = getTarget();
		if (target == null)
		{
			return;
		}
		if (isRanged && MaxAmmo >= 0)
		{
			ammo--;
		}
		// For example, with damage 10, minDamageDelta 2, maxDamageDelta 3 and mod 1, the amount
		// falls between 8 and 13. minDamageDelta is subtracted, so it sets the downward spread.
		float amount = ((isRanged ? rangedDamage : damage) + UnityEngine.Random.Range(-minDamageDelta, maxDamageDelta)) * mod;
		DamageType type = isRanged ? rangedDamageType : damageType;
		// The error is a random horizontal offset no larger than the inaccuracy radius.
		Vector2 error = UnityEngine.Random.insideUnitCircle * (isRanged ? RangedInaccuracy : inaccuracy);
		Collider targetCollider = target.GetComponentInChildren<Collider>();
		// Aims at the center of the collider's bounds when the target has a collider, and at its
		// transform position otherwise.
		Vector3 aim = (targetCollider != null ? targetCollider.bounds.center : target.position) + new Vector3(error.x, 0f, error.y);
		Vector3 origin = CachedTransform.position + CachedTransform.rotation * AttackOffset;

		if (isRanged && Projectile != null)
		{
			// The amount and damage type are captured at firing time. The callback then damages
			// whatever collider the projectile reports.
			AttackProjectile projectile = (AttackProjectile)Instantiate(Projectile);
			projectile.CachedTransform.position = origin;
			projectile.Source = CachedGameObject;
			projectile.Direction = aim - origin;
			projectile.Callback = delegate(Collider col, GameObject owner) { applyDamage(col.gameObject, amount, type, true); };
			return;
		}
		// A target without a collider is treated as having a radius of 0.5.
		float radius = targetCollider != null ? targetCollider.bounds.extents.x : 0.5f;
		// A melee hit also needs the target within MeleeReach plus its radius, and both kinds of
		// attack miss when the aim error exceeds that radius. For example, with inaccuracy 1 and
		// radius 0.4, any error longer than 0.4 misses.
		if ((isRanged || (target.position - CachedTransform.position).magnitude <= MeleeReach + radius) && error.magnitude <= radius)
		{
			applyDamage(target.gameObject, amount, type, isRanged);
		}
	}

	private Transform getTarget()
	{
		if (betterAI != null)
		{
			return betterAI.CurrentTarget;
		}
		if (ai != null)
		{
			// AI prefers its rival mob unless the player is marked as attacked, in which case it
			// falls back to ai.target.
			return ai.rivalTarget != null && !IsPlayerAttacked ? ai.rivalTarget.CachedTransform : ai.target;
		}
		return null;
	}

	private void applyDamage(GameObject go, float amount, DamageType type, bool isRanged)
	{
		// Checks for the player first, then for another mob (never this one), then for a building
		// that monsters may destroy; only the first match takes damage.
		FPSPlayer player = go.GetComponent<FPSPlayer>();
		if (player != null)
		{
			player.ApplyDamage(CachedTransform, amount, type, DeathReason.MONSTER, false, CharacterDamage.DamageDirection.UNKNOWN_SIDE, isRanged);
			return;
		}
		CharacterDamage mob = go.GetComponent<CharacterDamage>();
		if (mob != null && go != CachedGameObject)
		{
			mob.ApplyDamage(CachedTransform, amount, type, false, DeathReason.MONSTER, false, isRanged);
			return;
		}
		FarmingController building = go.GetComponent<FarmingController>();
		if (building != null && building.MonstersCanDestroy)
		{
			// Only buildings receive the multiplied amount; the player and mobs take the amount
			// unchanged.
			building.ApplyDamage(amount * StandaloneBuildDamageMultiplier);
		}
	}
}
