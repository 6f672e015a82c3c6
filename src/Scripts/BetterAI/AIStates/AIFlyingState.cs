/*
 * Flies a creature through a private state machine. The normal path is Started, TakingOff, Flying;
 * when Agression drops to MinAgression it switches to Landing, then Landed. Die leads to Death,
 * then Landed. Act advances that machine each frame, fires Animator triggers through SetTrigger,
 * and moves the transform directly with ProcessMovement, while ProcessDirectonChange randomizes
 * yaw rate, pitch and speed. The only transition, to Wander, fires once Landed, whether reached by
 * landing, by finishing a death fall, or by dying before takeoff.
 */
using UnityEngine;
using System;


namespace AIHelpers
{
	/// <summary>
	/// Angles are in degrees, times in seconds; Min/Max pairs bound random picks.
	/// </summary>
	[Serializable]
	public class AIFlyingProperties
	{
		public float MinAgression = 10.0f;
		
		public float TakeOffTime = 0.2f;
		public float TakeOffAngle = 80.0f;
		
		public float MinLinearSpeed = 3.0f;
		public float MaxLinearSpeed = 3.0f;
		
		public float MaxRelHeight = 15.0f;
		public float MinRelHeight = 10.0f;
		
		public float MaxAngularSpeed = 2f; 
		
		public float MinDirectionChangeTime = 1f;
		public float MaxDirectionChangeTime = 5f;
		
		public float MinFlapPeriod = 1f;
		public float MaxFlapPeriod = 3f;
		
		public float DeathFallAngle = 60.0f;
		public float DeathFallAngularSpeed = 100.0f;
		public float DeathFallSpeed = 6.0f;
		
		public float MaxLandingDist = 300.0f;
	}
	
	public class AIFlyingState: AIState
	{
		AudioClip clip;

		AIFlyingProperties properites;
		
		/// <summary>
		/// Altitude where the climb began; takeoff ends once the AI rises MinRelHeight above it.
		/// </summary>
		float StartHeight = 5.0f;
		/// <summary>
		/// During TakingOff, a positive value is the time to start climbing; -1 marks that the nose
		/// is already pitched up.
		/// </summary>
		float nextStateChange;
		float currentSpeed;
		float nextDirectionChangeTime;
		/// <summary>
		/// Yaw rate in degrees per second, applied in ProcessMovement when there is no target.
		/// </summary>
		float curDirection;
		
		float nextFlap;
		
		Vector3 TargetLandingPosition = Vector3.zero;
		
		enum FlyingState
		{
			Started,
			TakingOff,
			Flying,
			Landing,
			Landed,
			Death
		}
		
		FlyingState currentState;
		
		public AIFlyingState(BetterAI ai, AIFlyingProperties properties): base(ai)
		{
			properites = properties;
		}
		
		public override AIStateType Type { get { return AIStateType.Flying; } }
		
		public override void InitTransitions()
		{
			int index = myAI.UsedStates.IndexOf(AIStateType.Wander);
			if(index >= 0)
			{
				AIStateTransition tr = new AIStateTransition();
		
				tr.Destination = myAI.possibleStates[index];
				tr.Condition = () =>
				{
					return currentState == FlyingState.Landed;
				};
				transitions.Add(tr);
			}
		}
		
		public override void StateStart()
		{
			currentState = FlyingState.Started;
			
			myAI.State = MobState.Idle;
			myAI.WasJustHit = false;
			myTransform = myAI.CachedTransform;
			
			StartHeight = myTransform.position.y;
		}
		
		/// <summary>
		/// When the timer expires, picks a yaw rate in [-MaxAngularSpeed, MaxAngularSpeed]; with
		/// changeX it also tilts up to 10 degrees around the world X axis and picks a new speed.
		/// </summary>
		void ProcessDirectonChange(bool changeX)
		{
			if(Time.time > nextDirectionChangeTime)
			{
				curDirection = (UnityEngine.Random.value - 0.5f) * 2.0f * properites.MaxAngularSpeed;
				
				if(changeX)
				{
					float y = myTransform.position.y;
					// Sign compares absolute y with the midpoint of the two heights: Min 10, Max
					// 15, y 14 gives 28 - 25 = 3, so +1.
					float sign = Mathf.Sign(2 * y - properites.MinRelHeight - properites.MaxRelHeight);
					
					myTransform.rotation = Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 10.0f) * sign, new Vector3(1,0,0)) * myTransform.rotation;
					currentSpeed = UnityEngine.Random.Range(properites.MinLinearSpeed, properites.MaxLinearSpeed);

				}
				nextDirectionChangeTime = Time.time + UnityEngine.Random.Range(properites.MinDirectionChangeTime, properites.MaxDirectionChangeTime);
			}
		}
		
		/// <summary>
		/// Moves one step of speed times deltaTime along forward; with a target it snaps onto it
		/// and returns true once within one step, avoiding overshoot.
		/// </summary>
		bool ProcessMovement(bool hasTarget)
		{
			float dt = currentSpeed * Time.deltaTime;
			
			if(hasTarget)
			{
				if((myTransform.position - TargetLandingPosition).sqrMagnitude <= dt * dt)
				{
					myTransform.position = TargetLandingPosition;
					return true;
				}
			}
			else
			{
				myTransform.rotation = Quaternion.AngleAxis(curDirection * Time.deltaTime, Vector3.up) * myTransform.rotation;
			}
			
			// eulerAngles.z lies in [0, 360), so this clears any roll beyond 10 degrees either way
			// and keeps small rolls.
			if(Mathf.Abs(myTransform.eulerAngles.z - 180) < 170)
			{
				Vector3 euler = myTransform.eulerAngles;
				euler.z = 0;
				myTransform.eulerAngles = euler;
			}

			myTransform.position += myTransform.rotation * Vector3.forward * dt;

			return false;
		}
		
		/// <summary>
		/// Levels pitch and roll while keeping the heading.
		/// </summary>
		void Stabilize()
		{
			Vector3 euler = myTransform.eulerAngles;
			euler.x = 0;
			euler.z = 0;
			
			myTransform.eulerAngles = euler;
		}
		
		public override AIState Act()
		{
			if(currentState == FlyingState.Landed)
			{
				myAI.SetTrigger("Land", true);
				
				return base.Act();
			}
			myAI.SetTrigger("Land", false);
			// Setting nextDirectionChangeTime to now makes the first ProcessDirectonChange call
			// roll immediately.
			if(currentState == FlyingState.Started)
			{
				myAI.SetTrigger("TakeOff", true);
				nextStateChange = Time.time + properites.TakeOffTime;
				currentState = FlyingState.TakingOff;
				
				nextDirectionChangeTime = Time.time;
				nextFlap = Time.time + properites.MaxFlapPeriod;
			}
			else if(currentState == FlyingState.Death)
			{
				RaycastHit hit;
				// Looks down up to 300 units on layer 10 only; with nothing below, death completes
				// in place.
				if(Physics.Raycast(myTransform.position, Vector3.down, out hit, 300, 1 << 10))
				{
					if((hit.point - myTransform.position).sqrMagnitude < currentSpeed * Time.deltaTime)
					{
						myTransform.position = hit.point;
						CompleteDeath();
					}
					else
					{
						ProcessMovement(false);
					}
				}
				else
				{
					CompleteDeath();
				}
			}
			else if(myAI.Agression <= properites.MinAgression)
			{
				// On the first landing frame, pick a spot within MaxLandingDist and fly at full
				// speed.
				if(currentState != FlyingState.Landing)
				{
					currentState = FlyingState.Landing;
					
					AILandingPlace.GetBestLanding(out TargetLandingPosition, myTransform.position, properites.MaxLandingDist);
					
					if(currentState != FlyingState.Flying)
					{
						myAI.SetTrigger("Fly", true);
					}
					
					currentSpeed = properites.MaxLinearSpeed;
				}
				
				// Re-aims straight at the landing point every frame.
				myTransform.rotation = Quaternion.FromToRotation(Vector3.forward, TargetLandingPosition - myTransform.position);
				
				if(ProcessMovement(true))
				{
					currentState = FlyingState.Landed;
					currentSpeed = 0.0f;
					
					Stabilize();
					
					myAI.SetTrigger("Land", true);
				}
			}
			else
			{
				// Agression rising again aborts landing; the timer is set already expired, so the
				// pitch-up runs on the next check (time 50 gives 49, still positive).
				if(currentState == FlyingState.Landing)
				{
					currentState = FlyingState.TakingOff;
					nextStateChange = Time.time - 1;
				}
				if(currentState == FlyingState.TakingOff)
				{
					if(Time.time > nextStateChange)
					{
						if(nextStateChange > 0)
						{
							StartHeight = myTransform.position.y;
							currentSpeed = properites.MaxLinearSpeed;
							// A negative X rotation in local space raises the nose.
							myTransform.Rotate(-properites.TakeOffAngle, 0, 0);
							
							nextStateChange = -1;
						}
						else if(myTransform.position.y - StartHeight > properites.MinRelHeight)
						{
							currentState = FlyingState.Flying;
							
							Stabilize();
							
							myAI.SetTrigger("Fly", true);
						}
					}
				}
				ProcessDirectonChange(currentState == FlyingState.Flying);
				ProcessMovement(false);
				
				if(Time.time >= nextFlap)
				{
					myAI.SetTrigger("Flap", true);
					nextFlap = Time.time + UnityEngine.Random.Range(properites.MinFlapPeriod, properites.MaxFlapPeriod);
				}
			}
			return base.Act();
		}
		
		Action<bool, float> deathCallback;
		
		/// <summary>
		/// Dying before takeoff completes at once; otherwise the creature falls, spinning, until
		/// CompleteDeath.
		/// </summary>
		public void Die(Action<bool, float> deathCallback)
		{
			if(currentState == FlyingState.Started)
			{
				if(deathCallback != null)
					deathCallback(true, 0);
				currentState = FlyingState.Landed;
				
				return;
			}
			currentState = FlyingState.Death;
			this.deathCallback = deathCallback;
			
			currentSpeed = properites.DeathFallSpeed;

			// currentSpeed was just set, so the random sign applies only when DeathFallSpeed is 0;
			// 6 gives +100 degrees per second.
			curDirection = properites.DeathFallAngularSpeed * Mathf.Sign(currentSpeed == 0 ? UnityEngine.Random.value - 0.5f : currentSpeed);
			
			Vector3 fallingRotation = myTransform.eulerAngles;
			// A positive X angle points the nose down for the fall.
			fallingRotation.x = properites.TakeOffAngle;
			fallingRotation.z = 0;
			myTransform.eulerAngles = fallingRotation;
			
			Rigidbody rigidBody = myAI.GetComponent<Rigidbody>();
			
			if(rigidBody != null)
			{
				// Continuous collision detection keeps the fast-falling body from passing through
				// colliders.
				rigidBody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
				rigidBody.interpolation = RigidbodyInterpolation.Extrapolate;
			}
		}
		
		void CompleteDeath()
		{
			if(deathCallback != null)
				deathCallback(true, 0); 
			// Landed lets the Wander transition fire.
			currentState = FlyingState.Landed;
		}
		
		public override void StateEnd()
		{
			myAI.WasJustHit = false;
		}
	}
}
