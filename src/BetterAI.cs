/*
 * Drives one NPC's AI, movement, animation and sounds, and keeps a static registry of every NPC
 * for world-wide queries. Awake checks for the required components, builds one AIState per entry
 * in UsedStates and registers the NPC in NPCsList; OnDestroy removes it again. Each Update runs
 * aggression and vision, notes animator state changes, and lets the current AIState pick the next
 * state. It then eases the animator Speed and Rotation toward the targets that MoveTowards and
 * RotateTowards set, and measures the real horizontal speed used to detect a stuck NPC. Attacks,
 * pickups, hits and death work through animator triggers plus stored callbacks that DamageEvent
 * and PickEvent later invoke.
 */
using System;
using System.Collections.Generic;
using AIHelpers;
using Pathfinding;
using UnityEngine;

public class BetterAI : CachedMonoBehaviour
{
	/// <summary>
	/// Animator parameter IDs are hashed once. Triggers built from a number, such as "Attack" +
	/// num, are still passed as strings.
	/// </summary>
	private static readonly int StopAttack = Animator.StringToHash("StopAttack");

	private static readonly int Speed = Animator.StringToHash("Speed");

	private static readonly int Rotation = Animator.StringToHash("Rotation");

	private static readonly int PickStuff = Animator.StringToHash("PickStuff");

	private static readonly int Hit = Animator.StringToHash("Hit");

	public bool HasDeathAnim;

	public AnomalyTypes[] AnomalyResistances;

	public float MaxRotationVal = 1f;

	public bool UseOldRotationSystem = true;

	public float RotationSpeed = 1f;

	public bool ShowDebugData;

	public bool UseAStar;

	public bool AllignToSurface;

	/// <summary>
	/// The player is the target unless a building target is set and aggression does not exceed
	/// BuildingsAgression. For example, with a building set and BuildingsAgression 8, Agression 5
	/// picks the building and Agression 9 picks the player.
	/// </summary>
	public Transform CurrentTarget
	{
		get
		{
			if (AgressionProperties.currentBuildingTarget == null || AgressionProperties.Agression > AgressionProperties.BuildingsAgression)
			{
				return FPSPlayer.Instance.CachedTransform;
			}
			return AgressionProperties.currentBuildingTarget.CachedTransform;
		}
	}

	public MobState State
	{
		get
		{
			return mobState;
		}
		set
		{
			// Only a real change runs this block. It moves one count in the static
			// MobStatesCounter from the old state's slot to the new one, then notifies Clicker,
			// Invisible and CharacterDamage. Awake counts the starting state, so the tally stays
			// right only if every change goes through this setter.
			if (mobState != value)
			{
				Clicker.StateChange(mobState, value);
				MobStatesCounter[(int)mobState]--;
				mobState = value;
				MobStatesCounter[(int)mobState]++;
				Invisible.StateChange(myTransform, mobState, isAttacking);
				characterDamage.onStateChange(mobState);
			}
		}
	}

	/// <summary>
	/// This is a read-once flag. It returns true only on the first read after Update saw a new
	/// animator state, then clears itself. DamageEvent therefore fires OnDamageAction at most once
	/// per animator state, even if that state raises several damage events.
	/// </summary>
	public bool animStateChanged
	{
		get
		{
			if (_animStateChanged)
			{
				_animStateChanged = false;
				return true;
			}
			return false;
		}
	}

	public float Agression
	{
		get
		{
			return AgressionProperties.Agression;
		}
	}

	public bool IsRanged
	{
		get
		{
			return isRangeAttacking;
		}
	}

	/// <summary>
	/// The value is squared to avoid a square root, so callers must compare it with squared
	/// thresholds.
	/// </summary>
	public float SqrDistToTarget
	{
		get
		{
			return (CurrentTarget.position - CachedTransform.position).sqrMagnitude;
		}
	}

	/// <summary>
	/// Returns 0 when neither an agent nor a character controller is present.
	/// </summary>
	public float Height
	{
		get
		{
			if (navMeshAgent != null)
			{
				return navMeshAgent.height;
			}
			if (characterController != null)
			{
				return characterController.height;
			}
			return 0f;
		}
	}

	private void Awake()
	{
		UseAStar = false;
		MobStatesCounter[(int)mobState]++;
		myAnimator = GetComponent<Animator>();
		// An NPC whose first used state is Nightmare may lack an Animator; every other NPC is
		// destroyed without one.
		if (myAnimator == null && UsedStates[0] != AIStateType.Nightmare)
		{
			Debug.LogError(base.name + " has no Animator, so he is not an NPC");
			UnityEngine.Object.Destroy(CachedGameObject);
			return;
		}
		if (UsedStates.Count < 1)
		{
			Debug.LogError(base.name + " has no Possible AI States, so he does not exist");
			UnityEngine.Object.Destroy(CachedGameObject);
			return;
		}
		// Flying and Holder NPCs do not need a NavMeshAgent, and Update skips the animator speed
		// and rotation easing for them.
		noNavmeshOrAnimations = UsedStates.Contains(AIStateType.Flying) || UsedStates.Contains(AIStateType.Holder);
		if (UseAStar && !noNavmeshOrAnimations)
		{
			seeker = GetComponent<Seeker>();
			UseAStar = UseAStar && seeker != null;
			if (UseAStar)
			{
				seeker.pathCallback = OnPathComplete;
			}
		}
		if (!UseAStar)
		{
			navMeshAgent = GetComponent<NavMeshAgent>();
			if (navMeshAgent == null && !noNavmeshOrAnimations)
			{
				Debug.LogError(base.name + " has no NavMeshAgent, so he is not an NPC");
				UnityEngine.Object.Destroy(CachedGameObject);
				return;
			}
			if (navMeshAgent != null)
			{
				// The agent only computes the path and steering target. It never moves or turns
				// the transform itself.
				navMeshAgent.updateRotation = false;
				navMeshAgent.updatePosition = false;
			}
		}
		characterDamage = GetComponent<CharacterDamage>();
		if (characterDamage == null)
		{
			Debug.LogError(base.name + " has no character controller, so we will Coup De Grace him for you");
			UnityEngine.Object.Destroy(CachedGameObject);
			return;
		}
		npcAttack = GetComponent<NPCAttack>();
		if (npcAttack == null)
		{
			Debug.LogError(base.name + " has no npcAttack component, so here comes Miss guillotina");
			UnityEngine.Object.Destroy(CachedGameObject);
			return;
		}
		characterController = GetComponent<CharacterController>();
		audioSource = base.audio;
		// Every state is created before any InitTransitions call, so a transition can refer to any
		// state in possibleStates. The first listed state is the one the NPC starts in.
		for (int i = 0; i < UsedStates.Count; i++)
		{
			possibleStates.Add(AIStateFactory.GetStateByType(UsedStates[i], this));
		}
		for (int j = 0; j < possibleStates.Count; j++)
		{
			possibleStates[j].InitTransitions();
		}
		currentState = possibleStates[0];
		myTransform = CachedTransform;
		prevPos = myTransform.position;
		SpecialKick.Init(this);
		AgressionProperties.Init(this);
		VisionProperties.Init(this);
		if (myAnimator != null)
		{
			// Seeding the current animator state keeps the first Update from reporting a change
			// that did not happen.
			curAnimState = myAnimator.GetCurrentAnimatorStateInfo(0).nameHash;
		}
		Clicker.Init(this);
		Blind.Init(this);
		// Only NPCs that pass every check above reach the registry that the static queries scan.
		NPCsList.Add(this);
	}

	public void Start()
	{
		Kamikaze.debuffsManager = npcAttack.debuffsManagerExplosion;
		if (navMeshAgent != null)
		{
			navMeshAgent.enabled = true;
		}
		// A random starting phase keeps NPCs spawned together from stepping in sync.
		stepsTimer = UnityEngine.Random.Range(0f, FootstepsSoundPeriod);
		if (!noNavmeshOrAnimations)
		{
			if (!UseAStar)
			{
				NavMeshHit hit;
				// The search looks within 5 units on every area. With no hit the NPC is destroyed.
				// If the nearest point is more than √0.5 ≈ 0.71 units away, the NPC is moved onto
				// it and lifted 0.3 units.
				bool found = NavMesh.SamplePosition(myTransform.position, out hit, 5f, int.MaxValue);
				if (!found)
				{
					Debug.LogError("Monster spawned somewhere far away: " + base.name);
					UnityEngine.Object.Destroy(CachedGameObject);
				}
				else if ((hit.position - myTransform.position).sqrMagnitude > 0.5f)
				{
					myTransform.position = hit.position + Vector3.up * 0.3f;
				}
			}
			else
			{
				myTransform.position = AstarPath.active.GetNearest(myTransform.position).clampedPosition;
			}
		}
		// The first state starts only after the NPC has been placed, so it sees the final
		// position.
		currentState.StateStart();
	}

	public void Update()
	{
		// A dead NPC skips all AI, and the body is destroyed once BodyStayTime runs out. The
		// countdown starts when PlayDead sets isDead.
		if (isDead)
		{
			BodyStayTime -= Time.deltaTime;
			if (BodyStayTime <= 0f)
			{
				UnityEngine.Object.Destroy(CachedGameObject);
			}
			return;
		}
		// Perception runs before Act, so a state decides with this frame's aggression.
		AgressionProperties.ProcessVision(VisionProperties.CanSeePlayerTarget(), VisionProperties.LastSeenPosition);
		AgressionProperties.ProcessBuildings();
		if (myAnimator != null)
		{
			AnimatorStateInfo currentAnimatorStateInfo = myAnimator.GetCurrentAnimatorStateInfo(0);
			int nameHash = currentAnimatorStateInfo.nameHash;
			if (nameHash != curAnimState)
			{
				// The start time and length are kept for the pickup and damage callbacks, and the
				// flag lets animStateChanged report the change once.
				curAnimState = nameHash;
				_animStateChanged = true;
				curAnimStartTime = Time.time;
				curAnimLength = currentAnimatorStateInfo.length;
			}
		}
		// Act returns the state to run next; returning the same instance means stay. On a switch,
		// the old state ends and the new one starts within this frame.
		AIState nextState = currentState.Act();
		if (nextState != currentState)
		{
			currentState.StateEnd();
			currentState = nextState;
			currentState.StateStart();
		}
		if (myAnimator != null && !noNavmeshOrAnimations)
		{
			// curSpeed moves toward targetSpeed by at most acceleration × deltaTime per frame. For
			// example, going from 0 to 2 with acceleration 4 and deltaTime 0.1 adds 0.4 per frame
			// and takes 5 frames. Gaps of 0.01 or less are left alone.
			float speedDiff = targetSpeed - curSpeed;
			float absSpeedDiff = Mathf.Abs(speedDiff);
			if (absSpeedDiff > 0.01f)
			{
				curSpeed += Mathf.Min(absSpeedDiff, acceleration * Time.deltaTime) * Mathf.Sign(speedDiff);
				myAnimator.SetFloat(Speed, curSpeed);
			}
			// If the target's magnitude is below curRotation's, lastRotation jumps straight to the
			// target. Otherwise it ramps toward the target at RotationSpeed per second without
			// overshooting. For example, target −1, last 0, speed 1 and deltaTime 0.1 give −0.1.
			if (Mathf.Abs(targetRotation) < Mathf.Abs(curRotation))
			{
				lastRotation = targetRotation;
			}
			else if (targetRotation < 0f)
			{
				lastRotation = Mathf.Max(targetRotation, lastRotation - RotationSpeed * Time.deltaTime);
			}
			else
			{
				lastRotation = Mathf.Min(targetRotation, lastRotation + RotationSpeed * Time.deltaTime);
			}
			myAnimator.SetFloat(Rotation, lastRotation);
			// Real speed is sampled at most once per RealSpeedMeasureDelay and counts horizontal
			// movement only. For example, 0.06 units in 0.04 s is 1.5 u/s, stored as 2.25.
			// MoveTowards uses this value for its stuck check and for braking.
			if (Time.time - prevTime > RealSpeedMeasureDelay)
			{
				float elapsed = Time.time - prevTime;
				Vector3 delta = myTransform.position - prevPos;
				delta.y = 0f;
				curRealSqrSpeed = (delta / elapsed).sqrMagnitude;
				prevPos = myTransform.position;
				prevTime = Time.time;
			}
		}
		if (LockTarget)
		{
			// Flattening y keeps LookAt to a yaw-only turn toward the saved destination.
			Vector3 worldPosition = savedDest;
			worldPosition.y = myTransform.position.y;
			myTransform.LookAt(worldPosition);
		}
		SpecialKick.Update();
	}

	public void LateUpdate()
	{
		if (Time.timeScale > 0f && Time.deltaTime > 0f && npcAttack.DirtSteps.Length > 0)
		{
			// A speed above 1 counts as running. Speed is clamped to 1, so the timer grows by at
			// most the multiplier per second. With a period of 2π, walking at full speed (12)
			// steps about every 0.52 s and running (19) about every 0.33 s.
			float multiplier = ((!(curSpeed > 1f)) ? StepSoundWalkMultiplier : StepSoundRunMultiplier);
			float value = Mathf.Clamp01(curSpeed);
			stepsTimer += multiplier * value * Time.deltaTime;
			if (stepsTimer > FootstepsSoundPeriod)
			{
				if ((double)curSpeed > 0.01 || targetSpeed > 0.01f || curRotation > 0.01f)
				{
					// Subtracting the period instead of zeroing it keeps the leftover phase.
					stepsTimer -= FootstepsSoundPeriod;
					npcAttack.PlayStepSound();
				}
			}
		}
		npcAttack.IdleSoundTick();
		// Surface alignment is skipped while an attack is running.
		if (AllignToSurface && !isAttacking)
		{
			AllignRotation();
		}
	}

	private void OnEnable()
	{
		// wasActive is set only in OnDisable, so TakeOff is triggered on re-enable but not on the
		// first enable.
		if (wasActive && currentState.Type == AIStateType.Flying)
		{
			SetTrigger("TakeOff");
		}
	}

	private void OnDisable()
	{
		// Disabling forces Idle, so MobStatesCounter does not keep disabled NPCs in an active
		// state.
		State = MobState.Idle;
		wasActive = true;
	}

	/// <summary>
	/// The sound goes to every registered NPC, including inactive and dead ones.
	/// </summary>
	public static void OnHeardSound(HeardSoundData data)
	{
		for (int i = 0; i < NPCsList.size; i++)
		{
			BetterAI betterAI = NPCsList.buffer[i];
			betterAI.AgressionProperties.HearSound(data);
		}
	}

	public void SpecialKickActive(bool activated, Action callback)
	{
		if (HUD.Instance != null)
		{
			HUD.Instance.OnMobKickStateChange(CachedTransform, activated, callback);
		}
	}

	/// <summary>
	/// Stops at the first match. A mob counts only if it is active, alive, shown, not disposed and
	/// aggressive.
	/// </summary>
	public static bool IsDangerousMobNearPlayer(float maxSquareDistance)
	{
		Vector3 position = FPSPlayer.Instance.CachedTransform.position;
		for (int i = 0; i < NPCsList.size; i++)
		{
			BetterAI betterAI = NPCsList.buffer[i];
			if (!(betterAI.myTransform == null) && betterAI.CachedGameObject.activeSelf && !betterAI.bDead && betterAI.Invisible.ShowStuff && !(betterAI.characterDamage == null) && !betterAI.characterDamage.IsDisposed && betterAI.characterDamage.IsAggressive)
			{
				float sqrMagnitude = (position - betterAI.myTransform.position).sqrMagnitude;
				if (sqrMagnitude <= maxSquareDistance)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Each match is flattened to an x/z offset, rotated by rot and divided by divider. For
	/// example, offset (10,0,20) with identity rot and divider 10 gives (1,2). Results are appended
	/// to rv, which is not cleared here.
	/// </summary>
	public static void GetCloseNPCS(Vector3 position, float sqrDistance, float divider, Quaternion rot, HashSet<int> supportedIdentifiers, bool showDisabled, ref BetterList<Vector2> rv)
	{
		for (int i = 0; i < NPCsList.size; i++)
		{
			BetterAI betterAI = NPCsList.buffer[i];
			if (!(betterAI.myTransform == null) && (showDisabled || (betterAI.CachedGameObject.activeSelf && !betterAI.bDead && betterAI.Invisible.ShowStuff && !(betterAI.characterDamage == null) && !betterAI.characterDamage.IsDisposed)) && supportedIdentifiers.Contains(betterAI.characterDamage.ID))
			{
				Vector3 vector = betterAI.myTransform.position - position;
				vector.y = 0f;
				if (vector.sqrMagnitude <= sqrDistance)
				{
					vector = rot * vector;
					rv.Add(new Vector2(vector.x / divider, vector.z / divider));
				}
			}
		}
	}

	public static BetterAI GetClosestNPC(Vector3 position, float maxSqrDistance)
	{
		BetterAI result = null;
		// Starting one above the limit lets an NPC at exactly maxSqrDistance win even though the
		// test is strict. With a max of 100 the start is 101, so an NPC at 100 is taken.
		float closestSqrDistance = maxSqrDistance + 1f;
		for (int i = 0; i < NPCsList.size; i++)
		{
			BetterAI betterAI = NPCsList.buffer[i];
			if (!(betterAI.myTransform == null) && betterAI.CachedGameObject.activeSelf && !betterAI.bDead && betterAI.Invisible.ShowStuff && (betterAI.characterDamage == null || !betterAI.characterDamage.IsDisposed))
			{
				float sqrMagnitude = (position - betterAI.myTransform.position).sqrMagnitude;
				if (sqrMagnitude < closestSqrDistance)
				{
					closestSqrDistance = sqrMagnitude;
					result = betterAI;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Appends to npcsDataList without clearing it. bIgnoreRanged leaves out NPCs whose last
	/// StartAttack was ranged.
	/// </summary>
	public static void GetNPCSNearPlayer(float maxSquareDistance, bool bIgnoreRanged, ref BetterList<NearbyMobData> npcsDataList)
	{
		Vector3 position = FPSPlayer.Instance.CachedTransform.position;
		for (int i = 0; i < NPCsList.size; i++)
		{
			BetterAI betterAI = NPCsList.buffer[i];
			if (!(betterAI.myTransform == null) && betterAI.CachedGameObject.activeSelf && !betterAI.bDead && betterAI.Invisible.ShowStuff && (!bIgnoreRanged || !betterAI.IsRanged) && (betterAI.characterDamage == null || !betterAI.characterDamage.IsDisposed))
			{
				float sqrMagnitude = (position - betterAI.myTransform.position).sqrMagnitude;
				if (sqrMagnitude <= maxSquareDistance)
				{
					npcsDataList.Add(new NearbyMobData(betterAI.myTransform, betterAI.State, sqrMagnitude, betterAI.VisionProperties.eyeHeight));
				}
			}
		}
	}

	/// <summary>
	/// Distances are measured from the player's mid-height. Within 5 units (25 squared) the
	/// visibility check is skipped; farther away, IsVisibleByPlayer must pass. The linecast to the
	/// candidate's body centre must hit nothing in the mask. With no candidate, the result is null
	/// with a distance of 0.
	/// </summary>
	public static BetterAI GetClosestToPlayerVisibleNPC(float maxDistance, out float closestNPCSquareDistance)
	{
		Vector3 position = FPSPlayer.Instance.CachedTransform.position;
		float halfHeight = FPSPlayer.Instance.Collision.height * 0.5f;
		float maxSqrDistance = maxDistance * maxDistance;
		position += Vector3.up * halfHeight;
		LayerMask layerMask = 1610617856;
		BetterAI closest = null;
		float closestSqrDistance = 0f;
		for (int i = 0; i < NPCsList.size; i++)
		{
			BetterAI candidate = NPCsList.buffer[i];
			if (candidate.myTransform == null || !candidate.CachedGameObject.activeSelf || candidate.bDead || !candidate.Invisible.ShowStuff || (candidate.characterDamage != null && candidate.characterDamage.IsDisposed))
			{
				continue;
			}
			float sqrMagnitude = (position - candidate.myTransform.position).sqrMagnitude;
			if (sqrMagnitude > maxSqrDistance || (sqrMagnitude >= 25f && !candidate.characterDamage.IsVisibleByPlayer()))
			{
				continue;
			}
			RaycastHit hitInfo;
			Vector3 end = candidate.myTransform.position + ((candidate.characterController == null) ? Vector3.zero : candidate.myTransform.up * (candidate.characterController.height * 0.5f + candidate.characterController.center.y));
			if (!Physics.Linecast(position, end, out hitInfo, layerMask.value))
			{
				if (closest == null || sqrMagnitude < closestSqrDistance)
				{
					closestSqrDistance = sqrMagnitude;
					closest = candidate;
				}
			}
		}
		closestNPCSquareDistance = closestSqrDistance;
		return closest;
	}

	/// <summary>
	/// Appends world positions. showDisabled also includes inactive, dead or hidden NPCs.
	/// </summary>
	public static void GetMiniMapNPCPositions(ref BetterList<Vector3> positionsList, bool showDisabled)
	{
		for (int i = 0; i < NPCsList.size; i++)
		{
			BetterAI betterAI = NPCsList.buffer[i];
			if (!(betterAI.myTransform == null) && (showDisabled || (betterAI.CachedGameObject.activeSelf && !betterAI.bDead && betterAI.Invisible.ShowStuff && !(betterAI.characterDamage == null) && !betterAI.characterDamage.IsDisposed)))
			{
				positionsList.Add(betterAI.myTransform.position);
			}
		}
	}

	/// <summary>
	/// NPCs strictly closer than dist to myPos share the aggression aimed at position. Excluded are
	/// the NPC standing exactly at myPos, disposed NPCs and the spawner's triggerable objects. The
	/// same arguments are then passed on to AI.SplitAgression.
	/// </summary>
	public static void SplitAgression(float initAmount, float dist, Vector3 myPos, Vector3 position)
	{
		float sqrDist = dist * dist;
		Vector3 origin = myPos;
		for (int i = 0; i < NPCsList.size; i++)
		{
			BetterAI betterAI = NPCsList.buffer[i];
			if (!(betterAI == null) && !(betterAI.myTransform == null) && betterAI.myTransform.position != myPos && (betterAI.characterDamage == null || !betterAI.characterDamage.IsDisposed) && !MasterSpawner.S.AllTriggerableObjects.Contains(betterAI.CachedGameObject))
			{
				Vector3 offset = betterAI.myTransform.position - origin;
				float sqrMagnitude = offset.sqrMagnitude;
				if (!(sqrMagnitude >= sqrDist))
				{
					betterAI.AgressionProperties.GetSplittedAgression(initAmount, position);
				}
			}
		}
		AI.SplitAgression(initAmount, dist, myPos, position);
	}

	/// <summary>
	/// Unlike the queries above, this does not check Invisible.ShowStuff, so hidden mobs are
	/// included.
	/// </summary>
	public static void ForeachActiveMob(Action<BetterAI> action)
	{
		for (int i = 0; i < NPCsList.size; i++)
		{
			BetterAI betterAI = NPCsList.buffer[i];
			if (!(betterAI.myTransform == null) && betterAI.CachedGameObject.activeSelf && !betterAI.bDead && (betterAI.characterDamage == null || !betterAI.characterDamage.IsDisposed))
			{
				action(betterAI);
			}
		}
	}

	public bool IsResistantToAnomaly(AnomalyTypes anomalyType)
	{
		for (int i = 0; i < AnomalyResistances.Length; i++)
		{
			AnomalyTypes anomalyTypes = AnomalyResistances[i];
			if (anomalyTypes == anomalyType)
			{
				return true;
			}
		}
		return false;
	}

	private void SetSpeed(float speed)
	{
		targetSpeed = speed;
	}

	/// <summary>
	/// Atan2 on x and z gives yaw in degrees (57.29578 converts from radians), and DeltaAngle
	/// returns the signed shortest turn between −180 and 180. For example, facing +z with the
	/// target at (1,0,1) gives +45. Within ±3° it returns 0, which callers treat as already facing.
	/// </summary>
	public float CheckRotation(Vector3 position)
	{
		Vector3 vector = position - myTransform.position;
		float targetAngle = Mathf.Atan2(vector.x, vector.z) * 57.29578f;
		float forwardAngle = Mathf.Atan2(myTransform.forward.x, myTransform.forward.z) * 57.29578f;
		float diff = Mathf.DeltaAngle(forwardAngle, targetAngle);
		LastDiff = diff;
		if (Mathf.Abs(diff) <= 3f)
		{
			return 0f;
		}
		return diff;
	}

	private void SetRotation(float trg)
	{
		targetRotation = trg;
	}

	/// <summary>
	/// Returns a speed factor from 0 to 1. When facing, it snaps with LookAt and returns 1. The old
	/// system sets rotation to ±1 and the factor falls linearly to 0 at 40°, so 20° gives 0.5. The
	/// new system scales rotation by angle × MaxRotationVal / 180 and the factor is cos(angle), so
	/// 60° gives 0.5 and 90° or more gives 0.
	/// </summary>
	public float RotateTowards(Vector3 position, float sqrDist)
	{
		float angle = CheckRotation(position);
		if (angle == 0f)
		{
			myAnimator.SetFloat(Rotation, 0f);
			myTransform.LookAt(position);
			lastRotation = 0f;
			return 1f;
		}
		float rotation = 0f;
		rotation = ((!UseOldRotationSystem) ? (angle * MaxRotationVal / 180f) : Mathf.Sign(angle));
		targetRotation = rotation;
		if (UseOldRotationSystem)
		{
			if (Mathf.Abs(angle) > 40f)
			{
				return 0f;
			}
			return 1f - Mathf.Abs(angle) / 40f;
		}
		return Mathf.Clamp01(Mathf.Cos(angle * ((float)Math.PI / 180f)));
	}

	/// <summary>
	/// A new path resets the waypoint index to its start.
	/// </summary>
	public void OnPathComplete(Path p)
	{
		curPath = p;
		curPoint = 0;
	}

	private void AllignRotation()
	{
		RaycastHit hitInfo;
		Vector3 origin = myTransform.position;
		LayerMask layerMask = 5120;
		origin.y += 0.1f;
		// Casts down from 0.1 units above the feet, for up to 10 units. The slerp closes 8 ×
		// deltaTime of the gap to the ground normal each frame.
		if (Physics.Raycast(origin, -Vector3.up, out hitInfo, 10f, layerMask.value))
		{
			myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.FromToRotation(myTransform.up, hitInfo.normal) * myTransform.rotation, 8f * Time.deltaTime);
		}
	}

	/// <summary>
	/// Only horizontal distance is compared.
	/// </summary>
	private bool IsDestReached(Vector3 pos, float stoppingDistance)
	{
		Vector3 vector = CachedTransform.position - pos;
		vector.y = 0f;
		return vector.sqrMagnitude <= stoppingDistance * stoppingDistance;
	}

	/// <summary>
	/// Meant to be called every frame. It returns true once the NPC has arrived and, if
	/// rotationMatters, is facing the destination, or once it has been stuck too long. Paths are
	/// re-requested only when the destination differs from savedDest, and each new destination gets
	/// a 0.5 s grace period before the stuck check.
	/// </summary>
	public bool MoveTowards(Vector3 position, float acceleration, float maxSpeed, float stoppingDistance, bool adjustSpeed, bool rotationMatters = true)
	{
		this.acceleration = acceleration;
		bool canStop = true;
		LockTarget = false;
		if (position != savedDest)
		{
			if (!UseAStar)
			{
				navMeshAgent.stoppingDistance = stoppingDistance;
				navMeshAgent.SetDestination(position);
			}
			else
			{
				seeker.StartPath(CachedTransform.position, position);
			}
			savedDest = position;
			movementStart = Time.time + 0.5f;
			movementStop = 0f;
		}
		if (movementStart < Time.time)
		{
			// After the grace period, a real squared speed below 0.1 (about 0.32 u/s) arms a timer
			// of UnstuckCheckDelay. If the NPC is still that slow when the timer expires, it stops
			// and reports success. Any faster movement pushes the grace window forward again.
			if (curRealSqrSpeed < 0.1f)
			{
				if (movementStop < movementStart)
				{
					movementStop = Time.time + UnstuckCheckDelay;
				}
				else if (Time.time > movementStop)
				{
					SetSpeed(0f);
					SetRotation(0f);
					movementStart = 0f;
					movementStop = 0f;
					curRotation = 0f;
					targetRotation = 0f;
					return true;
				}
			}
			else
			{
				movementStart = Time.time + 0.5f;
			}
		}
		Vector3 steeringTarget = position;
		int pointsCount = 0;
		if (!UseAStar)
		{
			// Once the path is no longer pending, its last corner replaces the requested point.
			// Arrival is then measured against the reachable end.
			pointsCount = navMeshAgent.path.corners.Length;
			if (pointsCount > 0 && !navMeshAgent.pathPending)
			{
				position = navMeshAgent.path.corners[pointsCount - 1];
			}
			steeringTarget = navMeshAgent.steeringTarget;
		}
		else
		{
			if (curPath == null)
			{
				return false;
			}
			List<Vector3> vectorPath = curPath.vectorPath;
			pointsCount = vectorPath.Count;
			if (pointsCount >= 0 && curPoint < pointsCount)
			{
				position = vectorPath[pointsCount - 1];
				steeringTarget = vectorPath[curPoint];
				// Intermediate waypoints count as reached at 1.5× the stopping distance, so the
				// NPC cuts corners. The loop skips every waypoint already within reach, and if all
				// are reached it steers at the final point.
				bool reached = IsDestReached(steeringTarget, (curPoint != pointsCount - 1) ? (stoppingDistance * 1.5f) : stoppingDistance);
				while (reached && curPoint < pointsCount)
				{
					curPoint++;
					if (curPoint < pointsCount)
					{
						steeringTarget = vectorPath[curPoint];
						reached = IsDestReached(steeringTarget, (curPoint != pointsCount - 1) ? (stoppingDistance * 1.5f) : stoppingDistance);
					}
				}
				if (reached)
				{
					steeringTarget = position;
				}
			}
		}
		float stopDistance = stoppingDistance;
		if (adjustSpeed && steeringTarget == position)
		{
			// On the final leg, braking distance is added: real speed × curSpeed / (2 ×
			// acceleration). For example, real speed 2 (4 squared), curSpeed 2 and acceleration 4
			// add 0.5.
			stopDistance += Mathf.Sqrt(curRealSqrSpeed) * curSpeed / (2f * acceleration);
		}
		Vector3 offset = position - myTransform.position;
		offset.y = 0f;
		float sqrMagnitude = offset.sqrMagnitude;
		// On the navmesh the NPC has arrived if there are no corners, or if it is within
		// stopDistance and the steering target lies within stoppingDistance of the end on both x
		// and z. With A* it needs no points, or the last waypoint plus being in range.
		bool arrived = (!UseAStar && (pointsCount == 0 || (sqrMagnitude < stopDistance * stopDistance && Mathf.Abs(steeringTarget.x - position.x) < stoppingDistance && Mathf.Abs(steeringTarget.z - position.z) < stoppingDistance))) || (UseAStar && (pointsCount == 0 || (curPoint >= pointsCount - 1 && sqrMagnitude < stopDistance * stopDistance)));
		// Flattening the steering target to the NPC's own height keeps the turn horizontal.
		steeringTarget.y = myTransform.position.y;
		if (canStop && arrived)
		{
			if (!adjustSpeed)
			{
				curSpeed = 0f;
				myAnimator.SetFloat(Speed, 0f);
			}
			SetSpeed(0f);
			RotateTowards(steeringTarget, sqrMagnitude);
			if (!rotationMatters || CheckRotation(position) == 0f)
			{
				LockTarget = !UseOldRotationSystem;
				// Clearing savedDest makes the next call re-plan, even to the same point.
				savedDest = Vector3.zero;
				curRotation = 0f;
				targetRotation = 0f;
				return true;
			}
			return false;
		}
		if (UseOldRotationSystem)
		{
			// The old system also ramps speed down near the stop point. For example, stopDistance
			// 2 and sqrMagnitude 3 give a factor of 0.5.
			SetSpeed(RotateTowards(steeringTarget, sqrMagnitude) * maxSpeed * Mathf.Clamp01((sqrMagnitude - stopDistance) / stopDistance));
		}
		else
		{
			SetSpeed(RotateTowards(steeringTarget, sqrMagnitude) * maxSpeed);
		}
		return false;
	}

	/// <summary>
	/// The callback is stored for DamageEvent. StopAttack is cleared before the trigger fires, and
	/// Invisible is told the NPC is now attacking.
	/// </summary>
	public void StartAttack(int num, bool isRangedAttack, Action<float, float> callback)
	{
		isAttacking = true;
		OnDamageAction = callback;
		LockTarget = !UseOldRotationSystem;
		isRangeAttacking = isRangedAttack;
		myAnimator.SetBool(StopAttack, false);
		if (!isRangedAttack)
		{
			myAnimator.SetTrigger("Attack" + num);
		}
		else
		{
			myAnimator.SetTrigger("RangedAttack" + num);
		}
		Invisible.StateChange(myTransform, mobState, isAttacking);
	}

	public void SetTrigger(string triggerName, bool val = true)
	{
		// A false value sets a bool parameter of that name to false rather than firing a trigger.
		if (val)
		{
			myAnimator.SetTrigger(triggerName);
		}
		else
		{
			myAnimator.SetBool(triggerName, val);
		}
	}

	public void SetMovingAttack(int num)
	{
		myAnimator.SetTrigger("MovingAttack" + num);
	}

	public void PickUp(Action<float, float> callback)
	{
		pickupCallback = callback;
		myAnimator.SetTrigger(PickStuff);
	}

	public void PickEvent()
	{
		// The callback receives the start time and length of the current animator state, as
		// recorded in Update.
		if (pickupCallback != null)
		{
			pickupCallback(curAnimStartTime, curAnimLength);
		}
	}

	public void DamageEvent(float mod)
	{
		// Damage applies only in the Attacking state. When Kamikaze.ProcessAttack returns true,
		// the normal damage path is skipped. Outside Attacking, the event ends the attack instead.
		if (State == MobState.Attacking)
		{
			if (!Kamikaze.ProcessAttack(characterDamage, CachedTransform.position + Vector3.up * VisionProperties.eyeHeight / 2f, false))
			{
				SpecialKick.ProcessAttack();
				if (animStateChanged && OnDamageAction != null)
				{
					OnDamageAction(curAnimStartTime, curAnimLength);
				}
				npcAttack.FireDirect(isRangeAttacking, mod);
			}
		}
		else
		{
			StopAttacking();
		}
	}

	public void StopAttacking()
	{
		myAnimator.SetTrigger(StopAttack);
		isAttacking = false;
		Invisible.StateChange(myTransform, mobState, isAttacking);
	}

	public void ProcessHit(Transform trans, bool bAttackedByPlayer)
	{
		// A null attacker always plays the hit animation. Otherwise HitAnimationChance is a
		// percentage, so the default 30 plays it on about 30% of hits. WasJustHit is set here and
		// never cleared in this class.
		if (trans == null || HitAnimationChance > UnityEngine.Random.Range(0f, 100f))
		{
			myAnimator.SetTrigger(Hit);
		}
		AgressionProperties.WasHit(bAttackedByPlayer);
		WasJustHit = true;
	}

	public void ProcessSpecialHit(bool specialAnimation)
	{
		if (specialAnimation)
		{
			myAnimator.SetTrigger("SpecialHit");
		}
		else
		{
			myAnimator.SetTrigger(Hit);
		}
	}

	public void ProcessDamaging(float amount)
	{
		if (currentState != null)
		{
			currentState.ProcessDamaging(amount);
		}
	}

	/// <summary>
	/// bDead removes the NPC from the registry queries at once. isDead, which stops the AI, is set
	/// later in PlayDead. Flying NPCs hand death to their state, with characterDamage.Die to run
	/// when it finishes, and return false; every other NPC returns true.
	/// </summary>
	public bool Die()
	{
		bDead = true;
		State = MobState.Idle;
		if (currentState.Type == AIStateType.Flying)
		{
			((AIFlyingState)currentState).Die(characterDamage.Die);
			return false;
		}
		if (SpecialKick.UseSpecialKick)
		{
			SpecialKickActive(false, SpecialKick.KickMe);
		}
		// The final Kamikaze call passes true on death.
		Kamikaze.ProcessAttack(characterDamage, CachedTransform.position + Vector3.up * VisionProperties.eyeHeight / 2f, true);
		if (currentState.Type == AIStateType.Holder)
		{
			((AIHolderState)currentState).Die();
		}
		return true;
	}

	public void PlayDead()
	{
		if (characterController != null)
		{
			characterController.enabled = false;
		}
		// Nightmare NPCs are destroyed at once. The others freeze physics, stop moving and start
		// the BodyStayTime countdown.
		if (UsedStates[0] == AIStateType.Nightmare)
		{
			UnityEngine.Object.Destroy(CachedGameObject);
			return;
		}
		Rigidbody rigidbody = base.rigidbody;
		if (rigidbody != null)
		{
			rigidbody.isKinematic = true;
			rigidbody.constraints = RigidbodyConstraints.FreezeAll;
		}
		StopMoving();
		isDead = true;
		if (HasDeathAnim)
		{
			myAnimator.SetTrigger("Die");
		}
	}

	public void StartListening()
	{
		myAnimator.SetTrigger("Listen");
	}

	public void SetUnrest(bool val)
	{
		myAnimator.SetBool("Unrest", val);
	}

	public void OnDestroy()
	{
		NPCsList.Remove(this);
	}

	public void StopMoving()
	{
		SetSpeed(0f);
		// The old rotation system keeps curSpeed, so Update eases the animator Speed down. The new
		// system zeroes it at once.
		if (!UseOldRotationSystem)
		{
			if (!noNavmeshOrAnimations)
			{
				myAnimator.SetFloat(Speed, 0f);
			}
			curSpeed = 0f;
		}
		if (!noNavmeshOrAnimations)
		{
			myAnimator.SetFloat(Rotation, 0f);
		}
		lastRotation = 0f;
	}

	public void WarpTo(Vector3 pos, Quaternion rot)
	{
		RaycastHit hitInfo;
		// Casts from 300 units above down through 800 units, so ground up to 500 units below is
		// found. With no hit, the given height is used.
		if (Physics.Raycast(pos + Vector3.up * 300f, Vector3.down, out hitInfo, 800f, 5120))
		{
			pos.y = hitInfo.point.y;
		}
		myTransform.position = pos;
		myTransform.rotation = rot;
	}

	/// <summary>
	/// Static registry of every NPC that passed Awake. BetterList exposes buffer and size, which
	/// the queries loop over directly.
	/// </summary>
	private static BetterList<BetterAI> NPCsList = new BetterList<BetterAI>();

	public float RealSpeedMeasureDelay = 0.03f;

	[NonSerialized]
	[HideInInspector]
	public List<AIState> possibleStates = new List<AIState>();

	/// <summary>
	/// Order matters here: the first entry is the starting state and is also the one checked for
	/// Nightmare.
	/// </summary>
	public List<AIStateType> UsedStates = new List<AIStateType>();

	public AIAgressionController AgressionProperties = new AIAgressionController();

	public AIVisionController VisionProperties = new AIVisionController();

	public AIWanderingProperties WanderingProperties = new AIWanderingProperties();

	public AIUnrestProperties UnrestProperties = new AIUnrestProperties();

	public AISearchingProperties SearchingProperties = new AISearchingProperties();

	public AIAttackingProperties MeleeAttackingProperties = new AIAttackingProperties();

	public AIAttackingProperties RangedAttackingProperties = new AIAttackingProperties();

	public AIKitingProperties KitingProperties = new AIKitingProperties();

	public AINightmareProperties NightmareProperties = new AINightmareProperties();

	public AIFlyingProperties FlyingProperties = new AIFlyingProperties();

	public AIHolderProperties HolderProperties = new AIHolderProperties();

	public AIInvisibleControls Invisible = new AIInvisibleControls();

	public AIBlindControls Blind = new AIBlindControls();

	public AIClickerControls Clicker = new AIClickerControls();

	public AIKamikazeControls Kamikaze = new AIKamikazeControls();

	public AISpecialKickControls SpecialKick = new AISpecialKickControls();

	[NonSerialized]
	[HideInInspector]
	public int MyMobType = -1;

	public float HitAnimationChance = 30f;

	/// <summary>
	/// Indexed by (int)MobState, so with 4 slots every MobState value must lie between 0 and 3.
	/// </summary>
	public static int[] MobStatesCounter = new int[4];

	public static Transform QTEMob = null;

	private Vector3 prevPos = Vector3.zero;

	private float acceleration = 1f;

	private float rotationAcceleration = 1f;

	public float UnstuckCheckDelay = 3f;

	public float BodyStayTime = 15f;

	public float StepSoundRunMultiplier = 19f;

	public float StepSoundWalkMultiplier = 12f;

	/// <summary>
	/// The step timer wraps at 2π.
	/// </summary>
	public float FootstepsSoundPeriod = (float)Math.PI * 2f;

	public bool AdjustSpeed = true;

	[NonSerialized]
	[HideInInspector]
	public bool WasJustHit;

	[NonSerialized]
	[HideInInspector]
	public CharacterDamage characterDamage;

	[NonSerialized]
	[HideInInspector]
	public NPCAttack npcAttack;

	[NonSerialized]
	[HideInInspector]
	public CharacterController characterController;

	[NonSerialized]
	[HideInInspector]
	public NavMeshAgent navMeshAgent;

	[NonSerialized]
	[HideInInspector]
	public AudioSource audioSource;

	[NonSerialized]
	[HideInInspector]
	public bool CantBeDeactivated;

	[NonSerialized]
	[HideInInspector]
	public int EnemyType;

	private MobState mobState;

	private Transform myTransform;

	private Animator myAnimator;

	private AIState currentState;

	private int curAnimState = -1;

	private Action<float, float> pickupCallback;

	private Vector3 savedDest;

	private Vector3 lookAt;

	private float prevTime;

	private float curSpeed;

	private float targetSpeed;

	/// <summary>
	/// Squared horizontal speed measured in Update, as opposed to the animator's curSpeed.
	/// </summary>
	[NonSerialized]
	[HideInInspector]
	public float curRealSqrSpeed;

	private float targetRotation;

	private float curRotation;

	private bool isRangeAttacking;

	private bool isAttacking;

	private bool bDead;

	private float curAnimLength;

	private float curAnimStartTime;

	private bool _animStateChanged;

	private float lastRotation;

	/// <summary>
	/// When set, Update turns the NPC each frame to face savedDest on the horizontal plane.
	/// </summary>
	private bool LockTarget;

	private float stepsTimer;

	/// <summary>
	/// isDead stops the AI and starts body removal, while bDead only excludes the NPC from the
	/// registry queries.
	/// </summary>
	private bool isDead;

	private bool noNavmeshOrAnimations;

	private bool wasActive;

	private Seeker seeker;

	private Path curPath;

	private int curPoint;

	/// <summary>
	/// Time after which the stuck check may run. Zero after giving up.
	/// </summary>
	private float movementStart;

	/// <summary>
	/// Time at which a still-slow NPC is treated as stuck. An armed timer is always later than
	/// movementStart.
	/// </summary>
	private float movementStop;

	private Action<float, float> OnDamageAction;

	private float LastDiff;
}
