/*
 * Runs idle behaviour as an inner machine of Standing, Moving, GoingToStuff and DoingStuff,
 * stepped once per Act. Standing waits for NextMoving, then picks a random point or the spawn
 * position, and Moving drives MoveTowards until arrival. Activities from CanDoStuff either start
 * in place or first send the AI to a place of interest. InitTransitions registers at most one
 * aggression-driven exit plus an optional Kite exit, and StateEnd stops a running activity
 * animation.
 */
using UnityEngine;

namespace AIHelpers
{
	[System.Serializable]
	public class AIDoStuffProperties
	{
		/// <summary>
		/// HereAndNow starts the activity where the AI stands. Other types first send it to a
		/// matching place of interest.
		/// </summary>
		public POIType Type = POIType.TheTree;
		public float Weight = 1f;
		public AudioClip StateSound;

		public string AnimStartTrigger = "DoStuff1";
		public string AnimStopTrigger = "Stop";
		public float ActionTime = 3f;
		/// <summary>
		/// Delay range before the next activity, drawn when this activity ends.
		/// </summary>
		public float MinActionDelay = 30f;
		public float MaxActionDelay = 180f;
	}

    [System.Serializable]
    public class AIWanderingProperties
    {
        public AIWanderingState.WanderingVariants Variants = AIWanderingState.WanderingVariants.Wandering;
        public float MovingDelay = 5f;
        public float Acceleration = 1f;
        public float WanderingDistance = 20f;
        public float StoppingDistance = 0.3f;
        public float MovementSpeed = 1f;
		public bool AvoidAnomalies;
		public bool ReturnToSpawnPoint = false;
		public float SpawnPointReturnDelay = 30f;
		public AIDoStuffProperties[] CanDoStuff;
        public bool ShouldAdjustSpeed = true;
    }

	public class AIWanderingState : AIState
	{
		AIWanderingProperties properites;
		WanderingStates curState;
		private float NextMoving;
		private UnityEngine.NavMeshAgent navMeshAgent;
		Vector3 wanderingTargetPos;
		Vector3 spawnPosition;
		/// <summary>
		/// Set at construction. Once it has passed, the next move heads for spawnPosition, and a
		/// trip that ends after that point pushes it ahead again.
		/// </summary>
		float returnTime;
		float prevMovingTime;
		bool canDoStuff;
		AIDoStuffProperties curStuff;
		float NextStuff;
		float StuffEnd;

		public AIWanderingState(BetterAI ai, AIWanderingProperties properties) : base (ai)
		{
			navMeshAgent = ai.navMeshAgent;
			properites = properties;
			spawnPosition = ai.CachedTransform.position;
			returnTime = Time.time + properites.SpawnPointReturnDelay;
		}

		public override AIStateType Type { get { return AIStateType.Wander; } }

		public override void InitTransitions()
		{
			int index = -1;
			// A Flying state replaces every other exit, including Kite, because of the early
			// return.
			index = myAI.UsedStates.IndexOf(AIStateType.Flying);
			if (index >= 0)
			{
				var t = new AIStateTransition
				{
					Destination = myAI.possibleStates[index],
					Condition = () =>
					{
						return myAI.Agression >= myAI.FlyingProperties.MinAgression;
					}
				};
				transitions.Add(t);
				return;
			}

			// Only the first of Unrest, Search, RangedAttack or MeleeAttack that is present gets a
			// transition.
			index = myAI.UsedStates.IndexOf(AIStateType.Unrest);
			if (index >= 0)
			{
				var t = new AIStateTransition();
				t.Destination = myAI.possibleStates[index];
				t.Condition = () =>
				{
					return myAI.Agression >= myAI.UnrestProperties.MinAgression;
				};
				transitions.Add(t);
			}
			else
			{
				index = myAI.UsedStates.IndexOf(AIStateType.Search);
				if (index >= 0)
				{
					var t = new AIStateTransition();
					t.Destination = myAI.possibleStates[index];
					t.Condition = () =>
					{
						return myAI.Agression >= myAI.SearchingProperties.MinAgression && myAI.AgressionProperties.GetTargetPosition().HasValue;
					};
					transitions.Add(t);
				}
				else
				{
					index = myAI.UsedStates.IndexOf(AIStateType.RangedAttack);
					if (index >= 0)
					{
						var t = new AIStateTransition();
						t.Destination = myAI.possibleStates[index];
						t.Condition = () =>
						{
							return myAI.VisionProperties.haveJustSeenHim && myAI.VisionProperties.lastSeenSqrDist <= myAI.RangedAttackingProperties.SqrStateRange;
						};
						transitions.Add(t);
					}
					else
					{
						index = myAI.UsedStates.IndexOf(AIStateType.MeleeAttack);
						if (index >= 0)
						{
							var t = new AIStateTransition();
							t.Destination = myAI.possibleStates[index];
							t.Condition = () =>
							{
								return myAI.VisionProperties.haveJustSeenHim && myAI.VisionProperties.lastSeenSqrDist <= myAI.MeleeAttackingProperties.SqrStateRange;
							};
							transitions.Add(t);
						}
					}
				}
			}
			// Added after the aggression exit, so that exit wins when both conditions hold.
			if (myAI.KitingProperties.IsRunaway)
			{
				index = myAI.UsedStates.IndexOf(AIStateType.Kite);
				if (index >= 0)
				{
					var t = new AIStateTransition();
					t.Destination = myAI.possibleStates[index];
					if (myAI.KitingProperties.RunAwayOnSound)
						t.Condition = () =>
						{
							return myAI.WasJustHit || myAI.Agression >= myAI.KitingProperties.RunAwayAgression;
						};
					else
						t.Condition = () =>
						{
							return myAI.WasJustHit; 
						};
					transitions.Add(t);
				}
			}
		}

		public override void StateStart()
		{
			// With MovingDelay 5, the first move comes between -1 and 5 seconds from now, so it
			// may start on the first Act.
			NextMoving = Time.time + Random.Range(-1f, properites.MovingDelay);
			curState = WanderingStates.Standing;
			myAI.StopMoving();
			myAI.State = MobState.Idle;
			myAI.WasJustHit = false;
			canDoStuff = properites.CanDoStuff != null && properites.CanDoStuff.Length > 0;
			if (canDoStuff)
			{
				// The first entry's MaxActionDelay bounds the initial wait, whichever activity is
				// later picked.
				NextStuff = Time.time + Random.Range(0f, properites.CanDoStuff[0].MaxActionDelay);
			}
		}

		public override AIState Act()
		{

			// New activities are picked only while Standing or Moving.
			if (canDoStuff && curState != WanderingStates.DoingStuff && curState != WanderingStates.GoingToStuff)
			{
				if (NextStuff < Time.time)
				{
					
					curStuff = properites.CanDoStuff[Random.Range(0, properites.CanDoStuff.Length)];
					if (curStuff.Type != POIType.HereAndNow)
					{
						curState = WanderingStates.GoingToStuff;
						var stuff = AIPlaceOfInterest.GetSomePOI(curStuff.Type, myAI.CachedTransform.position, 90000f, 6f);
						// With no matching place, activities stay off until the next StateStart.
						if (stuff == null)
						{
							canDoStuff = false;
							curState = WanderingStates.Standing;
						}
						else
							wanderingTargetPos = stuff.position;
					}
					else
					{
						curState = WanderingStates.DoingStuff;
						myAI.SetTrigger(curStuff.AnimStartTrigger, true);
						if (curStuff.StateSound != null)
							myAI.audioSource.PlayOneShot(curStuff.StateSound);
						StuffEnd = Time.time + curStuff.ActionTime;
					}
				}
			}
			if (curState == WanderingStates.Standing)
			{
				if (properites.Variants != WanderingVariants.Standing)
				{
					if (NextMoving < Time.time)
					{
						if (properites.ReturnToSpawnPoint && Time.time > returnTime)
						{
							wanderingTargetPos = spawnPosition;
							curState = WanderingStates.Moving;
						}
						else
						{
							var res = StartWandering();
							// If StartWandering fails, the AI stays Standing and retries on the
							// next Act, because NextMoving has already passed.
							if (res)
								curState = WanderingStates.Moving;
						}
					}
				}
			}
			else if (curState == WanderingStates.Moving || curState == WanderingStates.GoingToStuff)
			{
				// The last argument is true only when heading to an activity.
				var tmp = myAI.MoveTowards(wanderingTargetPos, properites.Acceleration, properites.MovementSpeed, properites.StoppingDistance, 
					myAI.AdjustSpeed, curState == WanderingStates.GoingToStuff);

				if (tmp || myAI.curRealSqrSpeed < 0.01f && prevMovingTime >= Time.time + 2f)//Just to be sure we don't jam Above-Below in the obstacle
				{
					myAI.StopMoving();
					// Only a real arrival at an activity starts it. Any other stop returns to
					// Standing with a fresh MovingDelay.
					if (tmp && curState == WanderingStates.GoingToStuff)
					{
						curState = WanderingStates.DoingStuff;
						myAI.SetTrigger(curStuff.AnimStartTrigger, true);
						if (curStuff.StateSound != null)
							myAI.audioSource.PlayOneShot(curStuff.StateSound);
						StuffEnd = Time.time + curStuff.ActionTime;
					}
					else
					{
						curState = WanderingStates.Standing;
						NextMoving = Time.time + properites.MovingDelay;
						// With a delay of 30 and a trip ending at time 100, the next return to
						// spawn can happen after 130.
						if (properites.ReturnToSpawnPoint && Time.time > returnTime)
							returnTime = Time.time + properites.SpawnPointReturnDelay;
					}
				}
				else if (myAI.curRealSqrSpeed >= 0.01f)
				{
					// Records the last time the AI was seen moving, for the stall check above.
					prevMovingTime = Time.time;
				}
			}
			else if (curState == WanderingStates.DoingStuff)
			{
				if (StuffEnd <= Time.time)
				{
					curState = WanderingStates.Standing;
					// The next activity time comes from the finished activity's own range, and a
					// NextMoving in the past lets the AI walk off on the next Act.
					NextStuff = Time.time + Random.Range(curStuff.MinActionDelay, curStuff.MaxActionDelay);
					NextMoving = Time.time - 1f;
					myAI.SetTrigger(curStuff.AnimStopTrigger, true);
					curStuff = null;
				}
			}
			return base.Act();
		}

		public bool StartWandering()
		{
			wanderingTargetPos = GetRandomPoint();
			Anomalies.RandomAnomaly anom;
			int i = 0;
			// Re-rolls points that lie within squared distance 2 of an anomaly, at most five
			// times.
			while (properites.AvoidAnomalies && Anomalies.RandomAnomaly.GetNearestAnomalySqrDistance(wanderingTargetPos, 1f, false, out anom) < 2f && i < 5)
			{
				wanderingTargetPos = GetRandomPoint();
				i ++;
			}
			// Returns false once five re-rolls were used, whatever the last point was. Returns
			// true at once when AvoidAnomalies is off.
			return i < 5;
		}

		private Vector3 GetRandomPoint(float distMod = 1f)
		{
			var hit = new UnityEngine.NavMeshHit();
			// Uses the hit from the agent's SamplePathPosition when it reports one. Otherwise
			// falls back to Useful.GetPointUsingRandomAngle with the scaled distance and a 0 to
			// 360 range.
			if (navMeshAgent != null && navMeshAgent.SamplePathPosition(navMeshAgent.walkableMask, properites.WanderingDistance * distMod, out hit))
			{
				return hit.position;
			}
			return Useful.GetPointUsingRandomAngle(myTransform.position, properites.WanderingDistance * distMod, 0f, 360f);
		}

		public override void StateEnd()
		{
			myAI.WasJustHit = false;
			// An interrupted activity gets its stop trigger, so its animation does not keep
			// running.
			if (curState == WanderingStates.DoingStuff)
			{
				myAI.SetTrigger(curStuff.AnimStopTrigger, true);
				curStuff = null;
			}
		}

		private enum WanderingStates
		{
			Standing,
			Moving,
			DoingStuff,
			GoingToStuff
		}

		/// <summary>
		/// Act only checks for Standing, which disables the wandering moves. Patroling and
		/// Wandering behave the same there.
		/// </summary>
		public enum WanderingVariants
		{
			Standing,
			Wandering,
			Patroling
		}
	}
}
