/*
 * Goes off once, on its first Update while enabled, or earlier when ApplyDamage reaches it.
 * explode shows the effect, plays the sound and tells the AI about the noise. A coroutine then
 * waits damageDelay, runs ApplyBlast and destroys the object. ExplosiveObject keeps the component
 * disabled and turns it on to set it off. Because ApplyBlast calls ApplyDamage on other charges,
 * explosives and breakables on layer 19, one blast can set off a chain.
 */
using System.Collections;
using UnityEngine;

/** Explosive charge: it goes off as soon as it is enabled (a primed explosive) or when a blast reaches it. */
public class MineExplosion : CachedMonoBehaviour
{
	public float explosionDamage = 100f;
	public float blastRadius = 5f;
	public float blastForce = 10f;
	public float damageDelay;
	public float BlastSoundRange = 50f;
	public float BlastSoundAggressionPoints = 10f;
	public float BlastSoundMemoryTime = 10f;
	public GameObject ExplosionEffect;
	public AudioClip ExplosionSound;
	/// <summary>
	/// Layers the blast reaches. Only layers 11, 13 and 19 take damage; objects on the other layers
	/// are only pushed, and only when they have a rigidbody.
	/// </summary>
	public LayerMask BlastMask = 1 << 0 | 1 << 9 | 1 << 11 | 1 << 12 | 1 << 13 | 1 << 19;

	/// <summary>
	/// ExplosiveObject sets this before Start, so the charge stays where it is and is not moved
	/// onto the terrain.
	/// </summary>
	[System.NonSerialized]
	public bool DisableAlign;

	/// <summary>
	/// Set before anything else in explode, so another hit or the next Update cannot fire the
	/// charge a second time while the delay coroutine runs.
	/// </summary>
	private bool bExploded;

	/** Damages and pushes what is around position, less with the distance. */
	public static void ApplyBlast(Vector3 position, float radius, float damage, float force, Transform source, LayerMask mask)
	{
		Collider[] hits = Physics.OverlapSphere(position, radius, mask.value);
		for (int i = 0; i < hits.Length; i++)
		{
			GameObject go = hits[i].gameObject;
			// Skips the charge's own collider, so it never damages itself.
			if (go == source.gameObject)
				continue;
			Vector3 point = go.transform.position;
			point.y = position.y;
			// Damage is measured at target height and falls linearly to zero at the radius. For
			// example, 100 damage with a radius of 5 gives a target 2 units away 100 * (1 - 0.4) =
			// 60. Clamp01 keeps the result at 0 or more when the target's origin lies beyond the
			// radius.
			float d = damage * (1f - Mathf.Clamp01((point - position).magnitude / radius));
			bool bPush = true;
			switch (go.layer)
			{
				case 13:
					CharacterDamage mob = go.GetComponent<CharacterDamage>();
					if (mob != null)
					{
						mob.ApplyDamage(d, Vector3.zero, source, Debuffs.DamageType.PHYSICAL);
						bPush = false;
					}
					break;
				case 19:
					// Only one component is hit, in this order. A MineExplosion hit this way goes
					// off at once, so charges can set each other off.
					BreakableObject breakable = go.GetComponent<BreakableObject>();
					ExplosiveObject explosive = go.GetComponent<ExplosiveObject>();
					MineExplosion mine = go.GetComponent<MineExplosion>();
					if (breakable != null)
						breakable.ApplyDamage(d);
					else if (explosive != null)
						explosive.ApplyDamage(d);
					else if (mine != null)
						mine.ApplyDamage(d);
					break;
				case 11:
					FPSPlayer player = go.GetComponent<FPSPlayer>();
					if (player != null)
						player.ApplyDamage(source, d, Debuffs.DamageType.PHYSICAL, DeathReason.EXPLOSION, false);
					break;
			}
			Rigidbody body = go.rigidbody;
			if (bPush && body != null)
				body.AddExplosionForce(force, position, radius);
		}
	}

	public void ApplyDamage(float damage)
	{
		if (!bExploded)
			explode();
	}

	private void Start()
	{
		RaycastHit hit;
		// Looks down from 1 unit above the charge, up to 10 units, for terrain (layer 10). If it
		// finds terrain, it sets the charge on the hit point and tilts it to the surface normal.
		if (!DisableAlign && Physics.Raycast(CachedTransform.position + Vector3.up, Vector3.down, out hit, 10f, 1 << 10))
		{
			CachedTransform.position = hit.point;
			CachedTransform.rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
		}
	}

	private void Update()
	{
		if (!bExploded)
			explode();
	}

	private void explode()
	{
		bExploded = true;
		Vector3 position = CachedTransform.position;
		if (ExplosionEffect != null)
		{
			GameObject effect = (GameObject)Instantiate(ExplosionEffect, position, Quaternion.identity);
			effect.transform.parent = G.S.GetObjectParent(effect);
		}
		if (ExplosionSound != null)
			AudioSource.PlayClipAtPoint(ExplosionSound, position);
		AI.OnHeardSound(new HeardSoundData(BlastSoundRange, position, BlastSoundMemoryTime, BlastSoundAggressionPoints, true));
		StartCoroutine(blast(position));
	}

	private IEnumerator blast(Vector3 position)
	{
		if (damageDelay > 0f)
			yield return new WaitForSeconds(damageDelay);
		ApplyBlast(position, blastRadius, explosionDamage, blastForce, CachedTransform, BlastMask);
		// The object is destroyed only after the delayed blast, because destroying it sooner would
		// stop the coroutine.
		Destroy(CachedGameObject);
	}
}
