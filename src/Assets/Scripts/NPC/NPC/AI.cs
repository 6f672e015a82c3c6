/*
 * Runs one NPC's behaviour: each instance registers in a static list, and the static query methods
 * walk that list for nearby mobs, minimap points, area damage, heard sounds and shared aggression.
 * On enable it sets up the legacy Animation clips, picks an idle pose, and starts a patrol or
 * stand-watch coroutine plus an aggression-decay coroutine. Those loops poll for a rival or a
 * visible player about every 0.75 s and hand control to AttackPlayer, which nests Shoot,
 * SearchPlayer and timed waits. Path movement goes through MoveTowards and RotateTowards, which
 * call SetSpeed to choose run, walk, idle or disappear animations. LateUpdate runs beside the
 * coroutines for footsteps, stuck detection, low-health escape and the end of death animations,
 * and they coordinate through shared flags such as bReturnToSpawnPosition, bStuckingCheck,
 * bWandering and speedAmt.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AIHelpers;

#region Mob State

/// <summary>
/// Values index MobStatesCounter; that array is sized by NumberOfStates, so it has slots for just
/// the four values declared before NumberOfStates.
/// </summary>
public enum MobState
{
	Idle = 0,
	Angry,
	Attacking,
	LookingForPlayer,
	NumberOfStates,
	Defensive,
	Undefined,
}

#endregion

public class AI : CachedMonoBehaviour
{
	#region Simple serializable settings

	/// <summary>
	/// Compared with other mobs' EnemyType in updateRivalTarget to decide who is a rival.
	/// </summary>
	[NonSerialized]
	public int MyMobType = -1;

	/// <summary>
	/// Probability in 0..1 that an enable keeps the mob; at 1 it is never destroyed, at 0.3 roughly
	/// seven enables in ten destroy it.
	/// </summary>
	public float randomSpawnChance = 1;

	/// <summary>
	/// Holder of the legacy Animation component; OnEnable falls back to this mob's own transform
	/// when it is unset.
	/// </summary>
	public Transform objectWithAnims;
	
	/// <summary>
	/// OnEnable sets the one-shot groups (attack, death, appear, disappear, sleep, hit, reload) to
	/// play once and moves the looping locomotion and idle groups to layer -1.
	/// </summary>
	public AnimationClip[] AttackAnimations;
	public AnimationClip[] LowHPAttackAnimations;
	public AnimationClip[] RangedAttackAnimations;
	public AnimationClip[] DeathAnimations;
	public AnimationClip[] LowHPDeathAnimations;
	public AnimationClip[] HitAnimations;
	public AnimationClip[] IdleAnimations;
	public AnimationClip[] UnrestIdleAnimations;
	public AnimationClip[] LowHPIdleAnimations;
	public AnimationClip[] ReloadAnimations;
	/// <summary>
	/// Should Use Low HP Animations for Idle, Walk, Attack, and Death
	/// </summary>
	[HideInInspector]
	public bool HasLowHPAnimations;
	
	public AnimationClip[] RunAnimations;
	public AnimationClip[] WalkAnimations;
	public AnimationClip[] LowHPWalkAnimations;
	public AnimationClip[] AppearAnimations;
	public AnimationClip[] DisappearAnimations;
	public AnimationClip[] SleepingAnimations;
	
	public AudioClip AppearSound;
	
	public bool AllowWandering;
	public bool ReturnAfterWanderingOff;
	public bool IsFlyingBot;
	
	public bool AvoidAnomalies;
	
	public bool IsFollower;
	
	/// <summary>
	/// SetSpeed picks run clips above this speed and walk clips below it; LateUpdate compares it
	/// with a squared speed to choose the footstep rate.
	/// </summary>
	public float minimumRunSpeed = 3;
	
	public float walkAnimSpeed = 1;
	public float lowHPwalkAnimSpeed = 1;
	public float runAnimSpeed = 1;
	public float hitAnimSpeed = 2;
	public float hitAnimChance = 40;
	
	public float attackAnimSpeed = 1;
	public float rangedAttackAnimSpeed = 0.4f;
	public float lowHPAttackAnimSpeed = 1;
	
	public float speed = 6;
	public float lowHPspeed = 2;
	/// <summary>
	/// Speed requested by whichever behaviour is active; MoveTowards multiplies it by the slowdown
	/// multiplier before it drives the agent or controller.
	/// </summary>
	private float speedAmt = 1;
	
	public float pushPower = 5;
	/// <summary>
	/// How fast to rotate
	/// </summary>
	public float rotationSpeed = 5;
	/// <summary>
	/// Sight cone half-angle in degrees; CanSeePlayerTarget interpolates from this minimum to
	/// MaxSeeingCone as aggression rises.
	/// </summary>
	[NonSerialized]
	public float MinSeeingCone = 20;
	[NonSerialized]
	public float MaxSeeingCone = 180;
	/// <summary>
	/// Distance inside which the cone test is skipped, interpolated from Min to Max by aggression
	/// in the same way as the cone.
	/// </summary>
	[NonSerialized]
	public float MinNoConeRadius;
	[NonSerialized]
	public float MaxNoConeRadius;
	[NonSerialized]
	[HideInInspector]
	public float Mass = 1.0f;
	[NonSerialized]
	[HideInInspector]
	public AudioSource SoundSource;
	/// <summary>
	/// How far the controller centre is lowered while the mob is disappeared or sleeping.
	/// </summary>
	public float disappearedOffset = 2;
	public float appearSpeed = 4;
	public float disappearSpeed = 1;
	/// <summary>
	/// The NPCs will attack the player by default.
	/// If set to false, they will only attack NPCs
	/// </summary>
	public bool targetPlayer = true;
	public bool AllowResupply = true;
	/// <summary>
	/// How close to target before shooting.
	/// </summary>
	public float shootRange = 15f;
	public float rangedShootRange = 25;
	/// <summary>
	/// Below this distance a mob with ranged clips falls back to its melee shootRange; beyond it,
	/// it switches to rangedShootRange.
	/// </summary>
	[NonSerialized]
	public float toMeleeRange = 20;
	[NonSerialized]
	public float attackRange = 30;
	/// <summary>
	/// attackRange scaled by AntiSnipingAttackRangeMod, recomputed in each sight check and used for
	/// the sight and chase distance tests.
	/// </summary>
	[HideInInspector]
	public float attackRangeAmt = 30;
	[HideInInspector]
	public float AntiSnipingAttackRangeMod = 1;
	/// <summary>
	/// Largest angle in degrees between facing and target at which AttackPlayer starts Shoot.
	/// </summary>
	float shootAngle = 10;
	/// <summary>
	/// NPC will back off if too close.
	/// </summary>
	public float dontComeCloserRange = 5;
	public float wakeupRange = 2;
	/// <summary>
	/// Time between attacks
	/// </summary>
	public float killTime = 0.1f;
	/// <summary>
	/// Used only when Shoot finds a recorded hit animation and waits instead of attacking.
	/// </summary>
	public float delayShootTime = 0.1f;
	public float delayRangedShootTime = 0.1f;
	/// <summary>
	/// Passed to AgressionLevelSList when it is created in OnEnable.
	/// </summary>
	[NonSerialized]
	public float HearingRange = 50;
	[NonSerialized]
	public float HearingMult = 1;
	public float eyeHeight = 0.4f;
	public float HitAnimationDelay = 1;
	public float PlayerSearchTime = 10;
	/// <summary>
	/// Total aggression at or above this limit makes the mob chase and shoot; below it an unrest
	/// mob only turns to face the target.
	/// </summary>
	public float AggressionLimit = 10;
	public float UnrestAgression = 2;
	public float AgressionLoss = 1;
	public float OnHitAgresstion = 10;
	public float WhileSeenAgression = 5;
	public float LostTargetAgression = -25;
	public float MemoryMod = 1;
	public float AgressionSplitDistance = 15;
	public float AgressionSplitMod = 0.4f;
	public float SplittedAgressionReceiveMod = 1;
	/// <summary>
	/// Patrol picks the next waypoint once within this distance (squared, 4 at the default 2).
	/// </summary>
	float pickNextWaypointDistance = 2;
	//This value is used to calculate if entity is stucked
	public float StuckCheckDuration = 1;
	/// <summary>
	/// Movement during a stuck window smaller than this counts as stuck and triggers a return.
	/// </summary>
	public float StuckCheckDelta = 0.01f;
	public float WanderingDistance = 40;
	public float WanderingSpeed = 1;
	public float WanderingDelay = 60;
	public float ReturnDelay = 30;
	
	public float MaxHeightOffset = 0.6f;
	public float AltitudeGainDistance = 15;
	public float AltitudeLowerDistance = 10;
	
	public bool CaresAboutShots = true;
	
	public float FollwerAttackHp = 50;
	public float FollowDistance = 10;
	
	public float StepSoundRunMultiplier = 19;
	public float StepSoundWalkMultiplier = 12;
	/// <summary>
	/// Footstep timer wraps at this value and plays a step each time it does.
	/// </summary>
	public float FootstepsSoundPeriod = 2 * Mathf.PI;

	public AIBlindControls Blindness = new AIBlindControls();

	public AITeleporterContols Teleporter = new AITeleporterContols();
	
	public AIInvisibleControls Invisible = new AIInvisibleControls();

	/// <summary>
	/// Seconds between clicks while Idle; AgressiveClickPeriod applies in any other state.
	/// </summary>
	public float ClickPeriod = 2;
	public float AgressiveClickPeriod = 0.1f;
	
	public bool doPatrol = true;
	public bool walkOnPatrol = true;
	/// <summary>
	/// Layers the sight linecast can hit; the target counts as seen only when it is the first thing
	/// hit.
	/// </summary>
	public LayerMask searchMask = (LayerMask)0;
	public LayerMask npcSearchMask = (LayerMask)0;
	#endregion

	#region Complex access-only data

	[NonSerialized]
	public int EnemyType;

	/// <summary>
	/// Home point for returns, escapes and resupply; set in Start and by OverrideSpawnPosition.
	/// </summary>
	Vector3 spawnPosition = Vector3.zero;
	Vector3 wanderingTargetPos = Vector3.zero;
	public AnomalyTypes[] AnomalyResistances;
	
	#endregion

	#region Public dynamic data

	[HideInInspector]
	public Transform target;
	[HideInInspector]
	public AI rivalTarget;
	/// <summary>
	/// Time of the last routine sight check; Patrol and StandWatch run another after DeltaSearch
	/// seconds.
	/// </summary>
	float lastSearchTime;
	[HideInInspector]
	public GameObject playerObj;
	FPSRigidBodyWalker playerWalker;
	CharacterController controller;
	[NonSerialized]
	[HideInInspector]
	public CharacterDamage characterDamage;
	NPCAttack npcAttack;
	private NavMeshAgent navMeshAgent;
	/// <summary>
	/// Counter of mob's states
	/// </summary>
	public static int[] MobStatesCounter = new int[(int)MobState.NumberOfStates];
	/// <summary>
	/// Registry of all AI instances: added in Awake and removed in OnDestroy, so it also holds
	/// inactive and dead mobs and every static query filters them itself.
	/// </summary>
	static BetterList<AI> NPCsList = new BetterList<AI>();
	/// <summary>
	/// Seconds between routine rival and player checks in Patrol and StandWatch.
	/// </summary>
	const float DeltaSearch = 0.75f;
	/// <summary>
	/// Layer assigned in OnEnable when targetPlayer is false.
	/// </summary>
	const int MyNoGunsLayer = 9;
	public bool IsClicker;
	public AudioClip ClickSound;
	public AudioClip AgressiveClickSound;
	float NextClickTime;
	/// <summary>
	/// Total aggression: the sound-driven level from agr plus this mob's own decaying aggression.
	/// </summary>
	public float agression
	{
		get
		{
			return agr.agressionLevel + _myAgression;
		}
	}
	/// <summary>
	/// True only for mobs with unrest idle clips whose aggression exceeds UnrestAgression.
	/// </summary>
	public bool isUnrest
	{
		get
		{
			return (useUnrest && agression > UnrestAgression);
		}
	}
	/// <summary>
	/// Agent height when a NavMeshAgent exists, otherwise controller height, otherwise 0.
	/// </summary>
	public float Height
	{
		get
		{
			if (navMeshAgent != null)
				return navMeshAgent.height;
			if (controller)
				return controller.height;
			return 0;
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
			if (mobState != value)
			{
				// Keeps MobStatesCounter in step: the old state's slot loses one and the new one
				// gains one, and Awake adds the first count for the default Idle.
				AI.MobStatesCounter[(int)mobState]--;
				mobState = value;
				AI.MobStatesCounter[(int)mobState]++;
				// Invisibility and damage handlers are notified after the counter update and only
				// on a real change.
				if(Invisible.IsInvisible)
					Invisible.StateChange(myTransform, value, isShooting);
				characterDamage.onStateChange(mobState);
			}
		}
	}

	/// <summary>
	/// True while ranged clips are in use or when the attack component reports a ranged weapon.
	/// </summary>
	public bool IsRanged
	{
		get
		{
			return isRangeAttacking || npcAttack.HasRangedWeapon;
		}
	}
	#endregion

	#region Unchanged values

	/// <summary>
	/// Cached transform component of the NPC
	/// </summary>
	protected Transform myTransform;
	
	/// <summary>
	/// Position from the previous LateUpdate, used to measure speed for footsteps.
	/// </summary>
	Vector3 previousPosition;
	
	/// <summary>
	/// Position sampled at the start of a stuck-check window; OnHit also passes it to
	/// BetterAI.SplitAgression.
	/// </summary>
	Vector3 lastKnownPosition = Vector3.zero;
	
	AutoWayPoint curWayPoint;
	public AutoWayPoint firstWayPoint;
	
	float stepsTimer = 0;

	#endregion

	#region Logic values

	MobState mobState;
	bool useUnrest;
	/// <summary>
	/// Zero means the next low-health escape check may run at once.
	/// </summary>
	float nextEscapeTime;
	float nextWanderingTime;
	/// <summary>
	/// Nonzero while a death animation plays; LateUpdate runs deathAnimationEndAction once real
	/// time passes it.
	/// </summary>
	float deathAnimationEndTime;
	System.Action deathAnimationEndAction;
	
	float returnToSpawnPointTime;
	
	float lastHitAnimationPlaybackTime;
	/// <summary>
	/// While real time is before this, CanBeDeactivated returns false; zero means no block.
	/// </summary>
	float deactivationBlockingEndTime;
	
	/// <summary>
	/// Direction along the numbered waypoint chain, flipped at each end by PickNextWaypoint.
	/// </summary>
	bool countBackwards;
	bool bDead;
	bool bReloading;
	bool bResupply;
	bool bReturnToSpawnPosition;
	/// <summary>
	/// Set by movement and cleared by stopping; LateUpdate runs stuck detection only while it is
	/// true.
	/// </summary>
	bool bStuckingCheck;
	/// <summary>
	/// Requests a fresh stuck window once paralysis or following ends, so that time does not count
	/// as stuck.
	/// </summary>
	bool bResetStuckCheckTime;
	bool bWandering;
	bool bActivated;
	
	[NonSerialized]
	[HideInInspector]
	public bool wasShot;

	/// <summary>
	/// End of the current stuck window; zero means no window is open.
	/// </summary>
	float stuckCheckTime;

	float sqrDontComeCloserRange;
	float sqrAltitudeGainDistance;
	float sqrAltitudeLowerDistance;
	float saveAttackRange;
	float saveShootRange;

	/// <summary>
	/// Disappearing mobs sink out of sight when idle; sleeping mobs lie low with a short wake-up
	/// range; OnEnable makes the two modes exclusive.
	/// </summary>
	bool isDisappeared;
	bool shouldDisappear;
	bool isSleeping;
	bool haveRangedAttack;
	bool isRangeAttacking;
	/// <summary>
	/// Lowered controller centre derived from savedCenter and disappearedOffset.
	/// </summary>
	Vector3 disappearedCenter;
	Vector3 savedCenter;

	/// <summary>
	/// Sound-memory aggression tracker created in OnEnable from this transform, HearingRange and
	/// MemoryMod.
	/// </summary>
	AgressionLevelSList agr;
	
	AnimationClip currentHitAnimation;
	AnimationClip currentIdleAnimation;
	/// <summary>
	/// Where the target was last seen; SplitAgression also writes it on mobs that receive shared
	/// aggression.
	/// </summary>
	public Vector3 realLastSeenPos;

	/// <summary>
	/// Aggression owned by this mob, raised by hits and sightings and reduced by LooseAgression.
	/// </summary>
	float _myAgression;

	/// <summary>
	/// Set while chasing in AttackPlayer; suspends stuck detection in LateUpdate.
	/// </summary>
	bool isFollowing = false;
	
	bool isShooting;

	Vector3 savedPath;
	/// <summary>
	/// Last NavMeshAgent destination; MoveTowards compares it to skip re-pathing and to test
	/// arrival by remaining distance.
	/// </summary>
	Vector3 savedDest;

	#endregion

	
	// PUBLIC ------------------------------------------------------------------------------------
#region PUBLIC-------------------------------------------------------------------
	public bool IsReloading
	{
		get
		{
			return bReloading;
		}
		// Setting true crossfades a random reload clip; Shoot waits in short steps while this
		// stays true.
		set
		{
			bReloading = value;
			if (bReloading)
			{
				var reloadAnim = getRandomAnimation(ref ReloadAnimations);
				if (reloadAnim != null)
					objectWithAnims.animation.CrossFade(reloadAnim.name, 0.3f);
			}
		}
	}
	public bool IsResupplying
	{
		get
		{
			return bResupply;
		}
		set
		{
			bResupply = value;
		}
	}
	
	/// <summary>
	/// Blocked while returning home, wandering, or before deactivationBlockingEndTime.
	/// </summary>
	public bool CanBeDeactivated() 
	{ 
		return !bReturnToSpawnPosition 
		       && !bWandering
		       && (deactivationBlockingEndTime == 0 || Time.realtimeSinceStartup >= deactivationBlockingEndTime);
	}
	
	public void OnHit(bool byPlayer)
	{ 
		// A hit animation needs HitAnimationDelay seconds since the last one, no paralysis, and a
		// 0..100 roll above hitAnimChance; with 40, about 60% of eligible hits animate.
		if (Time.realtimeSinceStartup >= lastHitAnimationPlaybackTime + HitAnimationDelay
		    && !characterDamage.IsParalyzed 
		    && hitAnimChance < UnityEngine.Random.Range(0f, 100f))
		{
			AnimationClip hitToPlay;
			if (HasLowHPAnimations && characterDamage.IsLowHP)
			{
				hitToPlay = getRandomAnimation(ref LowHPIdleAnimations);
			}
			else
			{
				hitToPlay = getRandomAnimation(ref HitAnimations);
			}
			if (hitToPlay != null)
			{
				objectWithAnims.animation.CrossFade(hitToPlay.name, 0.05f);
				currentHitAnimation = hitToPlay;
				lastHitAnimationPlaybackTime = Time.realtimeSinceStartup;
			}
		}
		// Only player hits raise own aggression by OnHitAgresstion and share a fraction of it with
		// nearby mobs.
		if (byPlayer)
		{
			_myAgression += OnHitAgresstion;
			BetterAI.SplitAgression(_myAgression * AgressionSplitMod, AgressionSplitDistance, CachedTransform.position, lastKnownPosition);
			// The teleporter reacts only while the mob still has hit points.
			if(Teleporter.IsTeleporter && characterDamage.hitPoints > 0)
				Teleporter.OnHit(this, FPSPlayer.Instance, navMeshAgent.walkableMask);
		}
	}
	
	/// <summary>
	/// Marks the mob dead for the static queries, resets it to Idle and lifts any deactivation
	/// block.
	/// </summary>
	public void Die()
    {
        bDead = true;
        State = MobState.Idle;
        deactivationBlockingEndTime = 0;
	}
	
	/// <summary>
	/// Revives a mob for reuse: clears the dead flag and block, re-enables animation and
	/// controller, and drops a flying agent to ground offset.
	/// </summary>
	public void OnResetSettings()
	{
        bDead = false;
		deactivationBlockingEndTime = 0;
		objectWithAnims.animation.enabled = true;
		controller.enabled = true;
		bReturnToSpawnPosition = false;
		if (IsFlyingBot && navMeshAgent != null)
			navMeshAgent.baseOffset = 0;
	}
	
	/// <summary>
	/// List of mobs near position has values related to a 'scope', useful when greenscreeen mode is active.
	/// </summary>
	/// <param name="position"> Point of reference </param>
	/// <param name="sqrDistance"> Squared distance to check </param>
	/// <param name="divider"> Distance divider, used as scaling factor for the enemies that will be added to the list. </param>
	/// <param name="rot"> Rotation quaternion to be applied to the entire list of enemies distance. </param>
	/// <param name="supportedIdentifiers">Mobs with supported identifiers</param>
	public static void GetCloseNPCS(Vector3 position, float sqrDistance, float divider, Quaternion rot, HashSet<int> supportedIdentifiers, bool showDisabled, ref BetterList<Vector2> rv)
	{
		// Results are flat offsets from position, rotated then divided: a mob 4 units along x and
		// -6 along z with identity rotation and divider 2 gives (2, -3).
		rv.Clear();
		for (var i = 0; i < NPCsList.size; i++)
		{
			var entity = NPCsList.buffer[i];
			// With showDisabled false, inactive, dead, hidden or disposed mobs are skipped; mobs
			// whose damage ID is not in supportedIdentifiers are skipped as well.
			if (entity.myTransform == null || (!showDisabled && (!entity.CachedGameObject.activeSelf 
			                                                     || entity.bDead 
			                                                     || !entity.Invisible.ShowStuff
			                                                     || entity.characterDamage == null 
			                                                     || entity.characterDamage.IsDisposed))
			                               || !supportedIdentifiers.Contains(entity.characterDamage.ID)) 
				continue;
			
			var dir = entity.myTransform.position - position;
			dir.y = 0;
			if (dir.sqrMagnitude <= sqrDistance)
			{
				dir = rot*dir;
				rv.Add(new Vector2(dir.x / divider, dir.z / divider));
			}
		}
	}
	
	/// <summary>
	/// Appends to npcsDataList without clearing it first; bIgnoreRanged drops mobs for which
	/// IsRanged is true.
	/// </summary>
	public static void GetNPCSNearPlayer(float maxSquareDistance, bool bIgnoreRanged, ref BetterList<NearbyMobData> npcsDataList)
	{
		Vector3 playerPos = FPSPlayer.Instance.CachedTransform.position;
		for (var i = 0; i < NPCsList.size; i++)
		{
			var entity = NPCsList.buffer[i];
			if (entity.myTransform == null 
			    || !entity.CachedGameObject.activeSelf 
			    || entity.bDead 
				|| !entity.Invisible.ShowStuff 
			    || bIgnoreRanged && entity.IsRanged 
			    || entity.characterDamage != null && entity.characterDamage.IsDisposed)
				continue;
			
			// Squared distance is compared with maxSquareDistance and stored in the result as is.
			var distance = (playerPos - entity.myTransform.position).sqrMagnitude;
			if (distance > maxSquareDistance) continue;
			npcsDataList.Add(new NearbyMobData(entity.CachedTransform, entity.State, distance, entity.eyeHeight));
		}
	}
	
	/// <summary>
	/// Clears the list, then adds the world position of each mob that passes the same visibility
	/// filter as GetCloseNPCS.
	/// </summary>
	public static void GetMiniMapNPCPositions(ref BetterList<Vector3> positionsList, bool showDisabled)
	{
		positionsList.Clear();
		for (var i = 0; i < NPCsList.size; i++)
		{
			var entity = NPCsList.buffer[i];
			if (entity.myTransform == null || !showDisabled 
			                               && (!entity.CachedGameObject.activeSelf 
			                                   || entity.bDead 
				                               || !entity.Invisible.ShowStuff 
			                                   || entity.characterDamage == null 
			                                   || entity.characterDamage.IsDisposed)) 
				continue;
			positionsList.Add(entity.myTransform.position);
		}
	}
	
	#region Anomaly related
	public bool IsResistantToAnomaly(AnomalyTypes anomalyType)
	{
		// Linear scan of AnomalyResistances; an empty array means no resistance.
		for (int i = 0; i < AnomalyResistances.Length; ++i)
		{
			AnomalyTypes resType = AnomalyResistances[i];
			if (resType == anomalyType)
				return true;
		}
		return false;
	}
	#endregion
	
	#region MP2 instakill on mobs try
	/// <summary>
	/// Deals damage to any active mob
	/// </summary>
	/// <param name="amount"> Amount of damage </param>
	public static void DamageThemAll(float amount, Debuffs.DamageType dType, DeathReason dReason)
	{
		// Mobs without a target, without a transform, disposed, or listed as triggerable objects
		// by MasterSpawner are not damaged.
		for (int i = 0; i < NPCsList.size; i++)
		{
			var entity = NPCsList.buffer[i];
			if (entity.target == null || entity.myTransform == null
			    || entity.characterDamage != null && entity.characterDamage.IsDisposed 
			    || MasterSpawner.S.AllTriggerableObjects.Contains(entity.CachedGameObject)) 
				continue;
			entity.characterDamage.ApplyDamage(null, amount, dType, false, dReason, false, false);
		}
	}
#endregion
	
	/// <summary>
	/// Splits an amount of angression in all near mobs
	/// </summary>
	/// <param name="initAmount">Initial amount</param>
	/// <param name="dist">Distance were the other mob can receive the agression</param>
	public static void SplitAgression(float initAmount, float dist, Vector3 myPos, Vector3 position)
	{
		// Each qualifying mob within dist of myPos gains initAmount times its
		// SplittedAgressionReceiveMod: with 4 and a mod of 0.5, it gains 2.
		var am = initAmount;
		float sqrDist = dist*dist;
		var position2 = myPos;
		for (var i = 0; i < NPCsList.size; i++)
		{
			var entity = NPCsList.buffer[i];
			// The source mob is excluded by matching position, and mobs with a receive mod of 0
			// are skipped.
			if (entity == null || entity.CachedTransform.position == myPos || entity.target == null 
			    || entity.myTransform == null || entity.SplittedAgressionReceiveMod == 0 
			    || entity.characterDamage != null && entity.characterDamage.IsDisposed
			    || MasterSpawner.S.AllTriggerableObjects.Contains(entity.CachedGameObject)
			    || (entity.CachedTransform.position - position2).sqrMagnitude >= sqrDist) 
				continue;
			entity._myAgression += am * entity.SplittedAgressionReceiveMod;
			// Receivers also get the given position as their last seen point, which steers their
			// search toward it.
			entity.realLastSeenPos = position;
		}
	}
	
	#region Sounds
	/// <summary>
	/// Feeds the sound to every listed mob with a target, then forwards it to the anomaly systems,
	/// BetterAI and the player.
	/// </summary>
	public static void OnHeardSound(HeardSoundData data)
	{
		for (var i = 0; i < NPCsList.size; i++)
		{
			var entity = NPCsList.buffer[i];
			if (entity.target == null || entity.myTransform == null || (entity.characterDamage != null && entity.characterDamage.IsDisposed)
			    || MasterSpawner.S.AllTriggerableObjects.Contains(entity.CachedGameObject))
				continue;
			
			float value = entity.agr.HearSound(data, entity.HearingMult, false);
			// An inactive mob wakes only if it heard the sound, the sound may activate, and its
			// total aggression has reached AggressionLimit.
			if (value > 0.0001f && data.CanActivate && !entity.CachedGameObject.activeSelf 
			    && (entity.agression >= entity.AggressionLimit))
			{
				// Blocks deactivation for the sound's memory time plus one second so the woken mob
				// is not switched off at once.
				entity.deactivationBlockingEndTime = Time.realtimeSinceStartup + data.SoundMemoryTime + 1;
				entity.CachedGameObject.SetActive(true);
			}
		}
		CripplingAnomaly.ProcessSounds(data);
		Anomalies.RandomAnomaly.ProcessSounds(data);
		BetterAI.OnHeardSound(data);
		FPSPlayer.OnHeardSound(data);
	}
	#endregion
	
	/// <summary>
	/// Do something to every mob
	/// </summary>
	public static void ForeachActiveMob(System.Action<AI> action)
	{
		// Runs the action for mobs that have a transform, are active, are alive and are not
		// disposed.
		for (var i = 0; i < NPCsList.size; ++i)
		{
			var mob = NPCsList.buffer[i];
			if (mob.myTransform == null || !mob.CachedGameObject.activeSelf || mob.bDead 
			    || mob.characterDamage != null && mob.characterDamage.IsDisposed) 
				continue;
			action(mob);
		}
	}
	#endregion
	// PRIVATE ------------------------------------------------------------------------------------
	
	#region PRIVATE METHODS-----------------------------------------------------------
	void updateRivalTarget()
	{
		// Clears the rival, then keeps the first listed mob of type EnemyType that is alive,
		// active and in range; the first match wins, not the nearest; EnemyType 0 disables rivals.
		rivalTarget = null;
		if (EnemyType == 0) return;
		float distance, sqrDist = attackRange * attackRange;
		for (var i=0; i<NPCsList.size; i++) 
		{
			AI entity = NPCsList.buffer[i];
			if (entity == null || entity == this || entity.MyMobType != EnemyType || entity.characterDamage.hitPoints <= 0 
				|| entity.gameObject == null || !entity.gameObject.activeSelf) continue;
			distance = (myTransform.position - entity.myTransform.position).sqrMagnitude;
			// Range uses full 3D squared distance against attackRange squared, and mobs more than
			// 5 units higher or lower are skipped.
			if (distance > sqrDist || Mathf.Abs(myTransform.position.y - entity.myTransform.position.y) > 5) continue;
			rivalTarget = entity;
			return;
		}
	}
	
	void Awake() 
	{
		myTransform = transform;
		// Counts the default Idle state so the State setter's decrement has something to remove.
		++AI.MobStatesCounter[(int)mobState];

		AI.NPCsList.Add(this);
	}
	
	void Start()
	{
		if (IsClicker)
		{
			// Clickers start at a random offset within ClickPeriod so mobs spawned together do not
			// click in unison.
			NextClickTime = Time.time + UnityEngine.Random.Range(0, ClickPeriod);
		}
		
		// Ensures a Rigidbody exists with gravity off and the configured mass.
		Rigidbody rbody = CachedGameObject.GetComponent<Rigidbody>();
		if (rbody == null)
			rbody = gameObject.AddComponent<Rigidbody>();
		rbody.useGravity = false;
		rbody.mass = Mass;
		
		spawnPosition = myTransform.position;
		previousPosition = spawnPosition;

		if(navMeshAgent != null) 
		{ 
			navMeshAgent.enabled = true; 
		}
		bActivated = true;
		// Saves the controller centre once; disappearedCenter lies disappearedOffset lower, e.g.
		// centre y 1 with offset 2 gives y -1.
		if (shouldSaveCenter)
		{
			savedCenter = controller.center;
			disappearedCenter = new Vector3(savedCenter.x, savedCenter.y - disappearedOffset, savedCenter.z);
			shouldSaveCenter = false;
			if(shouldDisappear)
				controller.center = disappearedCenter;
		}
	}
	
	private bool shouldSaveCenter = true;
	
	/// <summary>
	/// Makes the current position the new home for returns and resupply.
	/// </summary>
	public void OverrideSpawnPosition()
	{ 
		spawnPosition = myTransform.position; 
		previousPosition = spawnPosition; 
	}
	
	public void PlayDeathAnimation(System.Action animationEndAction)
	{
		objectWithAnims.animation.enabled = true;
		controller.enabled = false;
		// Stops the patrol, attack and decay coroutines so nothing moves or animates the body
		// during death.
		StopAllCoroutines();
		
		AnimationClip deathAnimation;
		if (HasLowHPAnimations && characterDamage.IsLowHP)
		{
			deathAnimation = getRandomAnimation(ref LowHPDeathAnimations);
		}
		else
		{
			deathAnimation = getRandomAnimation(ref DeathAnimations);
		}
		
		if (navMeshAgent != null)
		{
			navMeshAgent.Stop();
			if(IsFlyingBot)
				navMeshAgent.baseOffset = 0;
		}
		if (deathAnimation != null)
		{
			speedAmt = 0;
			SetSpeed(0);
			bStuckingCheck = false;
			stuckCheckTime = 0;
			objectWithAnims.animation.Stop();
			// Idle clips are set to play once so they cannot loop over the death pose; LateUpdate
			// restores them to loop.
			foreach (var clip in IdleAnimations)
			{
				if(clip != null) objectWithAnims.animation[clip.name].wrapMode = WrapMode.Once;
			}
			objectWithAnims.animation.CrossFade(deathAnimation.name, 0.3f);
			// Completion waits for the clip length plus the body stay time: a 2 s clip with
			// bodyStayTime 3 ends 5 s later in real time.
			deathAnimationEndTime = Time.realtimeSinceStartup + deathAnimation.length + characterDamage.bodyStayTime;
			deathAnimationEndAction = animationEndAction;
		}
		else
		{
			// Without a death clip the callback runs at once.
			if(animationEndAction != null)
				animationEndAction();
		}
	}
	
	/// <summary>
	/// Endless decay of own aggression, floored at 0.
	/// </summary>
	IEnumerator LooseAgression()
	{
		float prevTime = Time.time;
		do 
		{
			var delta = (Time.time - prevTime);
			prevTime = Time.time;
			// Uses actual elapsed time, so the rate stays AgressionLoss per second: at 1 per
			// second, 25 aggression reaches 0 after about 25 s.
			_myAgression = Mathf.Max(_myAgression - AgressionLoss * delta, 0);
			yield return new WaitForSeconds(0.1f);
		} while (true);
	}
	
	void OnDisable()
	{
		// Leaves Idle in the state counter while the mob is disabled.
		State = MobState.Idle;
	}
	
	/// <summary>
	/// Init
	/// </summary>
	void OnEnable()
	{
		// Random.value is never above 1, so a chance of 1 never destroys the mob.
		if (UnityEngine.Random.value > randomSpawnChance)
		{
			Destroy(myTransform.gameObject);
			return;
		}
		
		// Creates a fresh sound-memory tracker and re-reads components on every enable; the
		// coroutines are started again below.
		agr = new AgressionLevelSList(CachedTransform,
		                              HearingRange,
		                              MemoryMod);
		controller = GetComponent<CharacterController>();
		characterDamage = GetComponent<CharacterDamage>();
		npcAttack = GetComponent<NPCAttack>();
		navMeshAgent = GetComponent<NavMeshAgent>();
		SoundSource = audio;

		if(objectWithAnims == null)
			objectWithAnims = transform;
		
		// Set animation settings
		objectWithAnims.animation.wrapMode = WrapMode.Loop;
		
		// Attack clips play once at attackAnimSpeed; the low-HP and ranged groups get their own
		// speeds below.
		for(int i = 0; i < AttackAnimations.Length; ++i) { 
			var clip = AttackAnimations[i];
			if(clip != null) {
				objectWithAnims.animation[clip.name].wrapMode = WrapMode.Once;
				objectWithAnims.animation[clip.name].speed = attackAnimSpeed;
			}
		}
		
		for(int i = 0; i < LowHPAttackAnimations.Length; ++i) { 
			var clip = LowHPAttackAnimations[i];
			if(clip != null) {
				objectWithAnims.animation[clip.name].wrapMode = WrapMode.Once;
				objectWithAnims.animation[clip.name].speed = lowHPAttackAnimSpeed;
			}
		}

		// Any ranged clip enables switching between melee and ranged range in AttackPlayer.
		if(RangedAttackAnimations.Length != 0)
		{
			haveRangedAttack = true;
			for(int i = 0; i < RangedAttackAnimations.Length; ++i) { 
				var clip = RangedAttackAnimations[i];
				if(clip != null) {
					objectWithAnims.animation[clip.name].wrapMode = WrapMode.Once;
					objectWithAnims.animation[clip.name].speed = rangedAttackAnimSpeed;
				}
			}
		}
		
		for(int i = 0; i < DeathAnimations.Length; ++i) {
			var clip = DeathAnimations[i];
			if(clip != null) {
				objectWithAnims.animation[clip.name].wrapMode = WrapMode.Once;
			}
		}
		
		for(int i = 0; i < LowHPDeathAnimations.Length; ++i) {
			var clip = LowHPDeathAnimations[i];
			if(clip != null) {
				objectWithAnims.animation[clip.name].wrapMode = WrapMode.Once;
			}
		}

		for(int i = 0; i < AppearAnimations.Length; ++i) { 
			var clip = AppearAnimations[i];
			if(clip != null) {
				objectWithAnims.animation[clip.name].wrapMode = WrapMode.Once;
				objectWithAnims.animation[clip.name].speed = appearSpeed;
			}
		}

		for(int i = 0; i < DisappearAnimations.Length; ++i) { 
			var clip = DisappearAnimations[i];
			if(clip != null) {
				var state = objectWithAnims.animation[clip.name];
				state.wrapMode = WrapMode.Once;
				// Layer -1 puts the disappear clip with the base locomotion and idle clips instead
				// of above them.
				state.layer = -1;
				state.speed = disappearSpeed;
			}
		}

		for(int i = 0; i < SleepingAnimations.Length; ++i) {
			var clip = SleepingAnimations[i];
			if(clip != null) {
				objectWithAnims.animation[clip.name].wrapMode = WrapMode.Once;
			}
		}
			
		for(int i = 0; i < HitAnimations.Length; ++i) {
			var clip = HitAnimations[i];
			if(clip != null) {
				var state = objectWithAnims.animation[clip.name];
				state.speed = hitAnimSpeed;
				state.wrapMode = WrapMode.Once;
			}
		}
		
		for(int i = 0; i < ReloadAnimations.Length; ++i) 
		{
			var clip = ReloadAnimations[i];
			if(clip != null) 
				objectWithAnims.animation[clip.name].wrapMode = WrapMode.Once;
		}
		
		for(int i = 0; i < IdleAnimations.Length; ++i) { 
			var clip = IdleAnimations[i];
			if(clip != null) {
				objectWithAnims.animation[clip.name].layer = -1;
			}
		}
		
		for(int i = 0; i < LowHPIdleAnimations.Length; ++i) { 
			var clip = LowHPIdleAnimations[i];
			if(clip != null) {
				objectWithAnims.animation[clip.name].layer = -1;
			}
		}
		
		for(int i = 0; i < UnrestIdleAnimations.Length; ++i) { 
			var clip = UnrestIdleAnimations[i];
			if(clip != null) {
				objectWithAnims.animation[clip.name].layer = -1;
			}
		}
		// Unrest behaviour is enabled only when unrest idle clips are present.
		useUnrest = UnrestIdleAnimations.Length > 0;
		
		for(int i = 0; i < RunAnimations.Length; ++i) { 
			var clip = RunAnimations[i];
			if(clip != null) {
				var state = objectWithAnims.animation[clip.name];
				state.speed = runAnimSpeed;
				state.layer = -1;
			}
		}
		
		for(int i = 0; i < WalkAnimations.Length; ++i) { 
			var clip = WalkAnimations[i];
			if(clip != null) {
				var state = objectWithAnims.animation[clip.name];
				state.speed = walkAnimSpeed;
				state.layer = -1;
			}
		}
		
		for(int i = 0; i < LowHPWalkAnimations.Length; ++i) { 
			var clip = LowHPWalkAnimations[i];
			if(clip != null) {
				var state = objectWithAnims.animation[clip.name];
				state.speed = lowHPwalkAnimSpeed;
				state.layer = -1;
			}
		}
		
		// Low-HP variants are used only when all four low-HP groups have clips.
		HasLowHPAnimations = LowHPIdleAnimations.Length != 0 
			&& LowHPAttackAnimations.Length != 0 
			&& LowHPWalkAnimations.Length != 0 
			&& LowHPDeathAnimations.Length != 0;

		objectWithAnims.animation.Stop();
		// Reaches the player object through the main camera's CameraKick component.
		playerObj = Camera.main.transform.GetComponent<CameraKick>().playerObj;
		playerWalker = playerObj.GetComponent<FPSRigidBodyWalker>();

		attackRangeAmt = attackRange * AntiSnipingAttackRangeMod;
		// Disappearing needs appear and disappear clips and no sleep clips; sleeping needs appear
		// and sleep clips and no disappear clips, so the two never both hold.
		shouldDisappear = (DisappearAnimations.Length != 0 && AppearAnimations.Length != 0 && SleepingAnimations.Length == 0);
		isSleeping = (DisappearAnimations.Length == 0 && AppearAnimations.Length != 0 && SleepingAnimations.Length != 0);
		saveAttackRange = attackRange;
		saveShootRange = shootRange;
		
		if(!isDisappeared && shouldDisappear)
		{
			objectWithAnims.animation.CrossFade(getRandomAnimation(ref DisappearAnimations).name);
			isDisappeared = true;
		}
		else if(!isDisappeared)
		{
			if (isSleeping)
			{
				// A sleeping mob notices targets only within wakeupRange until AttackPlayer wakes
				// it and restores saveAttackRange.
				attackRange = wakeupRange;
				if (shouldSaveCenter)
				{
					savedCenter = controller.center;
					disappearedCenter = new Vector3(savedCenter.x, savedCenter.y - disappearedOffset, savedCenter.z);
					shouldSaveCenter = false;
				}
				controller.center = disappearedCenter;
				currentIdleAnimation = getRandomAnimation(ref SleepingAnimations);
			}
			else if(HasLowHPAnimations && characterDamage.IsLowHP)
			{
				currentIdleAnimation = getRandomAnimation(ref LowHPIdleAnimations);
			}
			else if(useUnrest && agression > UnrestAgression)
			{
				currentIdleAnimation = getRandomAnimation(ref UnrestIdleAnimations);
			}
			else
			{
				currentIdleAnimation = getRandomAnimation(ref IdleAnimations);
			}
			objectWithAnims.animation.CrossFade(currentIdleAnimation.name, 0.3f);
		}
		
		// Defaults the target to the Player-tagged object unless targetPlayer is false.
		if (target == null && GameObject.FindWithTag("Player") && targetPlayer)
		{
			target = GameObject.FindWithTag("Player").transform;
		}

		// Without patrol the mob stands watch; Patrol itself falls back to StandWatch when there
		// is no first waypoint.
		if (doPatrol)
		{
			curWayPoint = firstWayPoint;
			StartCoroutine(Patrol());
		}
		else
			StartCoroutine(StandWatch());
		
		if (!targetPlayer)
		{
			myTransform.gameObject.layer = MyNoGunsLayer;
		}
		
		sqrDontComeCloserRange = dontComeCloserRange * dontComeCloserRange;
		
		if (navMeshAgent != null)
		{
			// Fighters stop at shootRange; a follower that is not yet fighting stops at
			// FollowDistance instead.
			if(!IsFollower || (FPSPlayer.Instance.HP < FollwerAttackHp) || (CaresAboutShots && wasShot))
				navMeshAgent.stoppingDistance = shootRange;
			else
				navMeshAgent.stoppingDistance = FollowDistance;				
			if (IsFlyingBot)
			{
				sqrAltitudeGainDistance = AltitudeGainDistance * AltitudeGainDistance;
				sqrAltitudeLowerDistance = AltitudeLowerDistance * AltitudeLowerDistance;
				navMeshAgent.baseOffset = 0;
			}
		}
		// Wandering mobs start at WanderingSpeed, others at their normal speed.
		if (AllowWandering)
			speedAmt = WanderingSpeed;
		else
			speedAmt = speed;
		StartCoroutine(LooseAgression());
	}

	void OnDestroy()
	{
		NPCsList.Remove(this);
	}
	
	void LateUpdate() 
	{
		// Animation freezes while paralyzed and resumes when paralysis ends.
		objectWithAnims.animation.enabled = !characterDamage.IsParalyzed;

		if ((Time.timeScale > 0) && (Time.deltaTime > 0) && (npcAttack.DirtSteps.Length > 0))
		{
			// Footsteps
			var distanceSpeed = (myTransform.position - previousPosition).sqrMagnitude;
			// Squared distance over squared deltaTime is a squared speed: 0.1 units in 0.02 s
			// gives 25, above minimumRunSpeed 3, so the run rate is used.
			float grabbedSpeed = (distanceSpeed / (Time.deltaTime * Time.deltaTime));
			previousPosition = myTransform.position;
			// Handle stepsTimer
			float desiredStepsTimeChange = (grabbedSpeed > minimumRunSpeed) ? StepSoundRunMultiplier : StepSoundWalkMultiplier;
			float velocityMultiplier = Mathf.Clamp01(grabbedSpeed);
			
			// Continuing that example, the timer grows 19 × 1 × 0.02 = 0.38 per frame, so with a
			// period of 2π a step plays about every 17 frames.
			stepsTimer += desiredStepsTimeChange * velocityMultiplier * Time.deltaTime;
			
			if (stepsTimer > FootstepsSoundPeriod)
			{
				stepsTimer -= FootstepsSoundPeriod;
				npcAttack.PlayStepSound();
			}
		}
		
		if (!bReturnToSpawnPosition && bStuckingCheck)
		{
			// Paralysis and chasing do not count as being stuck; a fresh window starts once they
			// end.
			if (characterDamage.IsParalyzed || isFollowing)
				bResetStuckCheckTime = true;
			else
			{
				if (bResetStuckCheckTime)
				{
					bResetStuckCheckTime = false;
					stuckCheckTime = Time.time + StuckCheckDuration;
				}
				// Opens a window by recording where the mob is now.
				if (stuckCheckTime == 0)
				{
					lastKnownPosition = myTransform.position;
					stuckCheckTime = Time.time + StuckCheckDuration;
				}
				else if (Time.time >= stuckCheckTime)
				{
					//compare last known pos with current
					var compareResult = Mathf.Abs(myTransform.position.x - lastKnownPosition.x +
					                              myTransform.position.y - lastKnownPosition.y +
					                              myTransform.position.z - lastKnownPosition.z);
					if (compareResult < StuckCheckDelta)
					{
						// Return to spawn position / random point around
						float returnSpeed = bWandering ? WanderingSpeed : speed;
						if (HasLowHPAnimations && characterDamage.IsLowHP)
						{
							returnSpeed = lowHPspeed;
						}
						// Stuck wanderers that are awake head to a random nearby point; the others
						// head home to the spawn position.
						stopWandering();
						if(AllowWandering && !isSleeping)
							requestReturnToSomePoint(returnSpeed);
						else
							requestReturnToSpawnPoint(returnSpeed);
					}
					else
					{
						// Enough movement opens a new window from here.
						stuckCheckTime = Time.time + StuckCheckDuration;
						lastKnownPosition = myTransform.position;
					}
				}
			}
		}

		// Escape checks run while health is above 0 and at or below MinHealthForEscape; -1
		// disables them.
		if (!bReturnToSpawnPosition && characterDamage.MinHealthForEscape != -1
			&& characterDamage.hitPoints > 0 && characterDamage.hitPoints <= characterDamage.MinHealthForEscape)
		{
			// Time to check whether to run for it!
			if (nextEscapeTime == 0 || Time.realtimeSinceStartup >= nextEscapeTime)
			{
				// EscapeProbability is a percentage: 25 gives a 0.25 chance per check.
				var checkRandomValue = Mathf.Clamp01(characterDamage.EscapeProbability / 100.0f);
				if (UnityEngine.Random.value <= checkRandomValue)
				{
					float returnSpeed;
					if (HasLowHPAnimations && characterDamage.IsLowHP)
					{
						returnSpeed = lowHPspeed;
					}
					else
					{
						returnSpeed = speed;
					}
					// After a successful escape home, the next check waits EscapeActionDelay; a
					// failed roll waits EscapeChecksDelay instead.
					requestReturnToSpawnPoint(returnSpeed, () => 
                                 {
									nextEscapeTime = Time.realtimeSinceStartup + characterDamage.EscapeActionDelay;
								 });
				}
				else
				{
					nextEscapeTime = Time.realtimeSinceStartup + characterDamage.EscapeChecksDelay;
				}
			}
		}
				
		if (deathAnimationEndTime != 0)
		{
			if (Time.realtimeSinceStartup >= deathAnimationEndTime)
			{
				// The fields are cleared before the callback runs, so a callback that starts
				// another death animation is not undone here.
				var endActionCopy = deathAnimationEndAction;
				deathAnimationEndTime = 0;
				deathAnimationEndAction = null;
				foreach (var clip in IdleAnimations)
				{
					if(clip != null)
						objectWithAnims.animation[clip.name].wrapMode = WrapMode.Loop;
				}
				objectWithAnims.animation.Play();

				if(endActionCopy != null)
					endActionCopy();
			}
		}
		else
		{
			// Idle sounds are suppressed while a death animation is pending.
			npcAttack.IdleSoundTick();
		}
	}
	
	/// <summary>
	/// Sets the return flag, which pauses Patrol and StandWatch decisions, blocks deactivation and
	/// ends stuck checks until MoveTowards arrives.
	/// </summary>
	void requestReturnToSpawnPoint(float returnSpeed, Action onReturned = null)
	{
		bReturnToSpawnPosition = true;
		bStuckingCheck = false;
		stuckCheckTime = 0;
		// Resets the anti-sniping range modifier and drops the stopping distance to 0 so the mob
		// walks onto the point.
		AntiSnipingAttackRangeMod = 1;
		speedAmt = returnSpeed;
		if (navMeshAgent != null) 
			navMeshAgent.stoppingDistance = 0;
		StartCoroutine(ReturnToSpawnPoint(spawnPosition, onReturned));
	}
	
	/// <summary>
	/// Passes WanderingDistance scaled by distMod and a 0..360 angle range; the stuck recovery uses
	/// 0.3, i.e. 12 units at the default 40.
	/// </summary>
	Vector3 GetRandomPoint(float distMod=1)
	{
		return Useful.GetPointUsingRandomAngle(myTransform.position, WanderingDistance * distMod, 0, 360, 0);
	}
	
	/// <summary>
	/// Unlike the spawn return, this leaves bReturnToSpawnPosition unset, so the watch loop keeps
	/// checking for targets while the mob moves.
	/// </summary>
	void requestReturnToSomePoint(float returnSpeed, Action onReturned = null)
	{
		bStuckingCheck = false;
		stuckCheckTime = 0;
		AntiSnipingAttackRangeMod = 1;
		speedAmt = returnSpeed;
		var wanderingTargetPoint = GetRandomPoint(0.3f);
		if (navMeshAgent != null) 
			navMeshAgent.stoppingDistance = 0;
		StartCoroutine(ReturnToSpawnPoint(wanderingTargetPoint, onReturned));
	}
	
	/// <summary>
	/// Returns null for an empty array; a null slot at the random index falls back to element 0.
	/// </summary>
	AnimationClip getRandomAnimation(ref AnimationClip[] animations)
	{
		if (animations.Length == 0)
			return null;
		
		var rand = UnityEngine.Random.Range(0, animations.Length);
		var clip = animations[rand];
		return clip != null ? clip : animations[0];
	}
	
	IEnumerator StandWatch()
	{
		while (true) 
		{
			// While returning or paralyzed, waits one short step and then still runs the rest of
			// the pass.
			if (bReturnToSpawnPosition || characterDamage.IsParalyzed) yield return new WaitForSeconds(0.01f);
			// A disappearing mob sinks and plays a disappear clip when it is visible and not
			// shooting; otherwise a visible mob refreshes its idle pose by priority: sleep, low
			// HP, unrest, normal.
			if (!isDisappeared && shouldDisappear && !isShooting)
			{
				controller.center = disappearedCenter;
				if (currentIdleAnimation != null)
					objectWithAnims.animation.Stop(currentIdleAnimation.name);
				objectWithAnims.animation.CrossFade(getRandomAnimation(ref DisappearAnimations).name);
				isDisappeared = true;
			}
			else if(!isDisappeared)
			{
				if(shouldDisappear)
					controller.center = savedCenter;
				else if(isSleeping)
				{
					controller.center = disappearedCenter;
					currentIdleAnimation = getRandomAnimation(ref SleepingAnimations);
				}
				else if(HasLowHPAnimations && characterDamage.IsLowHP)
				{
					currentIdleAnimation = getRandomAnimation(ref LowHPIdleAnimations);
				}
				else if(useUnrest && agression > UnrestAgression)
				{
					currentIdleAnimation = getRandomAnimation(ref UnrestIdleAnimations);
				}
				else
					currentIdleAnimation = getRandomAnimation(ref IdleAnimations);
				objectWithAnims.animation.CrossFade(currentIdleAnimation.name, 0.3f);
			}
			// Without an agent, an airborne controller is pushed downward instead of making
			// decisions.
			if(navMeshAgent == null && !controller.isGrounded && !isDisappeared)
			{
				Vector3 direction = myTransform.TransformDirection(-Vector3.up);
				controller.SimpleMove(direction);
			}
			else if (!npcAttack.HasEnoughAmmo())
			{ 
				// Out of ammo, a resupply-enabled mob stops wandering and heads to spawn at full
				// or low-HP speed until the attack component reports enough ammo.
				if (AllowResupply)
				{
					stopWandering();
					bResupply = true;
					AntiSnipingAttackRangeMod = 1;
					if (HasLowHPAnimations && characterDamage.IsLowHP)
					{
						speedAmt = lowHPspeed;
					}
					else
					{
						speedAmt = speed;
					}
					if (navMeshAgent != null) 
						navMeshAgent.stoppingDistance = 0;
					
					yield return StartCoroutine(Resupply());
				}
			}
			else if (lastSearchTime + DeltaSearch < Time.time || (IsClicker && NextClickTime < Time.time))
			{
				// A due clicker tick also forces a check, since CanSeePlayerTarget emits the
				// click.
				lastSearchTime = Time.time;
				updateRivalTarget();
				// A rival, a visible player, or aggression at the limit starts an attack that runs
				// until AttackPlayer exits.
				if (rivalTarget != null || CanSeePlayerTarget() || (agression >= AggressionLimit)) 
				{
					stopWandering();
					yield return StartCoroutine(AttackPlayer());
				}
			}
			
			// Wandering is skipped while sleeping, resupplying, returning home, or before Start
			// has run.
			if (AllowWandering && !isSleeping && !bResupply && !bReturnToSpawnPosition && bActivated)
			{
				// Check nextWanderingTime
				if (!bWandering)
				{
					// A new wander target is chosen once WanderingDelay has passed since the last
					// wander ended; zero means at once.
					if (nextWanderingTime == 0 || Time.realtimeSinceStartup >= nextWanderingTime)
					{
						wanderingTargetPos = GetRandomPoint(1);
						int fails = 0;
						CripplingAnomaly nearestCrippling;
						Anomalies.RandomAnomaly nearestRandom;
						// Up to five new points are tried when the target is within squared
						// distance 2 of an anomaly, for crippling anomalies only if AvoidAnomalies
						// is set and for random anomalies in all cases; after five, the last point
						// is kept.
						while((AvoidAnomalies && CripplingAnomaly.GetNearestAnomalySqrDistance(wanderingTargetPos, 1, false, out nearestCrippling, false) < 2)
							|| Anomalies.RandomAnomaly.GetNearestAnomalySqrDistance(wanderingTargetPos, 1, false, out nearestRandom) < 2) 
						{
							wanderingTargetPos = GetRandomPoint(1);
							fails++;
							if(fails >= 5)
								break;
						}
						bWandering = true;
						if (HasLowHPAnimations && characterDamage.IsLowHP)
						{
							speedAmt = lowHPspeed;
						}
						else
						{
							speedAmt = WanderingSpeed;
						}
						if (navMeshAgent != null) 
							navMeshAgent.stoppingDistance = 0;
					}
				}
				
				if (bWandering)
				{
					// With a return time scheduled, the mob waits at the wander point until it
					// passes and then walks home.
					if (returnToSpawnPointTime != 0)
					{
						if (Time.realtimeSinceStartup >= returnToSpawnPointTime)
						{
							stopWandering();
							
							float wanderingSpeed;
							if (HasLowHPAnimations && characterDamage.IsLowHP)
							{
								wanderingSpeed = lowHPspeed;
							}
							else
							{
								wanderingSpeed = WanderingSpeed;
							}
							requestReturnToSpawnPoint(
								wanderingSpeed,
								() => {
									stopWandering();
								});
						}
					}
					else
					{
						bStuckingCheck = true;
						var bDestinationReached = MoveTowards(wanderingTargetPos);
						// Destination reached
						if (bDestinationReached)
						{
							// ReturnAfterWanderingOff waits ReturnDelay seconds before heading
							// home; otherwise the wander ends and the delay timer restarts.
							if (ReturnAfterWanderingOff)
								returnToSpawnPointTime = Time.realtimeSinceStartup + ReturnDelay;
							else
								stopWandering();
						}
					}
				}
			}
			// About a 0.01 s pause between passes.
			yield return new WaitForSeconds(0.01f);
		}
	}

	/// <summary>
	/// Walks the waypoint chain on fixed-update steps, breaking off for resupply or attack just
	/// like StandWatch.
	/// </summary>
	IEnumerator Patrol()
	{
		if (curWayPoint)
		{
			while (true) 
			{
				if (bReturnToSpawnPosition || characterDamage.IsParalyzed) yield return new WaitForFixedUpdate();
				var waypointPosition = curWayPoint.transform.position;
				var dist = (waypointPosition - myTransform.position).sqrMagnitude;
				// Within pickNextWaypointDistance the next waypoint is chosen, but this pass still
				// moves toward the old one.
				if (dist < pickNextWaypointDistance*pickNextWaypointDistance)
				{
					curWayPoint = PickNextWaypoint(curWayPoint);
				}
				if (navMeshAgent == null && !controller.isGrounded)
				{
					if(!isDisappeared)
					{
						Vector3 direction = myTransform.TransformDirection(-Vector3.up);
						controller.SimpleMove(direction);
					}
				}
				else if (!npcAttack.HasEnoughAmmo())
				{ 
					if (AllowResupply)
					{
						bResupply = true;
						AntiSnipingAttackRangeMod = 1;
						speedAmt = speed;
						if (HasLowHPAnimations && characterDamage.IsLowHP)
						{
							speedAmt = lowHPspeed;
						}
						if (navMeshAgent != null) 
							navMeshAgent.stoppingDistance = 0;
						
						yield return StartCoroutine(Resupply());
					}
				}
				else if (lastSearchTime + DeltaSearch < Time.time || (IsClicker && NextClickTime < Time.time))
				{
					lastSearchTime = Time.time;
					updateRivalTarget();
					if (rivalTarget != null || CanSeePlayerTarget() || (agression >= AggressionLimit)) 
					{
						yield return StartCoroutine(AttackPlayer());
					}
				}
				// Resupply drives movement itself, so patrol movement is skipped while it is
				// flagged.
				if (!bResupply)
				{
					if (walkOnPatrol)
					{
						// A speed of 1 is below the default minimumRunSpeed, so SetSpeed plays
						// walk clips; the normal speed plays run clips.
						speedAmt = 1;
					}
					else
					{
						speedAmt = speed;
					}
					if (HasLowHPAnimations && characterDamage.IsLowHP)
					{
						speedAmt = lowHPspeed;
					}
					MoveTowards(waypointPosition);
				}
				yield return new WaitForFixedUpdate();
			}
		}
		else
		{
			StartCoroutine(StandWatch());
			yield break;
		}
	}
	
	/// <summary>
	/// Ends a wander, schedules the next after WanderingDelay, and restores the fighting or
	/// following stopping distance.
	/// </summary>
	void stopWandering()
	{
		if (bWandering)
		{
			bWandering = false;
			returnToSpawnPointTime = 0;
			nextWanderingTime = Time.realtimeSinceStartup + WanderingDelay;
			if (navMeshAgent != null) 
			{ 
				if(!IsFollower || (FPSPlayer.Instance.HP < FollwerAttackHp) || (CaresAboutShots && wasShot))
					navMeshAgent.stoppingDistance = shootRange;
				else
					navMeshAgent.stoppingDistance = FollowDistance;
			}
		}
	}
	
	bool CanSeePlayerTarget()
	{
		// No mob sees anything while BetterAI has a QTE mob.
		if (null!=BetterAI.QTEMob) return false;
		attackRangeAmt = attackRange * AntiSnipingAttackRangeMod;
		var clickerAttack = false;
		// A due clicker tick clicks, reschedules itself, and tells the HUD if the player is within
		// the audio source's maxDistance.
		if (IsClicker && (Time.time > NextClickTime))
		{
			var period = State==MobState.Idle ? ClickPeriod : AgressiveClickPeriod;
			NextClickTime = Time.time + period;
			if (SoundSource != null)
			{
				var sc = (State == MobState.Idle) ? ClickSound : AgressiveClickSound;
				// Falls back to whichever click sound is set when the one for the state is
				// missing.
				if (sc == null) sc = ClickSound == null ? AgressiveClickSound : ClickSound;
				if (sc != null)
				{
					SoundSource.clip = sc;
					SoundSource.PlayOneShot(SoundSource.clip, 0.9f / SoundSource.volume);
				}
				var distance = (FPSPlayer.Instance.CachedTransform.position - myTransform.position).sqrMagnitude;
				if (distance <= SoundSource.maxDistance*SoundSource.maxDistance) {
					HUD.Instance.OnClickerSound(CachedTransform, period);
				}
			}
			// On a click tick the sight cone is skipped, so the mob can see the target in any
			// direction.
			clickerAttack = true;
		}
		if (target == null)
			return false;
		Vector3 ray = target.position - myTransform.position;
		ray.y = 0;
		var distanceTarget = ray.sqrMagnitude;
		// Distance is measured on the flat plane against attackRangeAmt.
		if (distanceTarget > attackRangeAmt*attackRangeAmt)
		{
			return false;
		}
		ray.Normalize();
		// Aggression 5 with a limit of 10 gives 0.5; anything over the limit clamps to 1.
		float fAgression = Mathf.Clamp01(agression / AggressionLimit);
		float noConeRadius = MinNoConeRadius + (MaxNoConeRadius-MinNoConeRadius)*fAgression;
		if (!clickerAttack && distanceTarget > noConeRadius * noConeRadius)
		{
			// With cones 20 and 180 at factor 0.5 the half-angle is 100°, cos ≈ -0.17, so targets
			// up to 100° off forward pass; at zero aggression only 20° does.
			var dot = Mathf.Cos((MinSeeingCone + (MaxSeeingCone-MinSeeingCone)*fAgression) * Mathf.Deg2Rad);
			// Outside the no-cone radius a clicker sees only on click ticks; other mobs need the
			// target inside the cone.
			if (IsClicker && !clickerAttack || Vector3.Dot(myTransform.forward, ray) < dot)
			{
				return false;
			}
		}
		RaycastHit hit;
		// The linecast starts 1 + eyeHeight above the pivot, 1.4 units with the default 0.4.
		if (Physics.Linecast(myTransform.position + myTransform.up*(1+eyeHeight), target.position, out hit, searchMask))
		{
			bool bTargetSeen = (hit.transform == target);
			if (bTargetSeen) {
				realLastSeenPos = target.position;
				// Clickers gain WhileSeenAgression for each click that sees the target.
				if (IsClicker && clickerAttack)
				{
					_myAgression += WhileSeenAgression;
				}
			}
			return bTargetSeen;
		}
		return false;
	}

	/// <summary>
	/// Waits holdTime in fixed steps while keeping the mob turned toward its rival or, if visible,
	/// the player.
	/// </summary>
	IEnumerator FollowingWaitForSeconds(float holdTime)
	{
		float time = holdTime + Time.time;
		while (Time.time < time)
		{
			yield return new WaitForFixedUpdate();
			if (rivalTarget != null)
			{
				RotateTowards(rivalTarget.CachedTransform.position);
				continue;
			}
			if (CanSeePlayerTarget())
				RotateTowards(realLastSeenPos);
		}
	}
	
	/// <summary>
	/// One attack cycle: reappear if needed, let a hit reaction finish, wait for reload, then play
	/// the attack clip and fire at its midpoint.
	/// </summary>
	IEnumerator Shoot()
	{
		if(characterDamage.IsParalyzed) yield return 0;
		
		// A disappeared mob plays an appear clip and sound and waits its length divided by
		// appearSpeed before attacking.
		if(isDisappeared)
		{
			AnimationClip appear = getRandomAnimation(ref AppearAnimations);
			objectWithAnims.animation.CrossFade(appear.name);
			isDisappeared = false;
			if (SoundSource != null && AppearSound != null)
			{
				SoundSource.clip = AppearSound;
				SoundSource.PlayOneShot(SoundSource.clip, 0.9f / SoundSource.volume);
			}
			yield return StartCoroutine(FollowingWaitForSeconds(appear.length / appearSpeed));
		}
		
		// Hit animation playing? Wait finish
		var delay = 0f;
		if (currentHitAnimation != null) 
		{
			// Remaining hit-reaction time: a 1.2 s hit clip started 0.5 s ago leaves 0.7 s to
			// wait.
			delay = currentHitAnimation.length - (Time.realtimeSinceStartup - lastHitAnimationPlaybackTime);
			if (delay > 0)
			{
				yield return StartCoroutine(FollowingWaitForSeconds(delay));
			}
			currentHitAnimation = null;
		}
		while (IsReloading) yield return StartCoroutine(FollowingWaitForSeconds(0.05f));
		if (!npcAttack.HasEnoughAmmo()) yield return 0;
		
		AnimationClip attackAnimationClip;
		float attackAnimClipSpeed;
		float delayShootTime;
		// Low-HP clips take precedence over ranged clips and use the melee shot delay.
		if (HasLowHPAnimations && characterDamage.IsLowHP)
		{
			attackAnimationClip = getRandomAnimation(ref LowHPAttackAnimations);
			attackAnimClipSpeed = lowHPAttackAnimSpeed;
			delayShootTime = this.delayShootTime;
		}
		else if(isRangeAttacking)
		{
			attackAnimationClip = getRandomAnimation(ref RangedAttackAnimations);
			attackAnimClipSpeed = rangedAttackAnimSpeed;
			delayShootTime = this.delayRangedShootTime;
		}
		else
		{
			attackAnimationClip = getRandomAnimation(ref AttackAnimations);
			attackAnimClipSpeed = attackAnimSpeed;
			delayShootTime = this.delayShootTime;
		}
		

		
		// Any recorded hit leaves delay nonzero, even negative once it has finished, and then this
		// pass only waits the shot delay; the next AttackPlayer pass can attack.
		if (delay != 0)
			yield return new WaitForSeconds(delayShootTime);
		else
		{
			objectWithAnims.animation.CrossFade(attackAnimationClip.name, 0.3f);
			speedAmt = 0;
			SetSpeed(0);
			bStuckingCheck = false;
			stuckCheckTime = 0;
			// Half of the played length: a 1.0 s clip at speed 0.4 plays for 2.5 s, so the mob
			// fires after 1.25 s.
			float halfDel = attackAnimationClip.length / (attackAnimClipSpeed * 2f);
			yield return StartCoroutine(FollowingWaitForSeconds(halfDel));
			// A hit landing during the first half records a hit animation and cancels this shot.
			if (currentHitAnimation == null)
			{
				// Fire is sent to this object and its children with the ranged flag; the remaining
				// half plus a random 0..0.75 s follows.
				BroadcastMessage("Fire", isRangeAttacking);
				yield return StartCoroutine(FollowingWaitForSeconds(halfDel + UnityEngine.Random.Range(0f, 0.75f)));
			}
		}
	}
	
	/// <summary>
	/// Main combat loop on fixed steps: chase, turn, pick a range mode and shoot while the target
	/// is seen, and search when it is lost.
	/// </summary>
	IEnumerator AttackPlayer()
	{
		float sqrOriginalDistance = -1;
		bool bGainingAltitude = false;
		// A sleeping mob wakes: appear clip, normal attack range, raised controller centre, then
		// waits for the clip.
		if(isSleeping)
		{
			var appear = getRandomAnimation(ref AppearAnimations);
			objectWithAnims.animation.CrossFade(appear.name);
			isSleeping = false;
			attackRange = saveAttackRange;
			controller.center = savedCenter;
			yield return new WaitForSeconds(appear.length / appearSpeed);
		}
		
		var _time = Time.time;
		while (true)
		{
			// Leaves on low ammo, a return home or paralysis; the calling loop then decides what
			// happens next.
			if (!npcAttack.HasEnoughAmmo()
			    || bReturnToSpawnPosition
			    || characterDamage.IsParalyzed
			    || transform == null) 
				yield break;

			updateRivalTarget();
			if (rivalTarget != null || CanSeePlayerTarget())
			{
				State = MobState.Attacking;
				if(Blindness.IsBlind)
					Blindness.OnSeenTarget(CachedTransform.position, realLastSeenPos);

				// _time is reset after each pass, so gain is per step: 0.02 s × 5 = 0.1, i.e.
				// WhileSeenAgression per second of sight.
				var _delta = Time.time - _time;
				var agrAmount = _delta*WhileSeenAgression;
				_myAgression += agrAmount;
				BetterAI.SplitAgression(agrAmount * AgressionSplitMod, AgressionSplitDistance, CachedTransform.position, rivalTarget != null ? rivalTarget.CachedTransform.position : FPSPlayer.Instance.CachedTransform.position);
				// With no target, a rival fight continues, but a player attack ends.
				if (target == null)
				{
					if (rivalTarget == null) speedAmt = 1;
					npcAttack.IsPlayerAttacked = false;
					if (rivalTarget == null) yield break;
				}
				float distance;
				if (rivalTarget != null) distance = (myTransform.position - rivalTarget.myTransform.position).sqrMagnitude;
				else 
				{
					distance = (myTransform.position - target.position).sqrMagnitude;
					// Beyond attackRangeAmt the mob walks toward the player through SearchPlayer
					// and leaves if it still sees nothing.
					if (distance > attackRangeAmt * attackRangeAmt) {
						speedAmt = 1;
						npcAttack.IsPlayerAttacked = false;
						//: slowly approach player
						yield return StartCoroutine(SearchPlayer());
						if (!CanSeePlayerTarget() && rivalTarget == null) yield break;
					}
				}
				
				if (IsFlyingBot)
				{
					// The squared distance at first sight is the reference for gaining altitude.
					if(sqrOriginalDistance == -1)
					{
						sqrOriginalDistance = distance;
						bGainingAltitude = true;
					}
				}
				
				if (rivalTarget == null) npcAttack.IsPlayerAttacked = true;
				speedAmt = speed;
				if (HasLowHPAnimations && characterDamage.IsLowHP)
				{
					speedAmt = lowHPspeed;
				}
				Vector3 lastVisiblePosition;
				if (rivalTarget != null) lastVisiblePosition = rivalTarget.myTransform.position;
				else lastVisiblePosition = realLastSeenPos;
				// Chasing happens outside dontComeCloserRange (squared, 25 at 5 units); inside it
				// the mob only turns.
				if (distance > sqrDontComeCloserRange)
				{
					if(!useUnrest || agression >= AggressionLimit)
					{
						if (IsFlyingBot && navMeshAgent != null)
						{
							// With squares 25, 100 and 225 and MaxHeightOffset 0.6, a squared
							// distance of 85 gives 0.6 × 60/100 = 0.36; closing from 400 to 300
							// while climbing gives 0.6 × 100/225 ≈ 0.27.
							var heightOffset = MaxHeightOffset;
							if (distance - sqrDontComeCloserRange < sqrAltitudeLowerDistance)
							{
								bGainingAltitude = false;
								heightOffset *= (distance - sqrDontComeCloserRange) / sqrAltitudeLowerDistance;
							}
							else if (bGainingAltitude && Mathf.Abs(sqrOriginalDistance - distance) < sqrAltitudeGainDistance)
							{
								var delta = (sqrOriginalDistance - distance);
								heightOffset *= delta < 0 ? 0 : (delta / sqrAltitudeGainDistance);
							}
							else
							{
								bGainingAltitude = false;
							}
							navMeshAgent.baseOffset = heightOffset;
						}
						//: chase the target
						bStuckingCheck = true;
						isFollowing = true;
						MoveTowards(lastVisiblePosition);
					}
					else
					{						
						if (IsFlyingBot && navMeshAgent != null)
							navMeshAgent.baseOffset = 0;
						RotateTowards(lastVisiblePosition);
					}
				}
				else
				{
					if (IsFlyingBot && navMeshAgent != null)
						navMeshAgent.baseOffset = 0;
					//: attack if it is possible
					RotateTowards(lastVisiblePosition);
				}

				Vector3 forward = myTransform.TransformDirection(Vector3.forward);
				Vector3 targetDirection = lastVisiblePosition - myTransform.position;
				targetDirection.y = 0;
				float angle = Vector3.Angle(targetDirection, forward);

				// A follower fights only when player HP is below FollwerAttackHp or it cares about
				// shots and was shot; otherwise it halts within FollowDistance and never shoots.
				if (IsFollower)
				{
					if(FPSPlayer.Instance.HP < FollwerAttackHp || (CaresAboutShots && wasShot))
					{
						// Ranged mobs switch by distance: with toMeleeRange 20, at 12 units they
						// use melee range 15 and stop at 14; at 22 units they use range 25 and
						// stop at 24.
						if(haveRangedAttack && distance < toMeleeRange * toMeleeRange)
						{
							shootRange = saveShootRange;
							isRangeAttacking = false;
							if (navMeshAgent != null)
								navMeshAgent.stoppingDistance = Mathf.Max(shootRange - 1, 0);
						}
						else if(haveRangedAttack)
						{
							shootRange = rangedShootRange;
							isRangeAttacking = true;
							if (navMeshAgent != null)
								navMeshAgent.stoppingDistance = Mathf.Max(shootRange - 1, 0);
						}
						else if (navMeshAgent != null)
							navMeshAgent.stoppingDistance = Mathf.Max(shootRange - 0.5f, 0);
						// Shooting needs squared distance inside shootRange, an angle under
						// shootAngle, and full aggression for unrest mobs.
						if (distance < shootRange*shootRange && angle < shootAngle)
						{
							if(!useUnrest || agression >= AggressionLimit)
							{
								isShooting = true;
								if(Invisible.IsInvisible)
									Invisible.StateChange(myTransform, State, isShooting);
								yield return StartCoroutine(Shoot());
							}
							else
							{
								isShooting = false;
								if(Invisible.IsInvisible)
									Invisible.StateChange(myTransform, State, isShooting);
							}
						}
						else
						{
							isShooting = false;
							if(Invisible.IsInvisible)
								Invisible.StateChange(myTransform, State, isShooting);
						}
					}
					else
					{
						if(distance <= FollowDistance * FollowDistance)
						{
							SetSpeed(0f);
						}
						else if (navMeshAgent != null)
							navMeshAgent.stoppingDistance = FollowDistance;
						isShooting = false;
						if(Invisible.IsInvisible)
							Invisible.StateChange(myTransform, State, isShooting);
					}
				}
				else
				{
					// Same range switching and shooting rule as for fighting followers.
					if(haveRangedAttack && distance < toMeleeRange * toMeleeRange)
					{
						shootRange = saveShootRange;
						isRangeAttacking = false;
						if (navMeshAgent != null)
							navMeshAgent.stoppingDistance = Mathf.Max(shootRange-1, 0);
					}
					else if(haveRangedAttack)
					{
						shootRange = rangedShootRange;
						isRangeAttacking = true;
						if (navMeshAgent != null)
							navMeshAgent.stoppingDistance = Mathf.Max(shootRange-1, 0);
					}
					else if (navMeshAgent != null)
						navMeshAgent.stoppingDistance = Mathf.Max(shootRange-0.5f, 0);
					if (distance < shootRange*shootRange && angle < shootAngle)
					{
						if(!useUnrest || agression >= AggressionLimit)
						{
							isShooting = true;
							if(Invisible.IsInvisible)
								Invisible.StateChange(myTransform, State, isShooting);
							yield return StartCoroutine(Shoot());
						}
						else
						{
							isShooting = false;
							if(Invisible.IsInvisible)
								Invisible.StateChange(myTransform, State, isShooting);
						}
					}
					else
					{
						isShooting = false;
						if(Invisible.IsInvisible)
							Invisible.StateChange(myTransform, State, isShooting);
					}
				}
			}
			else
			{
				// Lost sight: clears shooting and the altitude reference, then waits or searches.
				isShooting = false;
				sqrOriginalDistance = -1;
				AntiSnipingAttackRangeMod = 1;
				speedAmt = speed;
				if (HasLowHPAnimations && characterDamage.IsLowHP)
				{
					speedAmt = lowHPspeed;
				}
				// An unrest mob below the limit stands for PlayerSearchTime instead of searching.
				if (useUnrest && agression < AggressionLimit)
				{
					// Idle walk? Go idle, no search for player
					yield return new WaitForSeconds(PlayerSearchTime);
				}
				else
				{
					// Search for player
					yield return StartCoroutine(SearchPlayer());
				}
				// Still nothing seen and aggression under the limit ends combat in Idle; otherwise
				// the loop tries again.
				if(rivalTarget == null && !CanSeePlayerTarget() && agression < AggressionLimit) 
				{
					speedAmt = speed;
					npcAttack.IsPlayerAttacked = false;
					isFollowing = false;
					State = MobState.Idle;
					SetSpeed(0f);
					yield break;
				}
			}
			// Marks the end of this pass for the next aggression gain.
			_time = Time.time;
			yield return new WaitForFixedUpdate();
		}
	}
	
	/// <summary>
	/// Moves each frame until MoveTowards reports arrival, restores the stopping distance, then
	/// runs onReturned once.
	/// </summary>
	IEnumerator ReturnToSpawnPoint(Vector3 point, Action onReturned = null)
	{
		var bDestinationReached = false;
		while (!bDestinationReached)
		{
			if (characterDamage.IsParalyzed) yield return new WaitForFixedUpdate();
			bDestinationReached = MoveTowards(point);
			if (bDestinationReached)
			{
				bReturnToSpawnPosition = false;
				if (navMeshAgent != null)
				{
					if(!IsFollower || (FPSPlayer.Instance.HP < FollwerAttackHp) || (CaresAboutShots && wasShot))
						navMeshAgent.stoppingDistance = shootRange;
					else
						navMeshAgent.stoppingDistance = FollowDistance;
				}
				if(onReturned != null)
					onReturned();
			}
			yield return false;
		}
	}
	
	/// <summary>
	/// Walks to spawn until ammo is enough; once there, health recovery and resupply are called on
	/// each frame until then.
	/// </summary>
	IEnumerator Resupply()
	{
		while (!npcAttack.HasEnoughAmmo())
		{
			if (characterDamage.IsParalyzed) yield return new WaitForFixedUpdate();
			var bDestinationReached = MoveTowards(spawnPosition);
			if (bDestinationReached)
			{
				if (navMeshAgent != null)
				{
					if(!IsFollower || (FPSPlayer.Instance.HP < FollwerAttackHp) || (CaresAboutShots && wasShot))
						navMeshAgent.stoppingDistance = shootRange;
					else
						navMeshAgent.stoppingDistance = FollowDistance;
				}
				characterDamage.Recover();
				npcAttack.Resupply();
			}
			yield return false;
		}
	}
	
	Vector3 soundTarget = Vector3.zero;
	/// <summary>
	/// Chases the last seen point while own aggression is at the limit (LookingForPlayer),
	/// otherwise the last heard sound (Angry), for up to PlayerSearchTime.
	/// </summary>
	IEnumerator SearchPlayer()
	{
		var timeout = PlayerSearchTime;
		bStuckingCheck = true;
		while (timeout > 0)
		{
			if (characterDamage.IsParalyzed) yield return new WaitForFixedUpdate();

			Vector3 position;
			if (_myAgression >= AggressionLimit)
			{
				position = realLastSeenPos;
				State = MobState.LookingForPlayer;
			}
			else 
			{
				// A blind mob gets its sound target from the blindness controls instead of the raw
				// heard position.
				if (!Blindness.IsBlind)
				{
					soundTarget = agr.LastHeardPosition;
				}
				else
				{
					var agrPos = agr.LastHeardPosition;
					soundTarget = Blindness.GetTargetPosition(CachedTransform.position, agrPos);
				}
				
				position = soundTarget;
				State = MobState.Angry;
			}
			
			var rv = MoveTowards(position);
			updateRivalTarget();
			// Ends early on a rival, a sighting, a return home, or total aggression below the
			// limit.
			if (rivalTarget != null || CanSeePlayerTarget() || bReturnToSpawnPosition || agression < AggressionLimit) 
				yield break;
			
			timeout -= Time.deltaTime;
			if (rv && position == realLastSeenPos)
			{
				// Reaching the last seen spot caps own aggression at limit minus 0.1 (9.9 for 10),
				// so later passes follow sounds.
				_myAgression = Mathf.Min(_myAgression, AggressionLimit - 0.1f);
				if(Blindness.IsBlind && Blindness.SearchingFailed)
					agr.ForgetAllSounds();
			}

			yield return new WaitForFixedUpdate();
		}
	}
	
	/// <summary>
	/// Stops movement and stuck checks and faces the point on the mob's own height.
	/// </summary>
	void RotateTowards(Vector3 position)
	{
		SetSpeed(0);
		bStuckingCheck = false;
		stuckCheckTime = 0;
		position.y = myTransform.position.y;
		myTransform.LookAt(position);
	}
	
	/// <summary>
	/// Returns true once the point counts as reached, stopping the mob there; otherwise steers one
	/// step and returns false.
	/// </summary>
	bool MoveTowards(Vector3 position)
	{
		bStuckingCheck = true;
		var direction = position - myTransform.position;
		direction.y = 0;
		// Reached when within 0.3 units flat (0.09 squared), when the mob is unrest but under the
		// limit, or when the agent's remaining distance to the same destination is under max(0.3,
		// stoppingDistance).
		if (direction.sqrMagnitude < 0.09f
		    || (useUnrest && agression > UnrestAgression && agression < AggressionLimit)
		    || (position == savedDest && navMeshAgent != null && navMeshAgent.remainingDistance < Mathf.Max(0.3f, navMeshAgent.stoppingDistance)))
		{
			SetSpeed(0);
			savedPath = position;
			savedDest = position;
			savedPath.y = myTransform.position.y;
			myTransform.LookAt(savedPath);
			bStuckingCheck = false;
			stuckCheckTime = 0;
			bReturnToSpawnPosition = false;
			return true;
		}

		// Local speed shadows the field: speedAmt scaled by the damage slowdown multiplier.
		float speed = characterDamage.SlowdownMultiplier * speedAmt;
		if (navMeshAgent != null && navMeshAgent.enabled)
		{
			// A partial path to the same destination counts as reached once the agent is within 3
			// units of a navmesh edge.
			if (position == savedDest && navMeshAgent.pathStatus == NavMeshPathStatus.PathPartial)
			{
				NavMeshHit hit;
				navMeshAgent.FindClosestEdge(out hit);
				if (hit.distance < 3)
				{
					SetSpeed(0);
					bStuckingCheck = false;
					stuckCheckTime = 0;
					bReturnToSpawnPosition = false;
					return true;
				}
			}
			navMeshAgent.speed = speed;
			// Re-paths only when the destination changes; agent rotation is off because the mob
			// faces the steering target itself.
			if (position != savedDest)
			{
				navMeshAgent.updateRotation = false;
				navMeshAgent.SetDestination(position);
				savedDest = position;
			}
			savedPath = navMeshAgent.steeringTarget;
			savedPath.y = CachedTransform.position.y;
			myTransform.LookAt(savedPath);
		}
		else
		{
			// Without an agent, the mob turns gradually and moves forward only when facing within
			// dot 0.9 (about 25.8°), scaled by the dot: 0.95 at speed 6 gives 5.7.
			myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.LookRotation(direction), rotationSpeed * Time.deltaTime);
			Vector3 forward = myTransform.TransformDirection(Vector3.forward);
			
			float dot = Vector3.Dot(forward, direction.normalized);
			// to prevent enemy walk in a sphere
			dot = Mathf.Clamp01(dot);
			if (dot < 0.9f) speed = 0; else speed *= dot;
			direction = forward * speed;
			controller.SimpleMove(direction);
		}
		SetSpeed(speed);
		return false;
	}
	
	/// <summary>
	/// Ping-pongs along numbered waypoints: forward to number + 1, turning back when the current
	/// number equals a neighbour's connection count, and back to number − 1 until waypoint 1; with
	/// no match it keeps the current waypoint.
	/// </summary>
	AutoWayPoint PickNextWaypoint(AutoWayPoint currentWaypoint)
	{
		var result = currentWaypoint;
		foreach (AutoWayPoint wp in currentWaypoint.connected)
		{
			if (!countBackwards)
			{
				if (currentWaypoint.waypointNumber != wp.connected.Count)
				{
					if (currentWaypoint.waypointNumber + 1 == wp.waypointNumber)
					{
						result = wp;
						break;
					}
				}
				else
				{
					if ((currentWaypoint.waypointNumber == wp.connected.Count)
					    && (currentWaypoint.waypointNumber - 1 == wp.waypointNumber))
					{
						result = wp;
						countBackwards = true;
						break;
					}
				}
			}
			else
			{
				if (currentWaypoint.waypointNumber != 1)
				{
					//If we're not on first waypoint on the way back
					if (currentWaypoint.waypointNumber - 1 == wp.waypointNumber)
					{
						result = wp;
						break;
					}
				}
				else
				{
					if ((currentWaypoint.waypointNumber == 1)
					    && (currentWaypoint.waypointNumber + 1 == wp.waypointNumber))
					{
						result = wp;
						countBackwards = false;
						break;
					}
				}
			}
		}
		return result;
	}
	
	void OnControllerColliderHit (ControllerColliderHit hit)
	{
		Rigidbody body = hit.collider.attachedRigidbody;
		if (body == null || body.isKinematic || body.gameObject.tag == "Player") return;
		// Pushes only non-kinematic, non-player bodies, skips mostly downward hits, and sets a
		// flat velocity of move direction times pushPower.
		if (hit.moveDirection.y < -0.3F) return;
		Vector3 pushDir = new Vector3 (hit.moveDirection.x, 0, hit.moveDirection.z);
		body.velocity = pushDir * pushPower;
	}
	
	/// <summary>
	/// Chooses animation from speed: above minimumRunSpeed runs (6 with default 3), above 0 walks
	/// (low-HP walk if available), 0 stops the agent and shows idle or disappear; paralysis forces
	/// 0.
	/// </summary>
	void SetSpeed(float speed)
	{
		if (characterDamage.IsParalyzed) speed = 0;
		if (speed > minimumRunSpeed)
		{
			var runAnim = getRandomAnimation(ref RunAnimations);
			objectWithAnims.animation.CrossFade(runAnim.name);
		}
		else if (speed > 0)
		{
			if(HasLowHPAnimations && characterDamage.IsLowHP)
			{
				var walkAnim = getRandomAnimation(ref LowHPWalkAnimations);
				objectWithAnims.animation.CrossFade(walkAnim.name);
			}
			else if(WalkAnimations != null && WalkAnimations.Length > 0)
			{
				var walkAnim = getRandomAnimation(ref WalkAnimations);
				objectWithAnims.animation.CrossFade(walkAnim.name);
			}
		}
		else
		{
			if(navMeshAgent != null && navMeshAgent.enabled)
			{ 
				navMeshAgent.Stop();
				if(IsFlyingBot)
					navMeshAgent.baseOffset = 0;
			}
			// A stopped disappearing mob sinks and plays a disappear clip unless shooting; it
			// stays disappeared until Shoot plays an appear clip.
			if(!isDisappeared && shouldDisappear && !isShooting)
			{
				if (currentIdleAnimation != null)
					objectWithAnims.animation.Stop(currentIdleAnimation.name);
				objectWithAnims.animation.CrossFade(getRandomAnimation(ref DisappearAnimations).name);
				controller.center = disappearedCenter;
				isDisappeared = true;
			}
			else if(!isDisappeared)
			{
				if(shouldDisappear)
					controller.center = savedCenter;
				else
				{
					if(isSleeping)
					{
						controller.center = disappearedCenter;
						currentIdleAnimation = getRandomAnimation(ref SleepingAnimations);
					}
					else if(HasLowHPAnimations && characterDamage.IsLowHP)
					{
						currentIdleAnimation = getRandomAnimation(ref LowHPIdleAnimations);
					}
					else if(useUnrest && agression > UnrestAgression)
					{
						currentIdleAnimation = getRandomAnimation(ref UnrestIdleAnimations);
					}
					else
					{
						currentIdleAnimation = getRandomAnimation(ref IdleAnimations);
					}
					objectWithAnims.animation.CrossFade(currentIdleAnimation.name);
				}
			}
		}
	}
	
	/// <summary>
	/// Clears debuffs, own aggression and remembered sounds, and returns to Idle.
	/// </summary>
	public void ClearAll()
	{
		characterDamage.MyDebuffsController.ClearDebuffs();
		_myAgression = 0;
		agr.ForgetAllSounds();
		State = MobState.Idle;
	}
#endregion
}
