/*
 * Pins a mob to a hold place claimed from AIHolderPlace and attacks the target when it is within
 * range, inside a cone around the transform's up axis, and first hit by a ray. StateStart and Act
 * both keep trying to claim a place until one is found; Die returns it. AttackCallback spaces
 * attacks by animation length plus AttackDelay.
 */
using UnityEngine;
using System;

namespace AIHelpers
{
	[Serializable]
	public class AIHolderProperties
	{
		public bool UseProjectile;
		public float AttackConeAngle = 20.0f;
		public float AttackDistance = 20.0f;
		public float AttackDelay = 2.0f;
		public Vector3 ProjectileOffset = Vector3.zero;
		
		/// <summary>
		/// The sight ray stops at any of these layers; only a first hit on layer 11 counts as
		/// seeing the target.
		/// </summary>
		public LayerMask LayersToProcess = (1 << 10) | (1 << 11) | (1 << 13);
	}
	
	public class AIHolderState: AIState
	{
		AIHolderProperties properties;
		float NextAttack;
		
		bool isSetUp;
		Transform HolderPlace;
		
		AudioClip clip;
		
		public AIHolderState(BetterAI ai, AIHolderProperties properties): base(ai)
		{
			this.properties = properties;
		}
		
		public override AIStateType Type { get { return AIStateType.Holder; } }
		
		public override void InitTransitions()
		{
		}
		
		public override void StateStart()
		{
			HolderPlace = AIHolderPlace.GetHoldPlace(myTransform.position);
			if(HolderPlace != null)
			{
				myTransform.position = HolderPlace.position;
				myTransform.rotation = HolderPlace.rotation;
				
				isSetUp = true;
			}
			else
			{
				isSetUp = false;
			}
		}
		
		/// <summary>
		/// The projectile offset is scaled per axis, then rotated: offset (0,1,0) at scale 2 starts
		/// 2 units along the rotated up axis.
		/// </summary>
		bool CanSeePlayer()
		{
			if(FPSPlayer.IsObserverMode)
				return false;
			
			Vector3 projectileStart = properties.ProjectileOffset;
			projectileStart.x *= myTransform.lossyScale.x;
			projectileStart.y *= myTransform.lossyScale.y;
			projectileStart.z *= myTransform.lossyScale.z;
			projectileStart = myTransform.position + myTransform.rotation * projectileStart;
			
			Vector3 toPlayer = myAI.CurrentTarget.position - projectileStart;
			
			
			// Squared so it can be compared with sqrMagnitude.
			float dist = properties.AttackDistance;
			dist *= dist;
			RaycastHit hit;
			
			if(toPlayer.sqrMagnitude <= dist && Vector3.Angle(myTransform.up, toPlayer) < properties.AttackConeAngle && Physics.Raycast(projectileStart, toPlayer, out hit, properties.AttackDistance, properties.LayersToProcess))
			{
				return hit.collider.gameObject.layer == 11;
			}
			
			return false;
		}
		
		/// <summary>
		/// Start 5, length 1.5, delay 2 allows the next attack at 8.5.
		/// </summary>
		void AttackCallback(float startTime, float len)
		{
			NextAttack = startTime + len + properties.AttackDelay;
		}
		
		public override AIState Act()
		{
			if(!isSetUp)
			{
				HolderPlace = AIHolderPlace.GetHoldPlace(myTransform.position);
				if(HolderPlace != null)
				{
					myTransform.position = HolderPlace.position;
					myTransform.rotation = HolderPlace.rotation;
					
					isSetUp = true;
				}
			}
			else if(Time.time >= NextAttack && CanSeePlayer())
			{
				myAI.State = MobState.Attacking;
				if(properties.UseProjectile)
				{
					
						myAI.StartAttack(0, true, AttackCallback);
				}
				else
				{
						myAI.StartAttack(0, false, AttackCallback);
				}
			}
			
			
			return base.Act();
		}
		
		public void Die()
		{
			if(HolderPlace != null)
			{
				AIHolderPlace.ReturnHoldPlace(HolderPlace); // Free the place
			}
		}

		public override void StateEnd()
		{
			
		}
	}
}
