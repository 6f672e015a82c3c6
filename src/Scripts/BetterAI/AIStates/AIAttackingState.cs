/*
 * Runs an NPC's melee or ranged attack each frame. Act first re-rolls whether to swap to the other
 * attack type or start kiting. It then does one of three things: stands and plays attack
 * animations, triggers a moving attack, or closes in with MoveTowards. AttackCallback and
 * PickUpCallback report animation timing into AttackStart and AttackLength, which Act uses to pace
 * the next swing. The transition lambdas built in InitTransitions read swapAttack and startKiting
 * as Act leaves them. StateEnd stops any running attack and clears the player-attacked flag set in
 * StateStart.
 */
using UnityEngine;
using System;

namespace AIHelpers
{
	public class AIAttackingState: AIState
	{
		AIAttackingProperties properties;
		
		Animator myAnimator;
		
		float AttackStart;
		float AttackLength;

		/// <summary>
		/// Assigned from MoveTowards' result in the approach branch of Act; only while true does
		/// Act attack in place, and AttackCallback only records timing then.
		/// </summary>
		bool isStanding = true;
		/// <summary>
		/// True means no attack sequence is running, so the next standing frame starts an attack at
		/// once instead of waiting for half the previous one.
		/// </summary>
		bool firstAttack = true;
		/// <summary>
		/// Melee re-rolls when the same animation index comes up twice in a row; ranged may repeat.
		/// </summary>
		int prevAttackNum = -1;
		
		bool isRange;
		
		float nextAttackChangeTime; // Used to make attack changes not every frame 
		
		bool swapAttack;
		
		/// <summary>
		/// Each StartAttack decrements this and PickUpCallback sets it to 1, so a ranged attacker
		/// picks up again whenever it reaches 0 (including the first attack, since the field starts
		/// at 0).
		/// </summary>
		int HasStuff;	// -1 - no stuff, 0 - waiting for stuff to take, >= 1 - has stuff
		AIAttackingProperties otherAttack;
		
		bool startKiting;
		
		Transform target;
	
		public AIAttackingState(BetterAI ai, AIAttackingProperties properties, bool isRange) : base(ai)
		{
			this.properties = properties;
			this.isRange = isRange;
		}
		
		public override AIStateType Type { get { return isRange ? AIStateType.RangedAttack : AIStateType.MeleeAttack; } }
		
		/// <summary>
		/// Adds up to three transitions: swap to the other attack state, fall back to Search (or
		/// Wander when Search is unused), and Kite.
		/// </summary>
		public override void InitTransitions()
		{
			int index; 
			if(isRange)
			{
				index = myAI.UsedStates.IndexOf(AIStateType.MeleeAttack);
				otherAttack = myAI.MeleeAttackingProperties;
			}
			else
			{
				index = myAI.UsedStates.IndexOf(AIStateType.RangedAttack);
				otherAttack = myAI.RangedAttackingProperties;
			}
			
			if(index >= 0)
			{
				AIStateTransition tr = new AIStateTransition();
				
				tr.Destination = myAI.possibleStates[index];
				tr.Condition = () => 
				{
					return otherAttack != null && swapAttack;
				};
					
				transitions.Add(tr);
			}
		
			index = myAI.UsedStates.IndexOf(AIStateType.Search);
			if(index < 0)
				index = myAI.UsedStates.IndexOf(AIStateType.Wander);
			
			if(index >= 0)
			{
				AIStateTransition tr = new AIStateTransition();
				
				tr.Destination = myAI.possibleStates[index];
				tr.Condition = () => 
				{
					// Leave when the target is not seen and there is no building target, or when
					// the target is beyond this attack's state range.
					return ((!myAI.VisionProperties.haveJustSeenHim) && myAI.AgressionProperties.currentBuildingTarget == null) || myAI.SqrDistToTarget > properties.SqrStateRange;
				};
					
				transitions.Add(tr);
			}
			
			index = myAI.UsedStates.IndexOf(AIStateType.Kite);
			if(index >= 0)
			{
				AIStateTransition tr = new AIStateTransition();
		
				tr.Destination = myAI.possibleStates[index];
				tr.Condition = () =>
				{
					return startKiting;
				};
				
				transitions.Add(tr);
			}
		}
		
		public override void StateStart()
		{
			myAI.State = MobState.Attacking;
			// Only when already inside attack range at entry, step toward the last seen position,
			// stopping at half the attack range.
			if(myAI.SqrDistToTarget < properties.SqrAttackRange)
			{
				myAI.MoveTowards(myAI.VisionProperties.LastSeenPosition, properties.Acceleration, properties.MovementSpeed, properties.AttackRange * 0.5f, true, true);
			}
			
			myAI.VisionProperties.OnAttackingState();
			
			firstAttack = true;
			nextAttackChangeTime = Time.time + properties.AttackChangeRefreshTime;
			// Probabilities are percentages: 30 gives roughly a 30% chance to swap.
			swapAttack = properties.AttackChangeProbability > UnityEngine.Random.Range(0.0f, 100.0f);
			
			myAI.npcAttack.IsPlayerAttacked = true;
			startKiting = false;
		}
		
		/// <summary>
		/// While moving, an incoming callback stops the running attack so the next standing frame
		/// starts a fresh one.
		/// </summary>
		void AttackCallback(float startTime, float len)
		{
			if(isStanding)
			{
				AttackStart = startTime;
				AttackLength = len;
			}
			else if(!firstAttack)
			{
				myAI.StopAttacking();
				firstAttack = true;
				
			}
		}
		
		/// <summary>
		/// Pickup timing stands in for attack timing, and one projectile is ready.
		/// </summary>
		void PickUpCallback(float startTime, float len)
		{
			AttackStart = startTime;
			AttackLength = len;
			HasStuff = 1;
		}
		
		public override AIState Act()
		{
			float sqrDistToTarget = myAI.SqrDistToTarget;
			
			// A ranged attacker inside the melee attack range swaps immediately, without waiting
			// for the refresh timer.
			swapAttack = isRange && sqrDistToTarget <= otherAttack.SqrAttackRange;
			if(!swapAttack && otherAttack != null)
			{
				// Re-roll swap and kite decisions at most once per AttackChangeRefreshTime.
				if(nextAttackChangeTime <= Time.time)
				{
					startKiting = myAI.VisionProperties.lastSeenSqrDist < myAI.KitingProperties.StartKitingSqrDistance && myAI.KitingProperties.KiteProbability > UnityEngine.Random.Range(0.0f, 100.0f);
					
					nextAttackChangeTime = Time.time + properties.AttackChangeRefreshTime;
						
					if(isRange)
					{
						// Within melee state range the swap chance is 100 minus the melee
						// probability: melee 30 gives about 70%.
						if(sqrDistToTarget <= otherAttack.SqrStateRange)
							swapAttack = otherAttack.AttackChangeProbability < UnityEngine.Random.Range(0.0f, 100.0f);
						else if(sqrDistToTarget <= properties.SqrStateRange)
							swapAttack = properties.AttackChangeProbability > UnityEngine.Random.Range(0.0f, 100.0f);
						else
							swapAttack = false;
					}
					else
					{
						// Melee never swaps inside its own attack range; farther out it rolls its
						// own probability, then the inverse of the ranged one.
						if(sqrDistToTarget <= properties.SqrAttackRange)
							swapAttack = false;
						else if(sqrDistToTarget <= properties.SqrStateRange)
							swapAttack = properties.AttackChangeProbability > UnityEngine.Random.Range(0.0f, 100.0f);
						else if(sqrDistToTarget <= otherAttack.SqrStateRange)
							swapAttack = otherAttack.AttackChangeProbability < UnityEngine.Random.Range(0.0f, 100.0f);
						else
							swapAttack = false;
					}
				}
			}
			
			Transform curTarget = myAI.CurrentTarget;
			Vector3 curTransformPosition = curTarget.position;
			// Flattened height keeps LookAt turning only around the vertical axis.
			curTransformPosition.y = myTransform.position.y;
			
			// True unless the two forward vectors are more than about 107 degrees apart, as when
			// target and AI face each other.
			properties.UseAdditionalDistance = Vector3.Dot(curTarget.forward, myAI.CachedTransform.forward) > -0.3f;
			
			// Starting an attack uses SqrAttackRange; continuing a running sequence uses
			// SqrStopAttackRange instead.
			if(isStanding && (firstAttack && myAI.SqrDistToTarget < properties.SqrAttackRange || !firstAttack && myAI.SqrDistToTarget < properties.SqrStopAttackRange))
			{
				myTransform.LookAt(curTransformPosition);
				if(!firstAttack)
				{
					// The next swing may begin once half the last attack has played: start 10,
					// length 2 allows it after time 11.
					if(AttackStart + AttackLength / 2 < Time.time)
					{
						int newNum = UnityEngine.Random.Range(0, properties.AnimationsAmount);
						if(newNum != prevAttackNum || isRange)
						{
							// Pushed far ahead so no new attack starts until a callback reports
							// real timing.
							AttackStart = Time.time + 1000;
							
							if(isRange && HasStuff == 0)
							{
								myAI.PickUp(PickUpCallback);
							}
							else
							{
								HasStuff--;
								myAI.StartAttack(newNum, isRange, AttackCallback);
							}
							prevAttackNum = newNum;
						}
						else
						{
							// On a repeated melee pick, wait another full attack length: start 10,
							// length 2 retries after time 13.
							AttackStart += AttackLength;
						}
					}
				}
				else
				{
					int newNum = UnityEngine.Random.Range(0, properties.AnimationsAmount);
					
					AttackStart = Time.time + 10000;
					if(isRange && HasStuff == 0)
					{
						myAI.PickUp(PickUpCallback);
					}
					else
					{
						HasStuff--;
						myAI.StartAttack(newNum, isRange, AttackCallback);
					}
					firstAttack = false;
					prevAttackNum = newNum;
				}
				
			}
			else if(!isRange && !isStanding && properties.HasMoveAttack && AttackStart + AttackLength / 2 < Time.time && myAI.SqrDistToTarget < properties.SqrMovingAttackRange && myAI.CheckRotation(curTransformPosition) == 0.0f)
			{
				// Percentage roll, made on every frame that qualifies.
				if(UnityEngine.Random.Range(0.0f, 100.0f) <= properties.MovingAttackProbability)
				{
					if(!firstAttack)
					{
						myAI.StopAttacking();
						firstAttack = true;
					}
					
					myAI.SetMovingAttack(0);
					AttackStart = Time.time + 1000;
					// Both variants target the AI's own position; the old rotation system uses
					// half the attack range and false flags.
					if(myAI.UseOldRotationSystem)
						myAI.MoveTowards(myTransform.position, properties.Acceleration, properties.MovementSpeed, properties.AttackRange * 0.5f, false, false);
					else
						myAI.MoveTowards(myTransform.position, properties.Acceleration, properties.MovementSpeed, properties.AttackRange, true, false);
				}
			}
			else
			{
				if(!firstAttack)
				{
					myAI.StopAttacking();
				}
				
				// Chase the target; the return value decides whether the next frame can attack
				// standing.
				isStanding = myAI.MoveTowards(curTarget.position, properties.Acceleration, properties.MovementSpeed, properties.AttackRange * 0.5f, false, true);
				
				firstAttack = true;
			}
	
			return base.Act();
		}
		
		
		/// <summary>
		/// Stops a running attack so it does not outlive the state.
		/// </summary>
		public override void StateEnd()
		{
			if(!firstAttack)
			{
				myAI.StopAttacking();
			}
			firstAttack = true;
			
			myAI.npcAttack.IsPlayerAttacked = false;
		}
	}
}
