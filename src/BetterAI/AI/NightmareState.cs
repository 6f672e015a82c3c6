/*
 * Runs a self-contained stalking behaviour. Act keeps the creature turned to the player's yaw plus
 * 180 degrees and blinks its eyes. When the jump time arrives, Act hides the creature and hands
 * control to a coroutine that runs on the player. The coroutine waits, brings the creature back,
 * and either places it out of reach (torch held, failed attack roll or nearby campfire) or
 * directly in front of the player for a paralysing attack. NextJumpTime, IsJumping, IsDead and
 * failedAttacks are shared between Act and that coroutine.
 */
using UnityEngine;
using System.Collections;

namespace AIHelpers
{
	public class AINightmareState : AIState
	{
		AINightmareProperties properties;
		public AINightmareState(BetterAI ai, AINightmareProperties properties) : base (ai)
		{
			this.properties = properties;
		}

		public override AIStateType Type { get { return AIStateType.Nightmare; } }

		float NextJumpTime;
		float NextBlinkTime;
		float NextUnblinkTime;
		bool IsJumping = false;
		bool IsDead = false;

		public override void InitTransitions ()
		{
			//No transitions, it's an independent state at all.
		}


		/// <summary>
		/// Schedules the next blink a random period from now, with reopening BlinkTime later. For
		/// example, periods 2 to 5 with BlinkTime 0.2 at time 10 give a blink between 12 and 15 and
		/// reopening 0.2 s after it.
		/// </summary>
		void ResetBlink()
		{
			NextBlinkTime = Time.time + Random.Range (properties.BlinkMinPeriod, properties.BlinkMaxPeriod);
			NextUnblinkTime = NextBlinkTime + properties.BlinkTime;
		}

		public override void StateStart ()
		{
			// A jump time in the past makes the first Act outside observer mode teleport at once.
			NextJumpTime = -1f;
			ResetBlink ();
		}

		int failedAttacks = 0;
		public override AIState Act ()
		{
			// IsJumping blocks a second teleport while the coroutine is pending, and observer mode
			// suppresses teleports entirely.
			if (Time.time >= NextJumpTime && !IsJumping && !FPSPlayer.IsObserverMode)
			{
				if (properties.DisappearParticles != null)
				{
					SelfDestroyer sd = properties.DisappearParticles;
					var sdTransform = sd.transform;
					// The prefab's own position is added as an offset from the creature's
					// position.
					sd = (SelfDestroyer)Object.Instantiate(sd, myAI.CachedTransform.position + sdTransform.position, sdTransform.rotation);
					sd.transform.parent = G.S.GetObjectParent(sd.gameObject);
				}
                SpawnRandomizerServer.LockedTransforms.Add(myAI.CachedTransform);
				myAI.CachedGameObject.SetActive (false);
				// Started on the player because Unity cannot run a coroutine on the creature's
				// object, which was just deactivated.
				FPSPlayer.Instance.StartCoroutine(TeleportationLogics());
			}
			else
			{
				// The player's yaw plus 180 degrees, so a creature placed in front of the player
				// faces them.
				Quaternion TargetRot = Quaternion.Euler (new Vector3 (0f, FPSPlayer.Instance.CachedTransform.eulerAngles.y + 180, 0f));
				myAI.CachedTransform.rotation = TargetRot;

				if (properties.Eyes != null)
				{
					// After NextBlinkTime the eyes go off once. Once NextUnblinkTime has passed
					// they come back and a new blink is scheduled.
					if (Time.time > NextBlinkTime)
					{
						if (Time.time > NextUnblinkTime)
						{
							properties.Eyes.SetActive(true);
							ResetBlink();
						}
						else if (properties.Eyes.activeSelf)
						{
							properties.Eyes.SetActive(false);
							NextUnblinkTime = Time.time + properties.BlinkTime;
						}
					}
				}
				if (FPSPlayer.IsObserverMode)
				{
					// Keeps pushing the jump time ahead, so no teleport fires while observing.
					NextJumpTime = Random.Range(properties.TeleportMinCooldown, properties.TeleportMaxCooldown) + Time.time;
				}
			}
			return this;
		}

		IEnumerator TeleportationLogics()
		{
			// Set before the first yield, so Act already sees it in the frame the coroutine
			// starts.
			IsJumping = true;
			
			// IsDead selects the random delay range that is used after an attack the creature
			// survives.
			if (IsDead)
			{
				yield return new UnityEngine.WaitForSeconds(Random.Range(properties.DeathDisappearMinTime, properties.DeathDisappearMaxTime));
			}
			else
			{
				yield return new UnityEngine.WaitForSeconds(properties.InvisibleTime);
			}

			// The creature may have been destroyed during the wait.
			if (myAI == null || myAI.CachedGameObject == null)
				yield break;
			IsDead = false;

			if (properties.AppearParticles != null)
			{
				SelfDestroyer ps = properties.AppearParticles;
				var psTr = ps.transform;
				ps = (SelfDestroyer)Object.Instantiate (ps, myAI.CachedTransform.position + psTr.position, psTr.rotation);
				ps.transform.parent = G.S.GetObjectParent(ps.gameObject);
			}
			SpawnRandomizerServer.LockedTransforms.Remove(myAI.CachedTransform);

			bool hasCamp = false;
			// A weapon that spends durability on its special effect counts as a torch here.
			WeaponItem weapon = GameClient.player.InventorySlots.GetWeapon (GameClient.player.PlayerData.WeaponIndex);
			var hasTorch = weapon != null && weapon.SpecialEffectDurabilityCost > 0f;
			var fpTrans = FPSPlayer.Instance.CachedTransform;
			var rot = Quaternion.Euler (new Vector3 (0f, fpTrans.eulerAngles.y + 180f, 0f));
			// The curve gives the attack chance in percent for the number of misses so far. If it
			// returns 30, a roll of 30 or above (70%) skips the attack and the creature appears as
			// if a torch were held.
			if (!hasTorch && !hasCamp && Random.value * 100 >= properties.AttackProbabilityCurve.Evaluate (failedAttacks))
				hasTorch = true;
			Vector3 pos;
			// In the torch case the point is random on a circle around the player, with a radius
			// equal to the root of the squared range: 25 gives 5 units.
			if (hasTorch)
				pos = fpTrans.position + Quaternion.Euler (0f, Random.Range (0f, 360f), 0f) * Vector3.forward * Mathf.Sqrt (properties.TorchSqrFearRange);
			else
			{
				float sqrDist;
				var closestCamp = GameClient.player.PlayerData.GetClosestCampfire (FPSPlayer.Instance.CachedTransform.position, false, out sqrDist);
				hasCamp = closestCamp != null && sqrDist < properties.CampFearSqrRange;
				if (hasCamp)
					pos = closestCamp.CachedTransform.position + Quaternion.Euler (0f, Random.Range (0f, 360f), 0f) * Vector3.forward * Mathf.Sqrt (properties.CampFearSqrRange);
				else
					pos = fpTrans.position + fpTrans.forward * properties.PlayerAttackDist;
			}
			myAI.WarpTo (pos, rot);
			myAI.CachedGameObject.SetActive (true);
			if (!hasTorch && !hasCamp)
			{
				// Pitch for the player's view. With the player 1 unit above the eye point and
				// PlayerAttackDist 2, atan(0.5) gives about 26.6 degrees.
				float yDist = fpTrans.position.y - myAI.transform.position.y - myAI.VisionProperties.eyeHeight;
				FPSPlayer.Instance.FPSWalkerComponent.SmoothMouseLookComponent.SetRotation (new Vector3 (Mathf.Atan (yDist / properties.PlayerAttackDist) * Mathf.Rad2Deg, fpTrans.eulerAngles.y, 0f));
                // Paralysis lasts across both halves of AttackTime, and every exit below clears it
                // again.
                GameClient.player.PlayerData.IsParalyzed = true;
				yield return new UnityEngine.WaitForSeconds (properties.AttackTime / 2f);
				if (myAI == null || myAI.CachedGameObject == null)
				{
                    GameClient.player.PlayerData.IsParalyzed = false;
					yield break;
				}
				myAI.npcAttack.FireDirect (false, 1f);
				yield return new UnityEngine.WaitForSeconds (properties.AttackTime / 2f);
                GameClient.player.PlayerData.IsParalyzed = false;
				if (myAI == null || myAI.CachedGameObject == null)
					yield break;
				// On a DeathChance roll the creature plays dead and IsJumping stays true, so Act
				// starts no further teleport. Otherwise IsDead and a jump time in the past trigger
				// another teleport at once.
				if (Random.value * 100f <= properties.DeathChance)
				{
					myAI.PlayDead ();
				}
				else
				{
					IsJumping = false;
					IsDead = true;
					NextJumpTime = Time.time - 1f;
				}
				failedAttacks = 0;
			}
			else
			{
				// An appearance without an attack waits a random cooldown and counts as a miss for
				// the attack curve.
				NextJumpTime = Random.Range(properties.TeleportMinCooldown, properties.TeleportMaxCooldown) + Time.time;
				IsJumping = false;
				failedAttacks ++;
			}
			ResetBlink ();
		}

		public override void StateEnd ()
		{
        }

		public override void ProcessDamaging (float amount)
		{
			// Near-zero damage, such as 0.05, forces an immediate teleport. Larger amounts are
			// ignored here.
			if (Mathf.Abs(amount) < 0.1f)
				NextJumpTime = Time.time - 1f;
		}
    }
}
