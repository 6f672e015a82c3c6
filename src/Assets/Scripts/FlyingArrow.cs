/*
 * Moves a projectile in a straight line once StartArrow has aimed it, and destroys it after
 * FlyTime seconds or on a trigger hit. Update advances it each frame, and OnTriggerEnter passes
 * the other object to ProcessHit. ProcessHit damages a CharacterDamage on layer 13 and destroys
 * the arrow on any layer except 11. Before StartArrow runs, the arrow neither moves nor reacts to
 * hits.
 */
using UnityEngine;

public class FlyingArrow : CachedMonoBehaviour
{ 
	public float Speed = 10.0f;
	public float FlyTime = 10.0f;
	public Vector3 DefaultRotation = Vector3.zero;
	
	private float VanishTime;

	private AmmoItem ammo;

	/// <summary>
	/// Set only by StartArrow. It is kept out of the Inspector and out of serialization.
	/// </summary>
	[System.NonSerialized]
	[HideInInspector]
	public Vector3 Direction = Vector3.zero;
	
	private bool hitProcessed = false;
	
	private bool isStarted = false;

	public void StartArrow(AmmoItem ammo, Vector3 direction)
	{
		isStarted = true;
		VanishTime = Time.time + FlyTime;
		
		Direction = direction;
		CachedTransform.LookAt(CachedTransform.position + Direction);
		// DefaultRotation is applied in local space after LookAt, so a model that is not modelled
		// along forward still points along Direction.
		CachedTransform.rotation = CachedTransform.rotation * Quaternion.Euler(DefaultRotation);
		
		this.ammo = ammo;
		
		hitProcessed = false;
	}

	/// <summary>
	/// Fires along the forward direction of the player's main camera.
	/// </summary>
	public void StartArrow(AmmoItem ammo)
	{
		StartArrow(ammo, FPSPlayer.Instance.mainCamTransform.forward);
	}

	void Awake()
	{
		isStarted = false;
	}

	void Update()
	{
		if (isStarted)
		{
			if (VanishTime <= Time.time)
			{
				Destroy(CachedGameObject);
			}
			else
			{
				CachedTransform.position += Direction * Speed * Time.deltaTime;
			}
		}
	}
	
	public void ProcessHit(GameObject go)
	{
		// Stops a second trigger before the deferred Destroy takes effect from dealing damage or
		// destroying the arrow again.
		if (hitProcessed)
		{
			return;
		}
		
		int colisionLayer = go.layer;
		if (isStarted && ammo != null && colisionLayer == 13) // MOB_COLLIDER
		{
			CharacterDamage enemyScr = go.GetComponent<CharacterDamage>();
			if (enemyScr != null)
			{
				// Damage is a random float between the ammo's MinDamage and MaxDamage, scaled by
				// the player's bow damage factor.
				enemyScr.ApplyDamage(Random.Range(ammo.MinDamage, ammo.MaxDamage) * GameClient.player.PlayerData.Boosts.BowDamageFactor, Direction, FPSPlayer.Instance.CachedTransform, Debuffs.DamageType.PHYSICAL, 0f, true);
			}
		}
		// Hits on layer 11 leave the arrow flying. Any other layer destroys it, including right
		// after a layer 13 hit.
		if (isStarted && colisionLayer != 11)
		{
			Destroy(CachedGameObject);
			hitProcessed = true;
		}
	}

	void OnTriggerEnter(Collider col)
	{
		ProcessHit(col.gameObject);
	}
}
