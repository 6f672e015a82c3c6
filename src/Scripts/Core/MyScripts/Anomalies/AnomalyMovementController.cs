/*
 * Moves an anomaly inside a box, either wandering to random points or, if aggressive, chasing
 * whatever its child trigger detector has locked onto. Update calls MoveMe every frame. MoveMe
 * starts the MoveToPosition or Follow coroutine, and the isMoving and isReallyFollowing flags
 * prevent duplicates. Both coroutines advance the position every 0.01 s through CalcNextPosition.
 * CalcNextPosition heads straight at the goal when already facing it, and otherwise moves along a
 * circle whose centre and axis GetRotationCenter chose.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Anomalies
{
	[Serializable]
	public class AnomalyMovementController : CachedMonoBehaviour
	{
		public RandomAnomaly MyAnomaly;
		public float RandomMoveMinSpeed = 0.2f;
		public float RandomMoveMaxSpeed = 1f;
		public float minimumTurnRadius = 0.5f;
		public bool IsAgressive;
		public float AgressionDistance = 10.0f;
		public float MaxAgressiveRotationRadius = 1.0f;
		public Vector3 Center, LowBounds, HighBounds;
		public List<int> NotAffectedMonsters;
		protected Vector3 MovementMod = Vector3.one;
		protected TargetDetector detector;
		private Vector3 prevDirection = Vector3.zero;
		private Vector3 rotationAxis, rotationCenter;
		private Vector3 DesiredPosition;
		private float curSpeed, SpeedStep, desiredSpeed;
		private float sqrMinRadius;
		private float rotSign;
		private float realRadius;
		private bool isMoving;
		private bool isReallyFollowing;
		
		protected bool IsFollowing
		{
			get
			{
				// Following stops automatically during cooldown or when the detector loses its
				// target, which ends the Follow loop.
				return (IsAgressive && !MyAnomaly.OnCooldown && detector != null && detector.CurrentTarget != null);
			}
		}

		protected bool TargetIsNew
		{
			get
			{
				return detector.TargetIsNew;
			}
			set
			{
				detector.TargetIsNew = value;
			}
		}
		
		public void Start()
		{
			// The detector is a trigger sphere of radius AgressionDistance, parented at this
			// object's origin, that picks targets while skipping the monsters in
			// NotAffectedMonsters.
			if(IsAgressive)
			{
				GameObject go = new GameObject(name+"_detector");
				SphereCollider col = go.AddComponent<SphereCollider>();
				col.radius = AgressionDistance;
				col.center = Vector3.zero;
				col.isTrigger = true;
				
				detector = go.AddComponent<TargetDetector>();
				detector.CachedTransform.parent = CachedTransform;
				detector.CachedTransform.localPosition = Vector3.zero;
				detector.CachedTransform.localRotation = Quaternion.identity;
				detector.CachedTransform.localScale = Vector3.one;

				detector.NotAffectedMobs = NotAffectedMonsters;
			}
			
			ReCenter();
		}

		/// <summary>
		/// Resets the flags because coroutines stop when the object is disabled; without this,
		/// MoveMe would never start a new one.
		/// </summary>
		public void OnEnable()
		{
			isMoving = false;
			isReallyFollowing = false;
		}
		
		public void EnemyDied(GameObject go)
		{
			if(detector != null)
			{
				detector.MonsterKilled(go.transform);
			}
		}
		
		public void ReCenter()
		{
			// Half extents of the box. For example, LowBounds (0,0,0) and HighBounds (10,4,10)
			// give (5,2,5); with minimumTurnRadius 0.5, x offsets are then picked from -4.5 to 4.5
			// around Center.
			MovementMod = (HighBounds - LowBounds) * 0.5f;
			sqrMinRadius = minimumTurnRadius * minimumTurnRadius;
		}
		
		public void MoveMe(float? _realTime = null)
		{
			if(!IsFollowing)
			{
				if(!isMoving)
				{
					float safeShiftX, safeShiftY, safeShiftZ;
					safeShiftX = UnityEngine.Random.Range(-MovementMod.x + minimumTurnRadius, MovementMod.x - minimumTurnRadius);
					safeShiftY = UnityEngine.Random.Range(-MovementMod.y + minimumTurnRadius, MovementMod.y - minimumTurnRadius);
					safeShiftZ = UnityEngine.Random.Range(-MovementMod.z + minimumTurnRadius, MovementMod.z - minimumTurnRadius);
						
					DesiredPosition = Center + new Vector3(safeShiftX, safeShiftY, safeShiftZ);
					// sqrMinRadius*4 is (2*minimumTurnRadius)^2, so a point closer than twice the
					// turn radius is skipped and another is rolled next frame.
					if((DesiredPosition - CachedTransform.position).sqrMagnitude > sqrMinRadius * 4)
					{
						StartCoroutine(MoveToPosition());
					}
				}
			}
			else if(IsFollowing && !isReallyFollowing)
			{
				StartCoroutine(Follow());
			}
		}
		
		protected void GetRotationCenter(Vector3 prevPosition, Vector3 newPosition, bool isFollowing = false)
		{
			// On the first call it picks a random horizontal heading and two speeds. SpeedStep
			// covers the speed gap over 10 seconds of delta; for example, 0.3 to 0.8 gives 0.05
			// per second.
			if(prevDirection == Vector3.zero)
			{
				prevDirection = new Vector3(UnityEngine.Random.Range(-1f, 1f), 0, UnityEngine.Random.Range(-1f, 1f)).normalized;
				curSpeed = UnityEngine.Random.Range(RandomMoveMinSpeed, RandomMoveMaxSpeed);
				desiredSpeed = UnityEngine.Random.Range(RandomMoveMinSpeed, RandomMoveMaxSpeed);
				SpeedStep = (desiredSpeed - curSpeed) / 10f;
			}
			
			// The inverse rotation maps the Y axis onto the current heading, so an offset with
			// zero Y ends up perpendicular to the heading and the heading becomes tangent to the
			// circle.
			Quaternion fromZtoDirection = Quaternion.FromToRotation(prevDirection, new Vector3(0f, 1f, 0f));
			Quaternion fromDirectionToZ = Quaternion.Inverse(fromZtoDirection);
			float halfDiskRadius;
			if(!isFollowing)
			{
				// This is a squared length: (distance/2)^2, the largest squared radius that still
				// turns toward the goal.
				halfDiskRadius = (newPosition - prevPosition).sqrMagnitude / 4f;
			}
			else
			{
				halfDiskRadius = MaxAgressiveRotationRadius * MaxAgressiveRotationRadius;
			}
			halfDiskRadius = Mathf.Min(halfDiskRadius, prevPosition.x-LowBounds.x, prevPosition.y-LowBounds.y, prevPosition.z-LowBounds.z, HighBounds.x-prevPosition.x, HighBounds.y-prevPosition.y, HighBounds.z-prevPosition.z);
			halfDiskRadius = Mathf.Max(sqrMinRadius, halfDiskRadius);
			
			// A random squared radius is split into two random squared components, so the centre
			// lies between minimumTurnRadius and the chosen limit from prevPosition, in a random
			// direction in the plane perpendicular to the heading.
			float newRotCenterHypotinusa = UnityEngine.Random.Range(sqrMinRadius, halfDiskRadius);
			float betweenNewRotCenterAndZ = UnityEngine.Random.Range(0, newRotCenterHypotinusa);
			rotationCenter = (fromDirectionToZ * new Vector3(Mathf.Sqrt(betweenNewRotCenterAndZ), 0f, Mathf.Sqrt(newRotCenterHypotinusa - betweenNewRotCenterAndZ))) + prevPosition;
			rotationAxis = Vector3.Cross((newPosition - prevPosition), prevDirection).normalized;
			// Zero tells CalcNextPosition to pick the turning direction again on its next step.
			rotSign = 0;

			realRadius = (prevPosition - rotationCenter).magnitude;
		}
		
		protected IEnumerator MoveToPosition()
		{
			isMoving = true;
			float prevTime = Time.time;
			
			GetRotationCenter(CachedTransform.position, DesiredPosition);
					
			
			yield return new WaitForSeconds(0.01f);
			
			// Ends once the anomaly is within half its size of the goal, or as soon as following
			// begins so Follow can take over.
			while ((DesiredPosition - CachedTransform.position).magnitude > MyAnomaly.mySize/2.0f && !IsFollowing)
			{
				float delta = Time.time - prevTime;
				
				//Try to move only if there is time changes because time saver can change velocity to epsilon depending on magnitude of rotation square radius.
				if(Time.timeScale != 0f)
					CachedTransform.position = CalcNextPosition(CachedTransform.position, DesiredPosition, delta);
				
				prevTime = Time.time;
				yield return new WaitForSeconds(0.01f);
			}
			isMoving = false;
		}
		
		protected IEnumerator Follow()
		{
			isReallyFollowing = true;
			float prevTime = Time.time;
			
			while(IsFollowing)
			{
				// A new target gets a new turning circle; between targets the inner loop steers
				// toward the target's current position.
				if(TargetIsNew)
				{
					//Ignore distance between last point on our circle and new target - it can be near within half of our rotation radius, but it's ok.
					GetRotationCenter(CachedTransform.position, detector.CurrentTarget.position);
				}
				
				TargetIsNew = false;
				yield return new WaitForSeconds(0.01f);
				
				while(IsFollowing && !TargetIsNew)
				{
					float delta = Time.time - prevTime;
					CachedTransform.position = CalcNextPosition(CachedTransform.position, detector.CurrentTarget.position, delta, IsFollowing, TargetIsNew);
					prevTime = Time.time;
					yield return new WaitForSeconds(0.01f);
				}
			}
			
			isReallyFollowing = false;
		}
		
		protected Vector3 CalcNextPosition(Vector3 prevPosition, Vector3 destination, float delta, bool isFollowing = false, bool targetIsNew = true)
		{
			Vector3 directionToDestination = (destination - prevPosition);
			
			float sze = MyAnomaly.mySize;
			
			// Inside half the anomaly's size of the destination the position is left unchanged.
			if(directionToDestination.sqrMagnitude <= sze*sze/4)
			{
				return prevPosition;
			}
			
			// When the current speed has reached the desired one, a new random desired speed is
			// chosen so wandering speed keeps varying.
			if(Mathf.Abs(curSpeed - desiredSpeed) < 0.01f)
			{
				desiredSpeed = UnityEngine.Random.Range(RandomMoveMinSpeed, RandomMoveMaxSpeed);
				SpeedStep = (desiredSpeed - curSpeed) / 10f;
			}
			if(isFollowing)
			{
				curSpeed = RandomMoveMaxSpeed;
			}
			else if(Mathf.Abs(desiredSpeed - curSpeed) > Mathf.Abs(SpeedStep * delta))
			{
				curSpeed += SpeedStep * delta;
			}
			else
			{
				curSpeed += desiredSpeed - curSpeed;
			}
			
			
			float fivePercentWarning = Vector3.Dot(prevDirection, directionToDestination.normalized);
			// Moves straight when the heading is within about 18 degrees of the goal (dot 0.95).
			// While following, it moves straight unless the target just changed, and even then
			// once within about 37 degrees (dot 0.8).
			if((fivePercentWarning >= 0.95f) || (isFollowing && (!targetIsNew || fivePercentWarning >= 0.8f)))
			{
				prevDirection = (destination - prevPosition).normalized;
				prevPosition += (prevDirection * curSpeed * delta);
			}
			else
			{
				Vector3 newPosition;
				if(rotSign == 0)
				{
					newPosition = (Quaternion.AngleAxis((curSpeed * delta) / realRadius, rotationAxis) * (prevPosition - rotationCenter) + rotationCenter);
					if(Vector3.Dot((newPosition - prevPosition), prevDirection) < 0)
					{
						rotSign = -1f;
						newPosition = (Quaternion.AngleAxis((curSpeed * delta * rotSign * 57.29578f) / realRadius, rotationAxis) * (prevPosition - rotationCenter) + rotationCenter);
					}
					else
					{
						rotSign = 1f;
					}
				}
				else
				{
					// Arc length over radius gives radians, and 57.29578 converts that to the
					// degrees AngleAxis takes. For example, speed 1, delta 0.01 and radius 2 give
					// about 0.29 degrees.
					newPosition = (Quaternion.AngleAxis((curSpeed * delta * rotSign * 57.29578f) / realRadius, rotationAxis) * (prevPosition - rotationCenter) + rotationCenter);
				}
				
				prevDirection = (newPosition - prevPosition).normalized;
				prevPosition = newPosition;
			}
			
			return prevPosition;
		}
		
		public void Update()
		{
			MoveMe();

			if(detector != null)
			{
				// Inverts the anomaly's scale on the detector so that, when the parent carries
				// that scale, its trigger radius does not grow or shrink with the anomaly.
				detector.CachedTransform.localScale = new Vector3(1f / MyAnomaly.MyScale.x, 1f / MyAnomaly.MyScale.y, 1f / MyAnomaly.MyScale.z);
			}
		}
	}
}
