/*
 * Drives an aggressive AI toward the position reported by its aggression tracker, and can teleport
 * once shortly after entering. StateStart arms the teleport timer. Act then either starts the
 * teleport coroutine or steps MoveTowards, telling the tracker when the target is reached. The
 * transitions leave for Unrest or Wander when aggression falls or the target is lost, and go to a
 * single attack state when the target was just seen within range.
 */
using UnityEngine;
using System.Collections;

namespace AIHelpers
{
	[System.Serializable]
	public class AISearchingProperties
	{
		public bool Teleports;
		public SelfDestroyer DisappearPS;
		public SelfDestroyer AppearPS;
		public float MinAgression = 10f;
		public float Acceleration = 1f;
		public float StoppingDistance = 0.3f;
		public float MaxSpeed = 1.3f;
		public float TeleportDelay = 2f;
		public float TeleportTime = 2f;
	}

	public class AISearchingState : AIState
	{
		AISearchingProperties properties;
		public AISearchingState(BetterAI ai, AISearchingProperties properties) : base (ai)
		{
			this.properties = properties;
		}

		public override AIStateType Type { get { return AIStateType.Search; } }

		public override void InitTransitions()
		{
			// Unrest is preferred over Wander. This leave transition is added first, so it wins
			// over the attack check in the same frame.
			int statesIndex = myAI.UsedStates.IndexOf(AIStateType.Unrest);
			if (statesIndex < 0) statesIndex = myAI.UsedStates.IndexOf(AIStateType.Wander);
			if (statesIndex >= 0)
			{
				var t = new AIStateTransition();
				t.Destination = myAI.possibleStates[statesIndex];
				t.Condition = () =>
				{
					return myAI.Agression < properties.MinAgression || !myAI.AgressionProperties.GetTargetPosition().HasValue;
				};
				transitions.Add(t);
			}
			
			// Only one attack transition is added: ranged if present, otherwise melee.
			statesIndex = myAI.UsedStates.IndexOf(AIStateType.RangedAttack);
			if (statesIndex >= 0)
			{
				var t = new AIStateTransition();
				t.Destination = myAI.possibleStates[statesIndex];
				t.Condition = () =>
				{
					return myAI.VisionProperties.haveJustSeenHim && myAI.SqrDistToTarget <= myAI.RangedAttackingProperties.SqrStateRange;
				};
				transitions.Add(t);
			}
			else
			{
				statesIndex = myAI.UsedStates.IndexOf(AIStateType.MeleeAttack);
				if (statesIndex >= 0)
				{
					var t = new AIStateTransition();
					t.Destination = myAI.possibleStates[statesIndex];
					t.Condition = () =>
					{
						return myAI.VisionProperties.haveJustSeenHim && myAI.SqrDistToTarget <= myAI.MeleeAttackingProperties.SqrStateRange;
					};
					transitions.Add(t);
				}
			}
		}

		float tpTime;
		public override void StateStart()
		{
			myAI.Blind.Start();
			// The teleport fires TeleportDelay seconds after entering. With a delay of 2 at time
			// 50, it fires on the first Act after 52.
			tpTime = Time.time + properties.TeleportDelay;
		}


		IEnumerator ProcessTeleport(float delay)
		{
			if (properties.DisappearPS != null)
			{
				var sd = (SelfDestroyer)Object.Instantiate(properties.DisappearPS);
				var trans = sd.transform;
				trans.parent = G.S.GetObjectParent(sd.gameObject);
				trans.position = myTransform.position;
			}
			myAI.CachedGameObject.SetActive(false);
			yield return new WaitForSeconds(delay);
			// If the target is gone, the creature stays inactive.
			if (myTransform != null && myAI != null && myAI.CurrentTarget != null)
			{
				// The point is 1.5 units back from the target along the creature's own facing.
				// Facing +z with the target at z 10, it lands at z 8.5.
				myTransform.position = myAI.CurrentTarget.position - myTransform.forward * 1.5f;
				if (properties != null && properties.AppearPS != null)
				{
					var sd = (SelfDestroyer)Object.Instantiate(properties.AppearPS);
					var trans = sd.transform;
					trans.parent = G.S.GetObjectParent(sd.gameObject);
					trans.position = myTransform.position;
				}
				myAI.CachedGameObject.SetActive(true);
			}
			// A far-future time disarms the teleport until the next StateStart.
			tpTime = Time.time + 10000f;
		}

		public override AIState Act()
		{
			if (properties.Teleports && tpTime < Time.time)
			{
				tpTime = Time.time + 10000f;
				// Run on the player because the creature's object gets deactivated inside the
				// coroutine.
				FPSPlayer.Instance.StartCoroutine(ProcessTeleport(properties.TeleportTime));
			}
			else
			{
				var targetPos = myAI.AgressionProperties.GetTargetPosition();
				if (targetPos.HasValue)
				{
					// The two calls differ only in the fifth argument, which is false under the
					// old rotation system.
					if (myAI.UseOldRotationSystem ? 
						myAI.MoveTowards(targetPos.Value, properties.Acceleration, properties.MaxSpeed, properties.StoppingDistance, false, true) :
						myAI.MoveTowards(targetPos.Value, properties.Acceleration, properties.MaxSpeed, properties.StoppingDistance, true, true))
					{
						//If we have reached the agression target, let the AI forget about it
						myAI.AgressionProperties.DestReached();
					}
				}
			}
			return base.Act();
		}

		public override void StateEnd()
		{
			
		}
	}
}
