using Debuffs;
using UnityEngine;

/// <summary>
/// The player's legs: moves the player by the movement hot keys (walking, sprinting while the stamina lasts, crouching,
/// jumping where allowed), slowed by water, crafting and slowdown debuffs; keeps the player on the ground unless in fly
/// mode, where the player moves the way the view looks; turns the body with the view (its SmoothMouseLook, on the main
/// camera); and counts the breath while the head is under water, drowning when it runs out.
/// </summary>
public class FPSRigidBodyWalker : CachedMonoBehaviour
{
	public float walkSpeed = 4.0f;
	public float sprintSpeed = 7.0f;
	public float crouchSpeed = 2.0f;
	public float jumpSpeed = 5.0f;
	public float gravity = 20.0f;
	public float standingEyeHeight = 1.6f;
	public float crouchingEyeHeight = 0.9f;
	public float knockedDownEyeHeight = 0.3f;
	public float crouchHeightChangeRate = 3.0f;
	// Seconds the player holds the breath under water, and the damage per second of drowning after that.
	public float breathDuration = 15.0f;
	public float drowningDamage = 10.0f;
	public bool flyMode;

	[HideInInspector] public float inputX;
	[HideInInspector] public float inputY;
	[HideInInspector] public bool cancelSprint;
	[HideInInspector] public bool holdingBreath;
	[HideInInspector] public bool drowning;

	public SmoothMouseLook SmoothMouseLookComponent { get; private set; }

	/// <summary>
	/// From the player's position to the eyes.
	/// </summary>
	public Vector3 EyeOffset { get { return Vector3.up * (eyeHeight - feetDepth); } }

	// Default, terrain and constructions.
	private const int GroundMask = (1 << 0) | (1 << 10) | (1 << 12);

	private FPSPlayer player;
	private float eyeHeight;
	private float feetDepth;
	private float stamina;
	private float verticalSpeed;
	private float breathEndTime;
	private float nextDrowningDamageTime;
	private bool crouched;

	private void Awake()
	{
		player = GetComponent<FPSPlayer>();
		SmoothMouseLookComponent = Camera.main.GetComponent<SmoothMouseLook>();
		CapsuleCollider capsule = GetComponent<CapsuleCollider>();
		// Distance from the transform origin down to the bottom of the capsule. For example,
		// height 2 with center.y 0 gives 1, and with center.y 1 it gives 0.
		feetDepth = capsule.height * 0.5f - capsule.center.y;
		eyeHeight = standingEyeHeight;
	}

	private void Start()
	{
		stamina = GameClient.player.PlayerData.StaminaAmount;
	}

	private void Update()
	{
		PlayerData playerData = GameClient.player.PlayerData;
		HotKeySettingsData keys = GlobalPlayerData.S.HotKeySettings;
		PlayerControlDisfunctionData disfunction = player.DisfunctionData;
		float deltaTime = Time.deltaTime;

		bool bCanMove = !player.IsDead && !player.IsKnockedDown && !player.QTEMode && !playerData.IsParalyzed &&
		                !FPSGestures.AreGesturesBlocked && !UI.IsInputBlocked && UIWindowsManager.IsStackEmpty;
		inputX = 0.0f;
		inputY = 0.0f;
		if (bCanMove)
		{
			inputX = (Input.GetKey(keys.StrafeRight.Code) ? 1.0f : 0.0f) - (Input.GetKey(keys.StrafeLeft.Code) ? 1.0f : 0.0f);
			inputY = (Input.GetKey(keys.MoveForward.Code) ? 1.0f : 0.0f) - (Input.GetKey(keys.MoveBack.Code) ? 1.0f : 0.0f);
			if (disfunction.InvertDirection)
			{
				inputX = -inputX;
				inputY = -inputY;
			}
		}

		if (player.StandUp)
		{
			crouched = false;
			player.StandUp = false;
		}
		if (bCanMove && Input.GetKeyDown(keys.Crouch.Code))
		{
			crouched = !crouched;
		}
		bool bCrouching = crouched || disfunction.ForcedCrouchMode;

		// Sprint stops when the stamina runs out or it is cancelled, until the key is pressed again.
		bool bSprintKey = Input.GetKey(keys.Sprint.Code);
		if (!bSprintKey)
		{
			cancelSprint = false;
		}
		bool bSprinting = bSprintKey && !cancelSprint && !bCrouching && !disfunction.DisableSprint && inputY > 0.0f && stamina > 0.0f;
		// Stamina drains one unit per second of sprinting. Otherwise it refills one unit per
		// second, capped at the player's StaminaAmount.
		stamina = bSprinting ? stamina - deltaTime : Mathf.Min(stamina + deltaTime, playerData.StaminaAmount);
		if (bSprinting && stamina <= 0.0f)
		{
			cancelSprint = true;
		}

		float speed = (bSprinting ? sprintSpeed : bCrouching ? crouchSpeed : walkSpeed) * player.WaterSpeedModifier * playerData.SlowdownMultiplier;
		if (CraftController.Instance != null)
		{
			speed *= GameSettings.S.CraftMovementSpeedFactor;
		}

		CachedTransform.rotation = Quaternion.Euler(0.0f, SmoothMouseLookComponent.rotationX, 0.0f);
		Vector3 input = new Vector3(inputX, 0.0f, inputY);
		// Diagonal input such as (1, 0, 1) has length 1.41, so it is normalized to keep the speed
		// the same. Input no longer than 1 is left as is.
		input = (input.sqrMagnitude > 1.0f ? input.normalized : input) * speed * deltaTime;
		Vector3 position = CachedTransform.position;
		if (flyMode)
		{
			position += SmoothMouseLookComponent.CachedTransform.rotation * input;
		}
		else
		{
			position += CachedTransform.rotation * input;

			float ground;
			if (getGroundHeight(position, out ground))
			{
				float feet = position.y - feetDepth;
				// The 0.05 tolerance lets the feet snap onto the ground. Requiring verticalSpeed
				// <= 0 keeps a jump from being snapped back down while it is still rising.
				if (feet <= ground + 0.05f && verticalSpeed <= 0.0f)
				{
					verticalSpeed = bCanMove && HUD.AllowPlayerJump && Input.GetKeyDown(player.jump) ? jumpSpeed : 0.0f;
					feet = ground;
				}
				else
				{
					verticalSpeed -= gravity * deltaTime;
				}
				// Taking the max with ground keeps a fall from sinking the feet below the ground
				// found this frame.
				position.y = Mathf.Max(feet + verticalSpeed * deltaTime, ground) + feetDepth;
			}
		}
		CachedTransform.position = position;

		float targetEyeHeight = player.IsKnockedDown ? knockedDownEyeHeight : bCrouching ? crouchingEyeHeight : standingEyeHeight;
		float heightChangeRate = player.IsKnockedDown ? GameSettings.S.KnockedDownPlayerHeightChangeRate :
		                         SmoothMouseLookComponent.IsKnockDownInProgress ? GameSettings.S.KnockDownRecoveryHeightChangeRate : crouchHeightChangeRate;
		float heightChange = heightChangeRate * deltaTime;
		// The eye height moves toward its target by at most rate × deltaTime. At the default 3 per
		// second and 60 fps that is 0.05 per frame.
		eyeHeight += Mathf.Clamp(targetEyeHeight - eyeHeight, -heightChange, heightChange);

		updateBreath();
	}

	private void updateBreath()
	{
		holdingBreath = !player.IsDead && player.IsInWater && player.WaterDepth > eyeHeight;
		if (!holdingBreath)
		{
			breathEndTime = 0.0f;
			drowning = false;
			return;
		}

		float time = Time.time;
		// A breathEndTime of 0 means no dive is in progress. It is reset on surfacing, so each
		// dive starts with the full breathDuration.
		if (breathEndTime == 0.0f)
		{
			breathEndTime = time + breathDuration;
		}
		drowning = time >= breathEndTime;
		if (drowning && time >= nextDrowningDamageTime)
		{
			player.ApplyDamage(null, drowningDamage, DamageType.NOTYPE, DeathReason.DROWN);
			// Drowning damage is applied at most once per second.
			nextDrowningDamageTime = time + 1.0f;
		}
	}

	// The top of the nearest solid ground below the point (or a little above it, for steps).
	private bool getGroundHeight(Vector3 position, out float height)
	{
		height = 0.0f;
		bool bFound = false;
		// Casting from 0.5 above the feet finds ground that is up to 0.5 higher than the feet,
		// such as a step.
		Vector3 origin = position + Vector3.up * (0.5f - feetDepth);
		foreach (RaycastHit hit in Physics.RaycastAll(origin, Vector3.down, 1000.0f, GroundMask))
		{
			// RaycastAll gives no particular order, so the highest non-trigger hit is picked
			// explicitly.
			if (!hit.collider.isTrigger && (!bFound || hit.point.y > height))
			{
				height = hit.point.y;
				bFound = true;
			}
		}
		return bFound;
	}
}
