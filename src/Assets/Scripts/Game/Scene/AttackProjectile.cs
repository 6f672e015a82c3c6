/*
 * Moves every frame along Direction turned by Inaccuracy until TTL seconds have passed since
 * Start, then is destroyed. Its first trigger contact with anything but Source or itself calls
 * Callback, applies its DebuffsManager to the player or a CharacterDamage, and destroys the
 * projectile.
 */
using System;
using UnityEngine;

/** Projectile of a ranged attack: flies along Direction turned by Inaccuracy and tells Callback what it hit; its DebuffsManager, if any, hits too. */
public class AttackProjectile : CachedMonoBehaviour
{
	public float Speed = 20f;
	public float TTL = 5f;

	[NonSerialized]
	public Vector3 Direction;
	[NonSerialized]
	public Quaternion Inaccuracy = Quaternion.identity;
	[NonSerialized]
	public GameObject Source;
	[NonSerialized]
	public Action<Collider, GameObject> Callback;

	private float deathTime;

	private void Start()
	{
		deathTime = Time.time + TTL;
	}

	private void Update()
	{
		if (Time.time >= deathTime)
		{
			Destroy(CachedGameObject);
			return;
		}
		// Normalizing makes Speed units per second whatever Direction's length: Speed 20 over a
		// 0.05 second frame moves 1 unit.
		CachedTransform.position += (Inaccuracy * Direction).normalized * Speed * Time.deltaTime;
	}

	private void OnTriggerEnter(Collider col)
	{
		GameObject go = col.gameObject;
		if (go == Source || go == CachedGameObject)
		{
			return;
		}
		if (Callback != null)
		{
			Callback(col, Source);
		}
		Debuffs.DebuffsManager debuffs = GetComponent<Debuffs.DebuffsManager>();
		if (debuffs != null)
		{
			// A layer 11 collider takes the player's data; any other object without
			// CharacterDamage gives null and gets no debuffs.
			Debuffs.ISupportDebuffs target = go.layer == 11 ? GameClient.player.PlayerData : (Debuffs.ISupportDebuffs)go.GetComponent<CharacterDamage>();
			if (target != null)
			{
				debuffs.SetDamageSource(Debuffs.DebuffSource.GAMEOBJECT, DeathReason.MONSTER, CachedGameObject);
				debuffs.ProcessAttack(target);
			}
		}
		Destroy(CachedGameObject);
	}
}
