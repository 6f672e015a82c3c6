/*
 * Runs a fishing rod as a small state machine. CastRod starts a cast or resolves a bite, and
 * Update advances pull, cast, bite wait, bite mini-game and reel by easing the rod toward target
 * transforms, switching phase once within 0.01 units. Update also rolls whether and which fish
 * bites, ends the session on timeout or when the player moves or turns too far, and integrates the
 * lure's velocity with world height 0 as the water surface. A Reel holds the line length that
 * CastRod, Update and stopFishing reset or extend, and a nine-point sagging line is redrawn every
 * frame.
 */
using UnityEngine;
using System;

public class FishingRod : CachedMonoBehaviour
{
	/// <summary>
	/// When true, the cast distance comes from a camera ray to layer 4, and the horizontal drag and
	/// spring forces on the lure are skipped.
	/// </summary>
	public static bool ManualDistanceControlMode = true;
	
	/// <summary>
	/// Checks, in order: not a primary map; player outside any water-free zone; something hit by a
	/// camera ray up to the max cast distance, or failing that by a downward ray from 10 units
	/// above a point the default cast distance ahead; the hit is on layer 4; and no layer 0 or 10
	/// surface lies within the minimum depth below it. Finding no surface within 100 units below
	/// the hit counts as deep enough.
	/// </summary>
	public static bool IsFishingAllowed()
	{
		if (Useful.GetCurrentMapType() == MapTypes.PRIMARY)
		{
			return false;
		}
		
		var triggerType = WaterFreeZoneTrigger.ZoneTypes.WATER;
		var playerIsInNoFishingZone = WaterFreeZoneTrigger.IsPlayerInWaterFreeZone(out triggerType);
		if (playerIsInNoFishingZone)
		{
			return false;
		}
		
		RaycastHit hitInfo;
		if (!Physics.Raycast(FPSPlayer.Instance.mainCamTransform.position, FPSPlayer.Instance.mainCamTransform.forward, out hitInfo, GameSettings.S.FishingMaxCastDistance))
		{
			var rayPos = FPSPlayer.Instance.mainCamTransform.position + FPSPlayer.Instance.mainCamTransform.forward * GameSettings.S.FishingDefaultCastDistance + Vector3.up * 10f;
			if (!Physics.Raycast(rayPos, Vector3.down, out hitInfo))
			{
				return false;
			}
		}
		
		if (hitInfo.collider.gameObject.layer != 4)
		{
			return false;
		}
		
		if (Physics.Raycast(hitInfo.point, Vector3.down, out hitInfo, 100, (1 << 0) + (1 << 10))
			&& hitInfo.distance < GameSettings.S.FishingMinWaterDepth)
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// The local transform for the idle position of the rod.
	/// </summary>
	public Transform Rodpos_idle;
	
	/// <summary>
	/// The local transform for the position the rod has when going to be cast
	/// </summary>
	public Transform Rodpos_pull;
	
	/// <summary>
	/// The local transform to where the rod is after casting
	/// </summary>
	public Transform Rodpos_cast;
	
	/// <summary>
	/// The transform of the rod itself
	/// </summary>
	public Transform Rod;
	
	/// <summary>
	/// The transform of the end tip of the rod
	/// </summary>
	public Transform RodEnd;
	
	/// <summary>
	/// The renderer that draws the fishing line
	/// </summary>
	public LineRenderer lineLine;
	
	/// <summary>
	/// The initial place the lure is cast from.
	/// </summary>
	public GameObject Castpoint;
	
	/// <summary>
	/// Instantiated once in Awake; the copy is destroyed in OnDestroy.
	/// </summary>
	public GameObject LurePrefab;
	
	private FishingRodData RodData;
	
	private Lure lure;
	
	/// <summary>
	/// Phase flags; Update clears each one when the rod reaches that phase's target pose.
	/// </summary>
	private bool bPull;
	private bool bCast;
	private bool bReel;
	private bool bFishBite;
	/// <summary>
	/// 0 means no bite is scheduled; otherwise it is the Time.time at which Update rolls for a
	/// bite.
	/// </summary>
	private float fishBiteTime;
	/// <summary>
	/// 0 means no session deadline; otherwise it is the Time.time at which Update calls
	/// stopFishing.
	/// </summary>
	private float fishingEndTime;
	
	private FishController linkedFish;
	
	private Reel reel = new Reel();
	
	/// <summary>
	/// Snapshots taken in CastRod. The player ones set the cast direction and detect moving or
	/// turning away while waiting; the camera ones aim the manual-distance ray.
	/// </summary>
	private Vector3 castPlayerPosition = Vector3.zero;
	
	private Vector3 castPlayerForwardVector = Vector3.zero;
	
	private Vector3 castPlayerCameraPosition = Vector3.zero;
	
	private Vector3 castPlayerCameraForwardVector = Vector3.zero;
	
	private Vector3 lureForces = Vector3.zero;
	
	private Vector3[] linePoints = new Vector3[9];
	
	private float lureRadius = 0.1f;
	
	/// <summary>
	/// With a pending bite, it asks the HUD to resolve it. A failed attempt changes nothing, so the
	/// player can try again; a catch reels in; FISHING_FAILED releases the fish and stops; any
	/// other result only clears the bite and the fish link. With no bite and no phase running, a
	/// line longer than 0.5 is reeled in; otherwise the water is checked and a pull begins. bCasted
	/// is true only when a new pull starts.
	/// </summary>
	public void CastRod(out bool bCasted)
	{
		bCasted = false;
		if (bFishBite)
		{
			//fish it in
			var res = HUD.Instance.AttemptToCatchFish(linkedFish);
			if (res != FishCatchResults.FAILED_ATTEMPT)
			{
				fishBiteTime = 0;
				bFishBite = false;
				linkedFish.HasBitten = false;
				if (res == FishCatchResults.SUCCESSFUL_CATCH)
				{
					//fish caught
					linkedFish.OnCaught();
					bReel = true;
				}
				else if (res == FishCatchResults.FISHING_FAILED)
				{
					//fish have escaped with the worm
					linkedFish.OnSlipped();
					stopFishing();
				}
				
				linkedFish = null;
			}
		}
		else if (!bPull && !bCast && !bReel)
		{
			if (reel.lineLength > 0.5f)
			{
				//reeling
				stopFishing();
			}
			else
			{
				bool tooShallow = false;
				if (!isFishingPossible(out tooShallow))
				{
					HUD.Instance.ShowInfoMessage(Locale.Instance.Get(tooShallow ? "UI/Fishing/CantFishTooShallow" : "UI/Fishing/CantFishNoWater", null), 2f);
				}
				else
				{
					reel.lineLength = 0.5f;
					reel.featherFactor = 1f;
					
					bPull = true;
					
					castPlayerPosition = FPSPlayer.Instance.CachedTransform.position;
					castPlayerForwardVector = FPSPlayer.Instance.CachedTransform.forward;
					castPlayerCameraPosition = FPSPlayer.Instance.mainCamTransform.position;
					castPlayerCameraForwardVector = FPSPlayer.Instance.mainCamTransform.forward;
					fishBiteTime = 0;
					fishingEndTime = 0;
					
					bCasted = true;
					
					if (UISounds.Instance.FishingRodCasting != null)
					{
						NGUITools.PlaySound(UISounds.Instance.FishingRodCasting);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Releases a biting fish and closes the mini-game when this component is disabled.
	/// </summary>
	private void OnDisable()
	{
		if (linkedFish != null)
		{
			linkedFish.OnSlipped();
			linkedFish.HasBitten = false;
		}
		
		if (HUD.Instance != null)
		{
			HUD.Instance.CancelFishingMiniGame();
		}
	}
	
	private void OnDestroy()
	{
		if (lure != null && lure.CachedGameObject != null)
		{
			UnityEngine.Object.Destroy(lure.CachedGameObject);
		}
	}
	
	/// <summary>
	/// RodData is read from the item in the current weapon slot and stays unset when that slot is
	/// empty.
	/// </summary>
	private void Awake()
	{
		var go = (GameObject)UnityEngine.Object.Instantiate(LurePrefab);
		lure = go.GetComponent<Lure>();
		
		lineLine.enabled = false;
		lure.CachedGameObject.SetActive(false);
		
		var weaponSlot = GameClient.player.InventorySlots.GetItemForSlot(GameClient.player.InventorySlots.WeaponSlotID);
		if (weaponSlot != null)
		{
			var weaponItem = (WeaponItem)weaponSlot;
			//cache rod data so we don't fetch it every time we catch fish
			RodData = weaponItem.RodData;
		}
	}
	
	private void Update()
	{
		// Session timeout; stopFishing also zeroes both timers.
		if (fishingEndTime > 0f && Time.time > fishingEndTime)
		{
			stopFishing();
		}
		
		// Bite roll. The nearest fish is used only if outDist is within SqrFishingMaxFishDistance.
		// Within SqrFishingGuaranteedCatchDistance it always bites; beyond that, the chance falls
		// linearly to 0. For example, guaranteed 4, max 16 and outDist 10 give 1 - 6/12 = 0.5.
		if (fishBiteTime > 0 && Time.time > fishBiteTime)
		{
			float outDist = 0;
			var chosenFish = FishController.GetNearest(lure.CachedTransform.position, out outDist);
			var chosenFishType = FishTypes.SMALL;
			
			bool nearestCatch = false;
			
			if (chosenFish != null && outDist <= GameSettings.S.SqrFishingMaxFishDistance)
			{
				float probabilityFromDistance = 1f;
				
				if (outDist > GameSettings.S.SqrFishingGuaranteedCatchDistance)
				{
					probabilityFromDistance -= (outDist - GameSettings.S.SqrFishingGuaranteedCatchDistance) / (GameSettings.S.SqrFishingMaxFishDistance - GameSettings.S.SqrFishingGuaranteedCatchDistance);
				}
				
				nearestCatch = probabilityFromDistance == 1f || UnityEngine.Random.value <= probabilityFromDistance;
				
				if (nearestCatch)
				{
					// One roll decides the type. Poison wins below its threshold. The weed and
					// large thresholds are then tested lower-first against the same roll, so they
					// overlap rather than add. For example, with poison 5, weed 10 and large 30:
					// 0.03 is poisonous, 0.08 weed, 0.2 large, and 0.5 stays small.
					var fValue = UnityEngine.Random.value;
					if (fValue <= RodData.PoisonousFishProbability / 100f)
					{
						//poison!
						chosenFishType = FishTypes.POISONOUS;
					}
					else
					{
						var largeFishProb = RodData.LargeFishProbability / 100f;
						var weedFishProb = RodData.WeedProbability / 100f;
						
						if (largeFishProb > weedFishProb)
						{
							if (fValue <= weedFishProb)
							{
								chosenFishType = FishTypes.WEED;
							}
							else if (fValue <= largeFishProb)
							{
								chosenFishType = FishTypes.LARGE;
							}
						}
						else
						{
							if (fValue <= largeFishProb)
							{
								chosenFishType = FishTypes.LARGE;
							}
							else if (fValue <= weedFishProb)
							{
								chosenFishType = FishTypes.WEED;
							}
						}
					}
					
					chosenFish.FishType = chosenFishType;
				}
			}
			
			if (nearestCatch)
			{
				linkedFish = chosenFish;
				linkedFish.HasBitten = true;
				HUD.Instance.StartFishCatchingMiniGame(chosenFishType);
				fishBiteTime = 0;
				fishingEndTime = 0;
				bFishBite = true;
				if (UISounds.Instance.FishingBite != null)
				{
					NGUITools.PlaySound(UISounds.Instance.FishingBite);
				}
			}
			else
			{
				// No bite: the next roll is pushed 1000 s ahead, and the session deadline set
				// below, if not already set, bounds the wait.
				fishBiteTime = Time.time + 100 * 10;
			}
			
			if (fishingEndTime == 0f)
			{
				fishingEndTime = Time.time + GameSettings.S.FishingMaxDuration;
			}
		}
		
		if (bPull)
		{
			// Pull pose reached: the lure appears at the cast point with a velocity of the default
			// cast distance per second along the player's forward. In manual mode, the velocity is
			// instead the camera forward scaled by the distance to the first layer 4 hit, if there
			// is one.
			if (Vector3.Distance(Rod.localPosition, Rodpos_pull.localPosition) < 0.01f)
			{
				bPull = false;
				bCast = true;
				lineLine.enabled = true;
				lure.CachedGameObject.SetActive(true);
				lure.CachedTransform.position = Castpoint.transform.position;
				lureForces = castPlayerForwardVector * GameSettings.S.FishingDefaultCastDistance;
				
				if (ManualDistanceControlMode)
				{
					var castDistanceHit = new RaycastHit();
					if (Physics.Raycast(castPlayerCameraPosition, castPlayerCameraForwardVector, out castDistanceHit, GameSettings.S.FishingMaxCastDistance, 1 << 4))
					{
						lureForces = castPlayerCameraForwardVector * castDistanceHit.distance;
					}
				}
				
				reel.lineLength = 0.5f;
				reel.casting = true;
				reel.featherFactor = 1;
			}
			else
			{
				// Lerping by deltaTime*5 each frame closes a fixed share of the remaining gap, so
				// the pose is approached gradually until the 0.01 check ends the phase.
				Rod.localPosition = Vector3.Lerp(Rod.localPosition, Rodpos_pull.localPosition, Time.deltaTime * 5f);
				Rod.localRotation = Quaternion.Slerp(Rod.localRotation, Rodpos_pull.localRotation, Time.deltaTime * 5f);
			}
		}
		if (bCast)
		{
			if (Vector3.Distance(Rod.localPosition, Rodpos_cast.localPosition) < 0.01f)
			{
				bCast = false;
				
				// A percent chance; 100 or more always bites, after a random delay between
				// MinBiteDelay and MaxBiteDelay. A miss schedules no real bite but starts the
				// session timeout.
				var biteProbability = RodData.FishBiteProbability / 100f;
				
				if (biteProbability >= 1f || UnityEngine.Random.value <= biteProbability)
				{
					//bite!
					fishBiteTime = Time.time + UnityEngine.Random.Range(RodData.MinBiteDelay, RodData.MaxBiteDelay);
				}
				else
				{
					//not today, fishie!
					fishBiteTime = Time.time + 100 * 10; //set timestamp far in the future for no bite
					fishingEndTime = Time.time + GameSettings.S.FishingMaxDuration;
				}
			}
			else
			{
				Rod.localPosition = Vector3.Lerp(Rod.localPosition, Rodpos_cast.localPosition, Time.deltaTime * 5f);
				Rod.localRotation = Quaternion.Slerp(Rod.localRotation, Rodpos_cast.localRotation, Time.deltaTime * 5f);
			}
		}
		if (bReel)
		{
			// Reel after a catch is done: the line is reset, casting stops, and the lure returns
			// to the cast point.
			if (Vector3.Distance(Rod.localPosition, Rodpos_pull.localPosition) < 0.01f)
			{
				bReel = false;
				reel.lineLength = 0.5f;
				reel.casting = false;
				
				lure.CachedTransform.position = Castpoint.transform.position;
				lureForces = FPSPlayer.Instance.CachedTransform.forward * GameSettings.S.FishingDefaultCastDistance;
			}
			else
			{
				Rod.localPosition = Vector3.Lerp(Rod.localPosition, Rodpos_pull.localPosition, Time.deltaTime * 5f);
				Rod.localRotation = Quaternion.Slerp(Rod.localRotation, Rodpos_pull.localRotation, Time.deltaTime * 5f);
			}
		}
		// No phase running. With nothing pending, the rod returns to idle and hides the line and
		// lure once there. While a bite is waiting or active, the session stops if the player
		// moves or turns too far from the cast snapshot.
		if (!bPull && !bCast && !bReel)
		{
			if (fishBiteTime == 0 && !bFishBite)
			{
				Rod.localPosition = Vector3.Lerp(Rod.localPosition, Rodpos_idle.localPosition, Time.deltaTime * 5f);
				Rod.localRotation = Quaternion.Slerp(Rod.localRotation, Rodpos_idle.localRotation, Time.deltaTime * 5f);
				
				if (Vector3.Distance(Rod.localPosition, Rodpos_idle.localPosition) < 0.01f)
				{
					lineLine.enabled = false;
					lure.CachedGameObject.SetActive(false);
				}
			}
			else
			{
				//cancel line casting if moved on the fishing spot while fish is waiting for bite

				castPlayerPosition.y = FPSPlayer.Instance.CachedTransform.position.y;
				// Copying the current height into the snapshot makes this a squared horizontal
				// distance, compared against a squared limit.
				var playerMovePower = (FPSPlayer.Instance.CachedTransform.position - castPlayerPosition).sqrMagnitude;
				
				if (playerMovePower >= GameSettings.S.SqrFishingMaxDistanceOffset)
				{
					stopFishing();
				}
				else if (Vector3.Angle(castPlayerForwardVector, FPSPlayer.Instance.CachedTransform.forward) > GameSettings.S.FishingMaxRotationOffset)
				{
					stopFishing();
				}
			}
		}

		// Overwrites any earlier value each frame: excess distance pays out fully while casting
		// and not at all otherwise.
		reel.featherFactor = reel.casting ? 1 : 0;
		
		// Line length is capped at 50, which also ends casting.
		if (reel.lineLength > 50)
		{
			reel.lineLength = 50;
			reel.casting = false;
		}

		//if we are at the water level or below do less gravity

		if (lure.CachedTransform.position.y > 0)
		{
			//up in the air
			lureForces.y -= Time.deltaTime * 10f;
		}
		else
		{
			//in the water: weaker gravity, capped sinking speed
			lureForces.y -= Time.deltaTime * 4f;
			
			// Below height 0, gravity is weaker and the sinking speed is capped at 2 units per
			// second.
			if (lureForces.y < -2)
			{
				lureForces.y = -2;
			}
			
			//forward resistance
			if (!ManualDistanceControlMode)
			{
				// Drag removes 8 times deltaTime of the horizontal speed per frame; it is skipped
				// in manual mode so the cast speed holds.
				lureForces.x -= lureForces.x * Time.deltaTime * 8;
				lureForces.z -= lureForces.z * Time.deltaTime * 8;
			}
		}
		
		var prevPosVec = lure.CachedTransform.position;
		//move by forces
		lure.CachedTransform.position = lure.CachedTransform.position + lureForces * Time.deltaTime;
		
		// The straight distance from rod tip to lure, not a vector.
		var relativeVec = Vector3.Distance(RodEnd.position, lure.CachedTransform.position);
		
		// Line taut and not in the cast animation: the length grows by the excess times
		// featherFactor, then the lure is placed on the sphere of that radius around the rod tip.
		// For example, with length 10 and distance 12, factor 0 keeps 10 and pulls the lure 2
		// units toward the tip; factor 1 grows the line to 12 and leaves the lure in place.
		if (relativeVec > reel.lineLength && !bCast)
		{
			var diff = relativeVec - reel.lineLength;

			//if reeling or is experiancing a large pull then you have to pull it back with feather
			var featheredDiff = diff * reel.featherFactor;
			
			reel.lineLength += featheredDiff;
			
			if (reel.casting)
			{
				lureForces.x *= reel.featherFactor;
				lureForces.z *= reel.featherFactor;
			}

			var adjustLurePos = RodEnd.transform.position - lure.CachedTransform.position;
            
			var adjustLureVec = RodEnd.transform.position - (adjustLurePos.normalized * reel.lineLength);
			
			if (!ManualDistanceControlMode)
			{
				// Non-manual mode also turns the correction into a spring force of three times the
				// offset.
				lureForces += (adjustLureVec - lure.CachedTransform.position) * 3;
			}
			
			lure.CachedTransform.position = adjustLureVec;
		}
		else if (fishBiteTime != 0 && Mathf.Abs(relativeVec - reel.lineLength) < GameSettings.S.FishingLineSpillLimit)
		{
			reel.lineLength += GameSettings.S.FishingLineSpillSpeed * Time.deltaTime;
		}
		
		// The lure ends each frame at or above height 0, with its velocity cleared when clamped,
		// so it floats on the surface.
		if (lure.CachedTransform.position.y < 0)
		{
			//water boyant - slow down and float
			var vec3 = lure.CachedTransform.position;
			vec3.y = 0;
			lure.CachedTransform.position = vec3;
			lureForces = Vector3.zero;
		}
		
		if (!reel.casting && !ManualDistanceControlMode)
		{
			lureForces -= (prevPosVec - lure.CachedTransform.position) * Time.deltaTime * 10;
		}
		
		// Slack is line length minus actual distance, never negative, and sets how far the drawn
		// line sags. For example, length 10 and distance 8 give slack 2 and a 1 unit sag at the
		// midpoint.
		float angleZoom = reel.lineLength - UnityEngine.Vector3.Distance(RodEnd.position, lure.CachedTransform.position);
		if (angleZoom < 0)
		{
			angleZoom = 0;
		}
		var linevec = lure.CachedTransform.position - RodEnd.position;
		
		// Interior points sit at eighths along the tip-to-lure segment and sag by 0.2, 0.35, 0.45
		// and 0.5 of the slack, symmetrically. Each is lifted out of the ground by pointAbove.
		Vector3[] linePointsCopy = new Vector3[9];
		linePointsCopy[0] = RodEnd.position;
		linePointsCopy[1] = pointAbove(RodEnd.position + linevec * 0.125f - Vector3.up * angleZoom * 0.2f);
		linePointsCopy[2] = pointAbove(RodEnd.position + linevec * 0.25f - Vector3.up * angleZoom * 0.35f);
		linePointsCopy[3] = pointAbove(RodEnd.position + linevec * 0.375f - Vector3.up * angleZoom * 0.45f);
		linePointsCopy[4] = pointAbove(RodEnd.position + linevec * 0.5f - Vector3.up * angleZoom * 0.5f);
		linePointsCopy[5] = pointAbove(RodEnd.position + linevec * 0.625f - Vector3.up * angleZoom * 0.45f);
		linePointsCopy[6] = pointAbove(RodEnd.position + linevec * 0.75f - Vector3.up * angleZoom * 0.35f);
		linePointsCopy[7] = pointAbove(RodEnd.position + linevec * 0.875f - Vector3.up * angleZoom * 0.2f);
		linePointsCopy[8] = lure.CachedTransform.position;
		
		lineLine.SetVertexCount(9);
		lineLine.SetPosition(0, linePointsCopy[0]);
		lineLine.SetPosition(1, linePointsCopy[1]);
		lineLine.SetPosition(2, linePointsCopy[2]);
		lineLine.SetPosition(3, linePointsCopy[3]);
		lineLine.SetPosition(4, linePointsCopy[4]);
		lineLine.SetPosition(5, linePointsCopy[5]);
		lineLine.SetPosition(6, linePointsCopy[6]);
		lineLine.SetPosition(7, linePointsCopy[7]);
		lineLine.SetPosition(8, linePointsCopy[8]);
	}
	
	/// <summary>
	/// The same checks as IsFishingAllowed without the map test, but starting from the rod tip. It
	/// reports a shallow-water failure through bTooShallow so CastRod can show the matching
	/// message. In non-manual mode there is a single straight-down ray from 10 units ahead and 10
	/// up, with range 100, and a miss fails.
	/// </summary>
	private bool isFishingPossible(out bool bTooShallow)
	{
		bTooShallow = false;
		RaycastHit hitInfo;
		var triggerType = WaterFreeZoneTrigger.ZoneTypes.WATER;
		var playerIsInNoFishingZone = WaterFreeZoneTrigger.IsPlayerInWaterFreeZone(out triggerType);
		if (playerIsInNoFishingZone)
		{
			return false;
		}
		
		var pos = ManualDistanceControlMode ? FPSPlayer.Instance.mainCamTransform.position : RodEnd.position + FPSPlayer.Instance.mainCamTransform.forward * 10f + Vector3.up * 10f;
		var dir = ManualDistanceControlMode ? FPSPlayer.Instance.mainCamTransform.forward : Vector3.down;
		var distance = ManualDistanceControlMode ? GameSettings.S.FishingMaxCastDistance : 100f;
		
		if (!Physics.Raycast(pos, dir, out hitInfo, distance))
		{
			if (ManualDistanceControlMode)
			{
				var rayPos = RodEnd.position + FPSPlayer.Instance.mainCamTransform.forward * GameSettings.S.FishingDefaultCastDistance + Vector3.up * 10f;
				if (!Physics.Raycast(rayPos, Vector3.down, out hitInfo))
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}
		
		if (hitInfo.collider.gameObject.layer != 4)
		{
			return false;
		}
		
		if (Physics.Raycast(hitInfo.point, Vector3.down, out hitInfo, 100, (1 << 0) + (1 << 10))
			&& hitInfo.distance < GameSettings.S.FishingMinWaterDepth)
		{
			bTooShallow = true;
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Releases any biting fish, closes the mini-game, clears both timers, resets the line to 0.5
	/// and returns the lure to the cast point. The phase flags are left as they are.
	/// </summary>
	private void stopFishing()
	{
		if (bFishBite)
		{
			bFishBite = false;
			linkedFish.HasBitten = false;
			linkedFish.OnSlipped();
			linkedFish = null;
			
			if (HUD.Instance != null)
			{
				HUD.Instance.CancelFishingMiniGame();
			}
		}
		fishBiteTime = 0f;
		fishingEndTime = 0f;
			
		reel.lineLength = 0.5f;
		reel.casting = false;
			
		lure.CachedTransform.position = Castpoint.transform.position;
		lureForces = FPSPlayer.Instance.CachedTransform.forward * GameSettings.S.FishingDefaultCastDistance;
	}
	
	/// <summary>
	/// Casts down from 99 units above the point to the point itself, against layer 0 only. So only
	/// a point lying under a surface is moved, onto the first surface hit from above and 0.05 off
	/// along its normal; other points come back unchanged.
	/// </summary>
	private Vector3 pointAbove(Vector3 pointIn)
	{
		Ray ray = new Ray(pointIn + Vector3.up * 99f, -Vector3.up);
		RaycastHit hit;
		int layerMask = 1;
		if (Physics.Raycast(ray, out hit, 99f, layerMask))
		{
			return hit.point + hit.normal * 0.05f;
		}
		return pointIn;
	}
}

/// <summary>
/// Line state shared by the rod's methods: whether it is casting, the share of excess distance that
/// featherFactor lets the line pay out, and the length from the rod tip, which is 0.5 at rest and
/// at most 50.
/// </summary>
public class Reel
{
	public bool casting = false;
	public float featherFactor = 1f;
	public float lineLength = 0.5f;
}
