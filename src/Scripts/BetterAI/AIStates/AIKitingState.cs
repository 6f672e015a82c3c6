/*
 * Makes an AI run from the player. Act picks a destination 20 units out on a random heading around
 * the away-from-player direction, every courseChangeTime seconds. While MoveTowards returns true,
 * the heading arc widens with elapsed time and a new course is picked at once. StateStart widens
 * the vision cones to 180 after saving them, and StateEnd restores the saved values, so the two
 * must stay paired. A runaway returns to Wander or Search; otherwise the AI returns to Search or
 * an attack state.
 */
using UnityEngine;
using System;

namespace AIHelpers
{
	[Serializable]
	public class AIKitingProperties
	{
		public bool IsRunaway;
		public bool RunAwayOnSound;
		public float StartKitingDistance = 7.0f;
		public float StopKitingDistance = 20.0f;
		
		public float StartKitingSqrDistance { get { return StartKitingDistance * StartKitingDistance; }}
		public float StopKitingSqrDistance { get { return StopKitingDistance * StopKitingDistance; }}	
		
		public float MaxRunningTime = 5.0f;
		public float KiteProbability = 100.0f;
		public float KiteAngle = 45.0f;
		public float MaxSpeed = 2.0f;
		public float Acceleration = 4.0f;
		
		public float RunAwayAgression = 7.0f;
	}

	public class AIKitingState: AIState
	{
		AIKitingProperties properties;
		
		float stopRunningTime;
		float AdequateConeMin;
		float AdequateConeMax;
		
		Vector3 MovementDest = Vector3.zero;
		float nextCourseChange;
		/// <summary>
		/// Seconds between destination picks during normal running.
		/// </summary>
		float courseChangeTime = 3;
		
		float curMinKiteAngle;
		float curMaxKiteAngle;
		/// <summary>
		/// Degrees per second that the arc grows while MoveTowards keeps returning true.
		/// </summary>
		float AngleEnlargeSpeed = 40.0f;
		
		float NoRunningTime;
	
		public AIKitingState(BetterAI ai, AIKitingProperties properties) : base(ai)
		{
			this.properties = properties;
		}

		public override AIStateType Type { get { return AIStateType.Kite; } }

		public override void InitTransitions()
		{
			int index;
			if(properties.IsRunaway)
			{
				index = myAI.UsedStates.IndexOf(AIStateType.Wander); // First try to find wander, because most of runaways are animals
				if(index < 0)
					index = myAI.UsedStates.IndexOf(AIStateType.Search);
				if(index >= 0)
				{
					AIStateTransition tr = new AIStateTransition();
					
					tr.Destination = myAI.possibleStates[index];
					tr.Condition = () => 
					{
						// Without RunAwayOnSound, leave after MaxRunningTime once the target was
						// last seen past the stop distance; with it, leave as soon as Agression
						// falls below RunAwayAgression.
						return (!properties.RunAwayOnSound && (Time.time >= stopRunningTime && myAI.VisionProperties.lastSeenSqrDist >= properties.StopKitingSqrDistance)) || (properties.RunAwayOnSound && myAI.Agression < properties.RunAwayAgression);
					};
						
					transitions.Add(tr);
				}
			}
			else
			{
				index = myAI.UsedStates.IndexOf(AIStateType.Search);
				if(index < 0)
				{
					index = myAI.UsedStates.IndexOf(AIStateType.RangedAttack);
					if(index < 0)
						index = myAI.UsedStates.IndexOf(AIStateType.MeleeAttack);
				}
				if(index >= 0)
				{
					AIStateTransition tr = new AIStateTransition();
					
					tr.Destination = myAI.possibleStates[index];
					tr.Condition = () => 
					{
						return Time.time >= stopRunningTime && myAI.VisionProperties.lastSeenSqrDist >= properties.StopKitingSqrDistance;
					};
						
					transitions.Add(tr);
				}
			}
		}

		public override void StateStart()
		{
			stopRunningTime = Time.time + properties.MaxRunningTime;
			AdequateConeMin = myAI.VisionProperties.MinVisionCone;
			AdequateConeMax = myAI.VisionProperties.MaxVisionCone;
			myAI.VisionProperties.MinVisionCone = 180;
			myAI.VisionProperties.MaxVisionCone = 180;
			
			NoRunningTime = 0.0f;
			curMinKiteAngle = 0.0f;
			curMaxKiteAngle = properties.KiteAngle;
		}
		
		public override AIState Act()
		{
			if(nextCourseChange < Time.time)
			{
				Vector3 playerMovement = FPSPlayer.Instance.CachedTransform.position;
				Vector3 aiMovement = myAI.CachedTransform.position;
				playerMovement.y = aiMovement.y;
				
				Vector3 movementOriginal = (aiMovement - playerMovement).normalized;
				
				// The magnitude lies in [curMin, curMax] with a random sign: min 10, max 45, roll
				// -20 gives -30.
				float angle = UnityEngine.Random.Range(curMinKiteAngle - curMaxKiteAngle, curMaxKiteAngle - curMinKiteAngle);
				angle += curMinKiteAngle * Mathf.Sign(angle);
				
				MovementDest = myAI.CachedTransform.position + Quaternion.AngleAxis(angle, Vector3.up) * movementOriginal * 20;
				
				nextCourseChange = Time.time + courseChangeTime;
			}
			
			if(myAI.MoveTowards(MovementDest, properties.Acceleration, properties.MaxSpeed, 2, false, false))
			{
				if(NoRunningTime > 0)
				{
					// NoRunningTime 0.5 gives min 20 and max KiteAngle + 20, capped at 90 and 180.
					float IncreasedValue = NoRunningTime * AngleEnlargeSpeed;
					curMinKiteAngle = Mathf.Min(90, IncreasedValue);
					curMaxKiteAngle = Mathf.Min(180, properties.KiteAngle + IncreasedValue);
				}
				
				// Forces a fresh destination on the next frame.
				nextCourseChange = Time.time - 0.2f;
				
				NoRunningTime += Time.deltaTime;
			}
			else
			{
				// Normal running resets the arc to its starting width.
				NoRunningTime = 0.0f;
				curMinKiteAngle = 0.0f;
				curMaxKiteAngle = properties.KiteAngle;
			}
			
			return base.Act();
		}

		public override void StateEnd()
		{
			myAI.VisionProperties.MinVisionCone = AdequateConeMin;
			myAI.VisionProperties.MaxVisionCone = AdequateConeMax;
		}
	}
}
