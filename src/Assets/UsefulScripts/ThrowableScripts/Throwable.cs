/*
 * Drives a thrown object from release until it is picked up or removed. Until it hits something,
 * FixedUpdate moves it along a ballistic arc that SetUpSpeeds computes from the start position to
 * TargetPosition, or to a TargetTransform recomputed every step. Grenades and molotovs with
 * ShouldCheck detonate on reaching the target; otherwise OnCollisionEnter handles the first impact
 * by exploding, damaging a character on layer 13, or handing the object to physics. After bHit, a
 * reusable object shows an outline and can be looted: automatically from FixedUpdate, or through
 * the shared static nearest-object fields that LateUpdate fills when auto-loot is off.
 */
using UnityEngine;

using Debuffs;

using System.Collections.Generic;

public class Throwable : CachedMonoBehaviour
{
	public float MinDamage { get; set; }
	public float MaxDamage { get; set; }

	/// <summary>
	/// Squared horizontal distance (100 units) at which SetUpSpeeds reaches MaxXSpeed; longer
	/// throws stay at MaxXSpeed.
	/// </summary>
	private const float SqrMaxPossibleDist = 10000;

	/// <summary>
	/// Shared by all instances: the closest pickable object inside the camera view, chosen in
	/// LateUpdate, cleared in OnDestroy when it is this instance.
	/// </summary>
	public static Throwable NearestThrowableObject;
	public static Throwable NearestNonVisbileThrowableObject;
	public static float NearestThrowableObjectSquareDistance;
	public static float NearestNonVisibleThrowableObjectSquareDistance;

	//should be reseted after we first time set it to null
	private static bool bResetNearestPickupObject;

	public enum Types
	{
		SMALL_OBJECT,
		JAVELIN,
		GRENADE,
		MOLOTOV_COCKTAIL,
	}

	public Types Type;

	public MeshRenderer OutlineMesh;

	public float ExplosionRadius { get; set; }
	public float ExplosionDamage { get; set; }

	[SerializeField]
	[HideInInspector]
	public SelfDestroyer ExplosionEffect;
	public AudioClip ExplosionSound;
	public AudioClip[] MobHitSounds;
	private int lastMobHitSoundIndex = -1;

    [HideInInspector]
    [SerializeField]
    public int ItemID = -1;

	/// <summary>
	/// Seconds after a hit before the rigidbody is removed; -1 means no removal is scheduled.
	/// </summary>
	public float RigidBodyTTL = -1f;
	/*
	 * Time to live
	 * Bonus is deleted in TTL secunds
	 */
    public float TTL = 10f;

	public bool CanBeReused = true;
	public float MinPickupDistance = 1.5f;
	private float sqrMinPickupDistance;

	/// <summary>
	/// Set on the first FixedUpdate; OnCollisionEnter ignores collisions before that.
	/// </summary>
	private bool bInitialized;
	/// <summary>
	/// Set once the object has exploded or landed; it stops manual flight and the TTL check, and
	/// enables pickup through CanInteract.
	/// </summary>
	private bool bHit;
	private bool bPlayedWaterHitEffect;
	/// <summary>
	/// Set when the javelin raycast finds an obstacle ahead, so physics moves the object from then
	/// on.
	/// </summary>
	private bool bDisableManualPositionChange;

	/// <summary>
	/// Read against Time.time in FixedUpdate; computed in Awake, so changing TTL later has no
	/// effect.
	/// </summary>
	private float liquidationTime;
    private float initializationTime;
	private float nextDistanceUpdateTime;

	private float rigidBodyDeactivationTime;

	public float HitSoundRange = 5;
    public float HitSoundAggressionPoints = 10;
    public float HitSoundMemoryTime = 7;
    public float JavelinSplashDamageRadius = 0.5f;

	private AudioSource audioSource;
	private MeshRenderer meshRenderer;
	private GameObject enteredGameObject;
	private HashSet<GameObject> eneteredGameobjectsSet = new HashSet<GameObject>();

    private MaterialPropertyBlock propertyBlock;

    private GlobalPlayerData globalPlayerData;
    private GameSettings gameSettings;
    private Transform playerTransform;

    private Camera mainCamera;

    private Rigidbody rb;

    private float defaultOutlineWidth = 0.003f;
    static private int shaderOutlinePropertyID = -1;
    
    private Debuffs.DebuffsManager debuffsManager;

    /// <summary>
    /// Layers the grenade explosion searches and checks line of sight against.
    /// </summary>
    public LayerMask ExplosionMask = 1 << 0 | 1 << 9 | 1 << 10 | 1 << 11 | 1 << 12 | 1 << 13;

    void Awake()
    {
        // The property ID is static, so it is looked up once and shared by all instances.
        if (shaderOutlinePropertyID == -1)
        {
            shaderOutlinePropertyID = Shader.PropertyToID("_Outline");
        }

        rb = GetComponent<Rigidbody>();

        liquidationTime = Time.time + TTL;
        sqrMinPickupDistance = MinPickupDistance * MinPickupDistance;

        audioSource = GetComponent<AudioSource>();

		// An explicit OutlineMesh wins; otherwise the object's own renderer, then the first one in
		// its children. One of them must exist, since the next step reads its material.
		if (OutlineMesh != null)
		{
			meshRenderer = OutlineMesh;
		}
		else
		{
            meshRenderer = GetComponent<MeshRenderer>();
			if (meshRenderer == null)
			{
				meshRenderer = GetComponentInChildren<MeshRenderer>();
			}
		}

        // The material's outline width is kept as the full width; the block then sets it to 0 so
        // nothing is outlined until the object lands.
        defaultOutlineWidth = meshRenderer.sharedMaterial.GetFloat(shaderOutlinePropertyID);
        propertyBlock = new MaterialPropertyBlock();

		globalPlayerData = GlobalPlayerData.S;
		gameSettings = GameSettings.S;
			
		propertyBlock.SetFloat(shaderOutlinePropertyID, 0);
        meshRenderer.SetPropertyBlock(propertyBlock);

		if (Type == Types.MOLOTOV_COCKTAIL)
		{
			debuffsManager = GetComponent<Debuffs.DebuffsManager>();
		}

        this.initializationTime = Time.time;
    }

	[System.NonSerialized]
	[HideInInspector]
	public Transform TargetTransform;

	Vector3 initialPos = Vector3.zero;
	[System.NonSerialized]
	[HideInInspector]
	public Vector3 TargetPosition = Vector3.zero;

	Vector3 SpeedX = Vector3.zero;
	float SpeedY;

	/// <summary>
	/// Horizontal speed V grows with squared distance between MinXSpeed and MaxXSpeed; t is the
	/// horizontal distance, so flight time is t/V. SpeedY is chosen so height matches yDist at that
	/// time. Example: 20 units away, level, speeds 5..40: V = 0.04*35+5 = 6.4, time 3.125 s, SpeedY
	/// = 9.8*20/12.8 = 15.31.
	/// </summary>
	void SetUpSpeeds(Vector3 targetPos)
	{
		TargetPosition = targetPos;

		Vector3 delta = targetPos - initialPos;
		float yDist = delta.y;
		delta.y = 0;
		float sqrDist = delta.sqrMagnitude;

		float V = Mathf.Clamp01(sqrDist / SqrMaxPossibleDist) * (MaxXSpeed - MinXSpeed) + MinXSpeed;
		float t = Mathf.Sqrt(sqrDist);

		SpeedX = delta * V / t;
		// Equals yDist/T + g*T/2 with T = t/V, the vertical launch speed that lands at the target
		// height under GravityAcceleration.
		SpeedY = (V * yDist / t) + (GravityAcceleration * t / (V * 2));
	}

	float totalTime;
	Collider targetCollider;

    /// <summary>
    /// TargetPosition or TargetTransform must be set before Start runs, because the arc is anchored
    /// here at the current position.
    /// </summary>
    void Start()
    {
        initialPos = CachedTransform.position;
		// With a TargetTransform the speeds are recomputed every FixedUpdate instead, so the arc
		// follows a moving target.
		if (TargetTransform == null)
		{
			SetUpSpeeds(TargetPosition);
		}

        totalTime = 0;

		if (TargetTransform != null)
		{
            targetCollider = TargetTransform.collider;
		}

		playerTransform = FPSPlayer.Instance.CachedTransform;
        mainCamera = FPSPlayer.Instance.mainCamera;

		Collider myCollider = collider;
		// The smallest collider half-extent sets when a flight step is long enough to need the
		// javelin raycast.
		minimumExtent = Mathf.Min(Mathf.Min(myCollider.bounds.extents.x, myCollider.bounds.extents.y), myCollider.bounds.extents.z);
    }

	[System.NonSerialized]
	[HideInInspector]
    public bool ShouldCheck;

	float minimumExtent;

	Vector3 lastDirection = Vector3.zero;

	void FixedUpdate()
	{
		bInitialized = true;
		if (!bHit)
		{
			// totalTime is the time since release and feeds the closed-form position below, so
			// steps do not accumulate error.
			totalTime += Time.deltaTime;

			bool bReachedTarget = false;

			//used for grenades and molotoves only.
			if (ShouldCheck)
			{				
				// Arrival means coming within Size of TargetPosition; the object then snaps onto
				// it.
				if ((CachedTransform.position - TargetPosition).sqrMagnitude < Size * Size)
				{
					Vector3 point = TargetPosition;

					if (!bHit)
					{
						if (Type == Types.GRENADE)
						{
							GrenadeExplosion();
						}
						else if (Type == Types.MOLOTOV_COCKTAIL)
						{
							MolotovExplosion();
						}

						if (ExplosionEffect != null)
						{
							if (Type == Types.GRENADE || Type == Types.MOLOTOV_COCKTAIL)
							{
								SelfDestroyer effect = (SelfDestroyer)Instantiate(ExplosionEffect);

								Transform effectTransform = effect.transform;
                                effectTransform.parent = G.S.GetObjectParent(effectTransform.gameObject);
								// The effect prefab's own position acts as an offset from the
								// detonation point.
								effectTransform.position += CachedTransform.position;
							}
						}
					}

					CachedTransform.position = point;
					bReachedTarget = true;
				}
			}

			if (!bReachedTarget && !bDisableManualPositionChange)
			{
				// Aims at the target collider's bounds centre when it has one, otherwise at its
				// pivot.
				if (TargetTransform != null)
				{
					if (targetCollider != null)
					{
						SetUpSpeeds(targetCollider.bounds.center);
					}
					else
					{
						SetUpSpeeds(TargetTransform.position);
					}
				}

				// Position follows initialPos + SpeedX*t horizontally and SpeedY*t - g*t*t/2
				// vertically.
				Vector3 next = initialPos + SpeedX * totalTime;
				next.y += (SpeedY - GravityAcceleration * totalTime / 2f) * totalTime;

				lastDirection = next - CachedTransform.position;
				//check only javelins without collision in the middle
				if (Type != Types.GRENADE && Type != Types.MOLOTOV_COCKTAIL)
				{
					float sqrDist = lastDirection.sqrMagnitude;
					float sqrMiniumSize = minimumExtent * 4f;
					// Only a step longer than minimumExtent is checked, since a shorter step
					// cannot pass through a collider the physics would miss.
					if (sqrDist > minimumExtent * minimumExtent)
					{
						float dist = Mathf.Sqrt(sqrDist);
						// Layer 13, the layer OnCollisionEnter treats as a mob, is excluded, so
						// mobs are still met by a real collision.
						int mask = CollisionMask.value & ~(1 << 13);
						RaycastHit hitInfo;
						//we multiply by 2 because we got two unobvious bugs here:
						//without multiplying by two the closest object to the player doesn't hit a javelin.
						//with the multiply by two an object in less then a meter to the player doesn't hit a javelin.
						if (Physics.Raycast(CachedTransform.position, lastDirection, out hitInfo, dist * 2f, mask))
						{
							//they are 1. multiply as vectors but not scalars separately.
							//2. divide by a magnitude, not by a squared magnitude
							next = hitInfo.point - lastDirection / dist * sqrMiniumSize;
							//to avoid the case when javelin can jump over a really tiny collider.
							rb.constraints = RigidbodyConstraints.None;
							// From here the rigidbody is free and manual movement stops; the
							// object rests a distance of minimumExtent*4 back from the hit point.
							bDisableManualPositionChange = true;
						}
					}
				}

				if (Type == Types.JAVELIN)
				{
					//rotate only if broja still in flying
					if (lastDirection != Vector3.zero)
					{
						CachedTransform.rotation = Quaternion.LookRotation(lastDirection);
					}
				}

				CachedTransform.position = next;
			}

			RaycastHit waterHit;
			// Plays the weapon impact effect once, the first time anything on layer 4 is found
			// within 50 units above the object.
			if (!bPlayedWaterHitEffect && FPSPlayer.Instance != null && Physics.Raycast(CachedTransform.position, Vector3.up, out waterHit, 50f, 1 << 4))
			{
				WeaponEffects weaponEffects = FPSPlayer.Instance.weaponObj.GetComponent<WeaponEffects>();
				weaponEffects.ImpactEffects(waterHit);
				bPlayedWaterHitEffect = true;
			}
		}

		// TTL only removes objects that never hit; landed ones leave through pickup or the
		// rigidbody removal below.
		if (!bHit && liquidationTime > 0 && Time.time >= liquidationTime)
        {
			liquidationTime = 0;
            Destroy(CachedGameObject);
        }
        // update outline and check pickup if necessary
        else if (CanBeReused && FPSPlayer.Instance != null && Time.realtimeSinceStartup >= nextDistanceUpdateTime && !FPSPlayer.Instance.IsDead)
        {						
			// Within half the player's collider height, the vertical gap is ignored and only
			// horizontal distance counts.
			Vector3 interactableObjectTransform = CachedTransform.position;
			if (Mathf.Abs(playerTransform.position.y - interactableObjectTransform.y) <= FPSPlayer.Instance.Collision.bounds.size.y * 0.5f)
			{
				interactableObjectTransform.y = playerTransform.position.y;
			}

            sqrDistanceToPlayer = (interactableObjectTransform - playerTransform.position).sqrMagnitude;

			// Auto-loot needs the object to have landed and be within MinPickupDistance.
			if (bHit && sqrDistanceToPlayer <= sqrMinPickupDistance && globalPlayerData.Settings.AutoLootPickup)
			{
                TryToPick();
			}
			else
			{
				float width = 0;
				if (bHit)
				{
					if (sqrDistanceToPlayer <= GameSettings.S.SqrMaxOutlineVisibilityDistance)
					{
						width = defaultOutlineWidth;
					}
					else if (sqrDistanceToPlayer <= GameSettings.S.SqrTotalOutlineVisibilityDistance)
					{
						// Fades in squared distance. Example: max 25, total 100, sqrDist 62.5
						// gives default*(1-37.5/75), half width. Beyond total the width stays 0.
						width = defaultOutlineWidth * (1f - (sqrDistanceToPlayer - GameSettings.S.SqrMaxOutlineVisibilityDistance) / (GameSettings.S.SqrTotalOutlineVisibilityDistance - GameSettings.S.SqrMaxOutlineVisibilityDistance));
					}
				}

				propertyBlock.Clear();
				propertyBlock.SetFloat(shaderOutlinePropertyID, width);
				meshRenderer.SetPropertyBlock(propertyBlock);
			}

			// Uses real time, so the 0.1 s interval holds regardless of time scale.
			nextDistanceUpdateTime = Time.realtimeSinceStartup + 0.1f;			
        }

		if (rigidBodyDeactivationTime > 0 && Time.time >= rigidBodyDeactivationTime)
		{
			if (bHit)
			{
				// Explosives hide their meshes and lose the rigidbody; the object is destroyed
				// once its explosion sound is not playing.
				if (Type == Types.GRENADE || Type == Types.MOLOTOV_COCKTAIL)
				{
					MeshRenderer precursorMesh = GetComponent<MeshRenderer>();
					if (precursorMesh != null)
					{
						precursorMesh.enabled = false;
					}

					if (OutlineMesh != null)
					{
						OutlineMesh.enabled = false;
					}
	
					Destroy(rb);
					rb = null;
					
					if (!audioSource.isPlaying)
					{
						Destroy(CachedGameObject);
					}
				}
				else
				{
					// Other types keep lying where they are, without physics, under the parent
					// from G.S.GetObjectParent.
					Destroy(rb);
					rb = null;
				
					CachedTransform.parent = G.S.GetObjectParent(CachedGameObject);
				}
			}
		}

		if (!globalPlayerData.Settings.AutoLootPickup)
		{
			// Asks the first LateUpdate of the next frame to clear the shared nearest-object
			// fields before instances compete again.
			bResetNearestPickupObject = true;
		}
    }

    private float sqrDistanceToPlayer = -1;

    /// <summary>
    /// True only for a reusable object that has landed or exploded.
    /// </summary>
    public bool CanInteract()
    {
        return CanBeReused && bHit;
    }

	private void LateUpdate()
	{
		if (!globalPlayerData.Settings.AutoLootPickup)
		{
			if (bResetNearestPickupObject)
			{
				NearestThrowableObject = null;
				NearestNonVisbileThrowableObject = null;
				bResetNearestPickupObject = false;
			}

			// A candidate must be pickable, no craft or placement controller may be open, and it
			// must be within manual pickup range with a clear line to the player.
			if (CanInteract() && CraftController.Instance == null && PlaceholderPlacementController.Instance == null && sqrDistanceToPlayer <= gameSettings.SqrManualPickupMaxDistance && isVisibleByPlayer())
			{
				// Objects on screen and off screen are ranked separately; each keeps whichever
				// instance has the smallest squared distance.
				bool bIsVisibleByCamera = isVisibleByCamera();
				if (bIsVisibleByCamera)
				{
					if (NearestThrowableObject == null || NearestThrowableObjectSquareDistance > sqrDistanceToPlayer)
					{
						NearestThrowableObject = this;
						NearestThrowableObjectSquareDistance = sqrDistanceToPlayer;
					}
				}
				else
				{
					if (NearestNonVisbileThrowableObject == null || NearestNonVisibleThrowableObjectSquareDistance > sqrDistanceToPlayer)
					{
						NearestNonVisbileThrowableObject = this;
						NearestNonVisibleThrowableObjectSquareDistance = sqrDistanceToPlayer;
					}
				}
			}
		}
	}

	void OnDestroy()
	{
		if (NearestThrowableObject == this)
		{
			NearestThrowableObject = null;
		}
		if (NearestNonVisbileThrowableObject == this)
		{
			NearestNonVisbileThrowableObject = null;
		}
	}

    /// <summary>
    /// Adds one copy of the shop item for ItemID to the inventory and destroys this object; does
    /// nothing if the ID has no shop item.
    /// </summary>
    public void TryToPick()
    {
		Item sampleItem = ShopsManager.S.GetAnyShopItem(ItemID);

        if (sampleItem != null)
        {
			// The summed weight is divided by 1000 before comparing to strength*1.3. Example: 9000
			// carried plus 500 gives 9.5, allowed at strength 8 (limit 10.4).
			float inventoryWeight = (GameClient.player.Inventory.CurrentWeight + sampleItem.Weight) / 1000f;
			float maxCarryWeight = GameClient.player.PlayerData.StrengthValue * 1.3f;
			
			if (inventoryWeight <= maxCarryWeight || sampleItem.Weight == 0)
			{
				// A clone with Amount 1 is added, so the shop's sample item is left unchanged.
				sampleItem = sampleItem.Clone();
				sampleItem.Amount = 1;

	            GameClient.player.Inventory.AddItem(sampleItem, false);
           		HUD.Instance.ShowPopupMessage(HUD.PopupMessageAnimationTypes.FROM_CENTER_TO_INVENTORY, sampleItem.Title, 1.0f, UIColors.Instance.ItemPickupMessageColor, "Items", sampleItem.IconName, string.Empty, string.Empty, UIPopupLabel.IconAlignTypes.LEFT, true);

				FPSPlayer.Instance.PlayItemPickupSound(CachedTransform.position);
				Destroy(CachedGameObject);
			}
			else
			{
				PickupObject.ShowNotEnoughSpaceMessage(sampleItem);
			}
        }
    }

    private bool isVisibleByCamera()
    {
        Vector3 pointOnScreen = mainCamera.WorldToViewportPoint(CachedTransform.position);

        // Viewport coordinates run 0..1 across the screen; z > 0 excludes points behind the
        // camera.
        return pointOnScreen.z > 0 && pointOnScreen.x > 0 && pointOnScreen.x < 1 && pointOnScreen.y > 0 && pointOnScreen.y < 1;
    }

    private bool isVisibleByPlayer()
    {
        RaycastHit hitInfo;
      	int layerMask = 1 << 10 | 1 << 11;
        Vector3 position = CachedTransform.position;
        position += Vector3.up * 0.5f;
        Vector3 playerPosition = playerTransform.position;
        playerPosition.y = position.y;

        // Casts from half a unit above the object toward the player on layers 10 and 11; true only
        // when the first hit is the player's collision collider.
        return Physics.Raycast(position, playerTransform.position - position, out hitInfo, gameSettings.ManualPickupMaxDistance, layerMask) && hitInfo.collider == FPSPlayer.Instance.Collision;
    }

    /// <summary>
    /// Needs debuffsManager, which Awake fetches only for MOLOTOV_COCKTAIL.
    /// </summary>
    void MolotovExplosion()
    {
        bHit = true;

        Vector3 impactPoint = CachedTransform.position;

        if (ExplosionSound != null)
        {
            audioSource.clip = ExplosionSound;
            audioSource.Play();
        }

		debuffsManager.ProcessExplosion(CachedGameObject,null);

		if (RigidBodyTTL != -1)
		{
			rigidBodyDeactivationTime = Time.time + RigidBodyTTL;
		}
    }

    void GrenadeExplosion()
    {

		Vector3 impactPoint = CachedTransform.position;

        if (ExplosionSound != null)
        {
            audioSource.clip = ExplosionSound;
            audioSource.Play();
        }

		// Each collider in the radius is damaged unless the linecast from the blast to its
		// object's position first hits some other collider.
		Collider[] hitColliders = Physics.OverlapSphere(impactPoint, ExplosionRadius, ExplosionMask.value);

		for (int i = 0; i < hitColliders.Length; i++)
        {
			GameObject hitGameObject = hitColliders[i].gameObject;

            Vector3 p = hitGameObject.transform.position;
			
			RaycastHit hitInfo;
			if (Physics.Linecast(impactPoint, p, out hitInfo, (int)ExplosionMask) && hitInfo.collider != hitColliders[i])
			{
				continue;
			}

            //We need to compensate here because monster can hit the ground or player above ground
            p.y = impactPoint.y;
            // Falloff is linear in horizontal distance. Example: radius 5, damage 100, 2 units
            // away gives r = 0.6 and 60 damage.
            float r = 1 - Mathf.Clamp01(Mathf.Sqrt((p - impactPoint).sqrMagnitude / (ExplosionRadius * ExplosionRadius)));

            float d = this.ExplosionDamage * r;

			// Characters on layer 13 with CharacterDamage take damage but get no push; layer 19
			// uses the first of breakable, explosive or mine it finds; layer 11 damages the
			// player.
			bool bCanAddForce = true;
			switch (hitGameObject.layer)
			{
				case 13:
					CharacterDamage cd = hitGameObject.GetComponent<CharacterDamage>();
					if (cd != null)
					{
						cd.ApplyDamage(d, Vector3.zero, CachedTransform, DamageType.PHYSICAL, 0f, false);
						bCanAddForce = false;
					}
					break;

				case 19:
					BreakableObject b = hitGameObject.GetComponent<BreakableObject>();
					if (b != null)
					{
						b.ApplyDamage(d);
					}
					else
					{
						ExplosiveObject e = hitGameObject.GetComponent<ExplosiveObject>();
						if (e != null)
						{
							e.ApplyDamage(d);
						}
						else
						{
							MineExplosion m = hitGameObject.GetComponent<MineExplosion>();
							if (m != null)
							{
								m.ApplyDamage(d);
							}
						}
					}
					break;

				case 11:
					FPSPlayer fpsPlayer = hitGameObject.GetComponent<FPSPlayer>();
					if (fpsPlayer != null)
					{
                        fpsPlayer.ApplyDamage(CachedTransform, d, DamageType.PHYSICAL, DeathReason.EXPLOSION);
					}
				break;
			}

			Rigidbody rigidbody = hitGameObject.rigidbody;
			if (rigidbody != null && bCanAddForce)
			{
				rigidbody.AddExplosionForce(d, impactPoint, ExplosionRadius);
			}
		}

		if (RigidBodyTTL != -1)
		{
			rigidBodyDeactivationTime = Time.time + RigidBodyTTL;
		}
		// bHit is set only after damage, so the explosion counts as the object's hit.
		bHit = true;
    }

	private int lastHitSoundIndex = -1;

	public AudioClip[] HitSounds;
	
	/// <summary>
	/// Handles the first qualifying impact; every path ends with bHit set or the object destroyed,
	/// so at most one impact is processed.
	/// </summary>
	private void OnCollisionEnter(Collision collision)
	{
		GameObject enteredGameObjectCandidate = collision.gameObject;

		// Skips layer 10 hits in the first 0.05 s after Awake, objects still in contact, and any
		// object already touched.
		if (!bInitialized || bHit || 
			(enteredGameObjectCandidate.layer == 10 && Time.time - this.initializationTime < 0.05f) ||
			(enteredGameObject != null || eneteredGameobjectsSet.Contains(enteredGameObjectCandidate)))
		{
			return;
		}

		enteredGameObject = enteredGameObjectCandidate;
		eneteredGameobjectsSet.Add(enteredGameObjectCandidate);

		// Only non-explosive types count a layer 13 hit as a mob hit.
		bool bMobHit = (Type != Types.GRENADE && Type != Types.MOLOTOV_COCKTAIL && enteredGameObjectCandidate.layer == 13);
		playHitSound (bMobHit);

		if (Type == Types.GRENADE)
		{
			GrenadeExplosion();
		}
		else if (Type == Types.MOLOTOV_COCKTAIL)
		{
			MolotovExplosion();
		}
		else
		{
			if (bMobHit)
			{
				Vector3 delta = initialPos - CachedTransform.position;
				delta.y = 0; //we consider only horizontal distance as hunting distance.

				// Damage falls by DamagePercentageLoss percent per unit of horizontal travel,
				// floored at 0. Example: 30 units at 1 leaves 0.7.
				float lootPercentage = 1 - delta.magnitude * DamagePercentageLoss / 100;
				if (lootPercentage < 0)
				{
					lootPercentage = 0;
				}

				float damage = Mathf.Round(Random.Range(MinDamage,MaxDamage) * GameClient.player.PlayerData.Boosts.WeaponDamageFactor * lootPercentage);
				CharacterDamage cd = enteredGameObjectCandidate.GetComponent<CharacterDamage>();
				if (cd != null)
				{
                    cd.ApplyDamage(damage, lastDirection, CachedTransform, DamageType.PHYSICAL, 0f, true);
					bHit = true;
				}
			}
            // apply splash damage from a javelin.
            else
            {
                // A miss still damages the first character found within JavelinSplashDamageRadius,
                // at full damage with no distance loss.
                LayerMask mask = 1 << 13;
                Collider[] hitColliders = Physics.OverlapSphere(CachedTransform.position, this.JavelinSplashDamageRadius,mask.value);

                if (hitColliders.Length > 0)
				{
					float damage = Mathf.Round(Random.Range(MinDamage,MaxDamage) * GameClient.player.PlayerData.Boosts.WeaponDamageFactor);
                    CharacterDamage cd = hitColliders[0].gameObject.GetComponent<CharacterDamage>();
					if (cd != null)
					{
                        cd.ApplyDamage(damage, lastDirection, CachedTransform, DamageType.PHYSICAL, 0f, true);
						bHit = true;
					}
				}
			}
		}

		// The impact effect spawns for every type, not only explosives.
		if (ExplosionEffect != null)
		{
			SelfDestroyer effect = (SelfDestroyer)Instantiate(ExplosionEffect);

			Transform effectTransform = effect.transform;
            effectTransform.parent = G.S.GetObjectParent(effectTransform.gameObject);
			effectTransform.position += CachedTransform.position;
		}

		// A non-explosive that hurt a character, or cannot be reused, is destroyed at once.
		if (bHit || !CanBeReused)
		{
			if (Type != Types.GRENADE && Type != Types.MOLOTOV_COCKTAIL)
			{
				Destroy (CachedGameObject);
				return;
			}
		}
		
		// A landed javelin switches from its own collider to the first child collider found.
		if (Type == Types.JAVELIN)
		{
			Collider myCollider = collider;
			Collider javelinChildCollider = null;
			for (int i = 0; i < CachedTransform.childCount; i++)
			{
				javelinChildCollider = CachedTransform.GetChild(i).collider;
				if (javelinChildCollider != null)
				{
					break;
				}
			}

			//it's already false but this is just to be sure.
			myCollider.enabled = false;

			javelinChildCollider.enabled = true;
		}

		if (RigidBodyTTL != -1)
		{
			rigidBodyDeactivationTime = Time.time + RigidBodyTTL;
		}
		// Freeing constraints and setting bHit leaves the object to physics and makes it pickable.
		this.rigidbody.constraints = RigidbodyConstraints.None;
		bHit = true;
	}

	/// <summary>
	/// Clears the contact guard; the object stays in the touched set and cannot trigger again.
	/// </summary>
	private void OnCollisionExit(Collision collision)
	{
        if (this.enteredGameObject != null && this.enteredGameObject == collision.gameObject)
        {
			this.enteredGameObject = null;
		}
	}

	//here is separated to avoid fields repetition.
	private void playHitSound(bool bMobHit)
	{
		// With no clips or no audio source it returns early, so no sound is played and AI hears
		// nothing either.
		AudioClip[] clips = bMobHit ? this.MobHitSounds : this.HitSounds;
		if (clips.Length == 0 || audioSource == null)
		{
			return;
		}
		AudioClip clip = bMobHit ? Useful.GetRandomSound(ref this.MobHitSounds, ref this.lastMobHitSoundIndex) : Useful.GetRandomSound(ref this.HitSounds, ref this.lastHitSoundIndex);

		if (clip == null)
		{
			clip = clips[0];
		}
		if (clip  != null)
		{
			audioSource.PlayOneShot(clip);
		}

		// Aggression scales with the player's movement noise boost; AI within HitSoundRange of the
		// impact is notified.
		float aggressionPoints = this.HitSoundAggressionPoints * GameClient.player.PlayerData.Boosts.MovementNoiseFactor;
		AI.OnHeardSound(new HeardSoundData(this.HitSoundRange, CachedTransform.position, this.HitSoundMemoryTime, aggressionPoints));
	}
	
	public float DamagePercentageLoss = 1f;

	[HideInInspector][SerializeField]
	public int PropertyID = -1; //property ID
	
	public float AutoAimAngle = 10;
	/// <summary>
	/// Radius within which a ShouldCheck throw counts as having reached TargetPosition.
	/// </summary>
	public float Size = 0.2f;

    #region Shooting Settings

	public Vector3 ThrowOffset = Vector3.zero;
    public float GravityAcceleration = 9.8f;

	public LayerMask CollisionMask = 1 << 10 | 1 << 12 | 1 << 13 | 1 << 19 | 1 << 29 | 1 << 30;

    public float MinXSpeed = 5;
    public float MaxXSpeed = 40;
	
	
	#endregion
}
