using System;
using UnityEngine;

/** A kamikaze mob blows up instead of hitting, and when it dies. */
[Serializable]
public class AIKamikazeControls
{
	// Set from the monster's description (no radius: not a kamikaze)
	[NonSerialized] public float ExplosionRadius;
	[NonSerialized] public float ExplosionDamage;
	[NonSerialized] public Debuffs.DebuffsManager debuffsManager;

	/** True when the mob exploded (or dies to explode) instead of its attack. */
	public bool ProcessAttack(CharacterDamage mob, Vector3 position, bool bDying)
	{
		// A radius of zero or less means a normal attack.
		if (ExplosionRadius <= 0f)
			return false;
		if (!bDying)
		{
			// Its death sets it off
			mob.Die(false);
			return true;
		}
		MineExplosion.ApplyBlast(position, ExplosionRadius, ExplosionDamage, ExplosionDamage, mob.CachedTransform, (1 << 11) | (1 << 13));
		// Debuffs apply only when BetterAI.Start found an explosion debuffs manager on the
		// NPCAttack.
		if (debuffsManager != null)
			debuffsManager.ProcessExplosion(mob.CachedGameObject, mob.CachedGameObject);
		return true;
	}
}
