/*
 * A placed explosive that counts down, damages and pushes objects in a radius, then removes itself
 * after a delay. Init copies settings from its item, and Update drives a three-phase timeline on
 * detonationTime and destructionTime. The phases are arming on the first frame, a labelled
 * countdown, and detonate, which switches to the destruction timer. Save and Load store the
 * settings plus remaining times as offsets from Time.time. Load sets bLoaded so that Start skips
 * re-registering the object with the player.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class DemolitionCharge : CachedMonoBehaviour, IInteractiveEntity
{
	#region statics
	/// <summary>
	/// Raised once per detonation with the charge's ItemID.
	/// </summary>
	public static Action<int> OnDetonation;
	private static byte version = 1;
	#endregion

	#region variables
	private MeshRenderer meshRenderer;

	private string PrefabName = string.Empty;
	private int ItemID = -1;
	/// <summary>
	/// Seconds from the first Update until detonation.
	/// </summary>
	private float ActivationDelay;
	/// <summary>
	/// Seconds between the explosion and destroying the object.
	/// </summary>
	private float DetonationDelay;
	private float ExplosionRadius;
	private float ExplosionDamage;
	/// <summary>
	/// Zero means not yet armed; detonate resets it to zero.
	/// </summary>
	private float detonationTime;
	/// <summary>
	/// Zero until detonate; while positive, Update only waits to destroy the object.
	/// </summary>
	private float destructionTime;
	private float nextDetonationTextNotificationTime;
	
	public LayerMask ExplosionMask = (LayerMask)15873;
	public Transform ExplosionEffect;
	public AudioClip ExplosionSound;
	public List<Transform> DestroyUs = new List<Transform>();
	
	bool bLoaded;
	#endregion
	
	public Vector3 GetPosition()
	{
		return CachedTransform.position;
	}
	
	public float GetInteractionButtonHeightOffset()
	{
		return 0f;
	}
	
	public void Init(DemolitionChargeItem item)
	{
		PrefabName = item.PrefabName;
		ItemID = item.ID;
		ActivationDelay = item.ActivationDelay;
		DetonationDelay = item.DetonationDelay;
		ExplosionRadius = item.ExplosionRadius;
		ExplosionDamage = item.ExplosionDamage;
		
	}
	
	private void Awake()
	{
		meshRenderer = GetComponentInChildren<MeshRenderer>();
	}
	
	private void Start()
	{
		if(!bLoaded)
		{
			GameClient.player.RegisterSpecialObject(CachedGameObject, SpecialObjectType.DemolitionCharge);
			bLoaded = true;
		}
	}
	
	private void Update()
	{
		if(destructionTime > 0)
		{
			if(Time.time >= destructionTime)
			{
				GameClient.player.tasksManager.OnPlayerBlownItem(ItemID);
				Destroy(CachedGameObject);
			}
		}
		else
		{
			// The first frame arms the charge, so the countdown starts when Update first runs, not
			// when Init is called.
			if(detonationTime == 0)
			{
				detonationTime = Time.time + ActivationDelay;
			}
			else if(Time.time >= detonationTime)
			{
				detonate();
			}

			if(detonationTime > 0 && Time.time >= nextDetonationTextNotificationTime)
			{
				// Rounded to the nearest second, so 2.6 seconds left shows "3"; once under 0.5
				// seconds the label stops.
				int time = Mathf.RoundToInt(detonationTime - Time.time);
				if(time >= 1)
				{
					HUD.Instance.Show3DLabel(CachedTransform.position, 
					                         FPSPlayer.Instance.Collision.radius*0.5f,
					                         time.ToString(), 
					                         UIColors.Instance.ExplosiveCountdownColor, 
					                         0.2f);
					nextDetonationTextNotificationTime = Time.time + 1f;
				}
			}
		}
	}
	
	private void detonate()
	{
		Vector3 position = CachedTransform.position;

		if(ExplosionSound != null)
		{
			audio.PlayOneShot(ExplosionSound);
		}
		
		if(ExplosionEffect != null)
		{
			ExplosionEffect.gameObject.SetActive(true);
		}
		
		foreach(Collider col in Physics.OverlapSphere(position, ExplosionRadius, ExplosionMask.value))
		{
			GameObject go = col.gameObject;
			Vector3 dest = go.transform.position;
			
			RaycastHit hitInfo;
			// Damage applies when nothing in the mask blocks the line, or the first thing hit is
			// the target itself.
			if(!Physics.Linecast(position, dest, out hitInfo, (int)ExplosionMask) || hitInfo.collider == col)
			{
				// Flattening to the charge's height makes falloff depend on horizontal distance
				// only.
				dest.y = position.y;
				
				// Linear falloff: with a radius of 10 and a distance of 4, the factor is 0.6, so
				// 100 damage becomes 60; at or past the radius it is 0.
				float distance = 1f - Mathf.Clamp01(Mathf.Sqrt((dest - position).sqrMagnitude) / (float)ExplosionRadius);
				float damage = ExplosionDamage * distance;
				
				bool addForce = true;
				switch(go.layer)
				{
				case (int)Layer.NetworkMonster:
					CharacterDamage enemyDamage = go.GetComponent<CharacterDamage>();
					if (enemyDamage != null) 
					{
						enemyDamage.ApplyDamage(damage, Vector3.zero, CachedTransform, Debuffs.DamageType.PHYSICAL);
						// A monster that took damage gets no physics push; every other hit body
						// with a Rigidbody does.
						addForce = false;
					}
					break;
				case (int)Layer.BreakableObjects:
					BreakableObject breakable = go.GetComponent<BreakableObject>();
					if(breakable != null)
					{
						breakable.ApplyDamage(damage);
					}
					else
					{
						ExplosiveObject explosive = go.GetComponent<ExplosiveObject>();
						if(explosive != null)
						{
							explosive.ApplyDamage(damage);
						}
						else
						{
							MineExplosion mine = go.GetComponent<MineExplosion>();
							if(mine != null)
							{
								mine.ApplyDamage(damage);
							}
						}
					}
					break;
				case (int)Layer.Players:
					FPSPlayer player = go.GetComponent<FPSPlayer>();
					if (player != null) 
					{
						player.ApplyDamage(CachedTransform, damage, Debuffs.DamageType.PHYSICAL, DeathReason.EXPLOSION, false, CharacterDamage.DamageDirection.UNKNOWN_SIDE);
					}
					break;
				}
				
				Rigidbody body = go.rigidbody;
				if(body != null && addForce)
				{
					body.AddExplosionForce(damage, position, ExplosionRadius);
				}
			}
		}
		
		// Hiding the mesh and collider leaves the object alive until destructionTime, so the
		// explosion sound and effect can play out.
		meshRenderer.enabled = false;
		meshRenderer.collider.enabled = false;
		destructionTime = Time.time + DetonationDelay;
		detonationTime = 0;
		
		if(OnDetonation != null)
		{
			OnDetonation(ItemID);
		}
	}

	#region save/load

	public static void Save(BinaryWriter writer, GameObject go)
	{
		writer.Write(version);
		DemolitionCharge charge = go.GetComponent<DemolitionCharge>();
		writer.Write(charge.PrefabName);
		writer.Write(charge.ItemID);
		writer.Write(charge.ActivationDelay);
		writer.Write(charge.DetonationDelay);
		writer.Write(charge.ExplosionRadius);
		writer.Write(charge.ExplosionDamage);
		// Once detonated, the countdown is stored as 0, because Update ignores detonationTime
		// while destructionTime is positive.
		writer.Write((charge.destructionTime > 0) ? 0 : (charge.detonationTime - Time.time));
		// Before detonation this is negative (0 minus the current time), which Load turns back
		// into 0.
		writer.Write(charge.destructionTime - Time.time);
	}

	public static GameObject Load(BinaryReader reader)
	{
		// The field order read here must match Save exactly.
		byte version = reader.ReadByte();
		string prefabName = reader.ReadString();
		GameObject prefabGO = Resources.Load(prefabName) as GameObject;
		// Instantiate runs Awake on the active prefab, so meshRenderer is already set when it is
		// used below.
		GameObject newGO = (GameObject)Instantiate(prefabGO);
		DemolitionCharge charge = newGO.GetComponent<DemolitionCharge>();
		charge.PrefabName = prefabName;
		charge.ItemID = reader.ReadInt32();
		charge.ActivationDelay = reader.ReadSingle();
		charge.DetonationDelay = reader.ReadSingle();
		charge.ExplosionRadius = reader.ReadSingle();
		charge.ExplosionDamage = reader.ReadSingle();
		charge.detonationTime = Time.time + reader.ReadSingle();
		float destructionRemaining = reader.ReadSingle();
		// A negative stored value means "not detonated"; for example, 3 seconds remaining at
		// Time.time 20 becomes 23.
		charge.destructionTime = (destructionRemaining >= 0) ? (Time.time + destructionRemaining) : 0;
		if(charge.destructionTime > 0)
		{
			charge.meshRenderer.enabled = false;
			charge.meshRenderer.collider.enabled = false;
		}
		// Stops Start from registering the object again.
		charge.bLoaded = true;
		
		return charge.CachedGameObject;
	}

	#endregion
}
