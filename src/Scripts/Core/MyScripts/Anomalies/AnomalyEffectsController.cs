/*
 * Applies an anomaly's debuffs to victims and reacts to thrown nuts. For each victim,
 * RefreshEffects either fires one-shot debuffs on a probability roll or keeps a per-victim list of
 * lasting debuffs that it creates once and then updates on every later call. UnsetEffects releases
 * that list when the victim leaves, dies or the anomaly cools down. OnScrewNut and NutLeft share
 * the Nuts and OriginalVel lists with the ParticlePlayer coroutine, which keeps a nut's particles
 * alive while the nut stays registered.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Debuffs;

namespace Anomalies
{
	public class AnomalyEffectsController : CachedMonoBehaviour
	{
		[HideInInspector]
		public RandomAnomaly myAnomaly;
		public AudioSource PlayerDamageAudioSource;
				   
		/// <summary>
		/// Set in Start when any entry in possibleDebuffs has the matching type; these flags decide
		/// which nut reactions OnScrewNut performs.
		/// </summary>
		private bool isSlowdown;
		private bool isPush;
		/// <summary>
		/// The last PUSH entry found in Start; it is used only when pushing nuts.
		/// </summary>
		private AllDebuffCurvyParameters PushPar;
		[HideInInspector]
		[SerializeField]
		public List<AllDebuffCurvyParameters> possibleDebuffs = new List<AllDebuffCurvyParameters>();	  
		[System.NonSerialized]
		protected BetterList<Rigidbody> Nuts = new BetterList<Rigidbody>();
		[System.NonSerialized]
		protected BetterList<Vector3> OriginalVel = new BetterList<Vector3>();

		//For inspector
		public void EmptyAction()
		{
		}

		protected float DamageGrowCoeff
		{
			get
			{
				return myAnomaly.DamageGrowCoeff;
			}
		}

		protected bool EffectsEndInAnomaly
		{
			get
			{
				return myAnomaly.EffectsEndInAnomaly;
			}
		}

		/// <summary>
		/// Scans the debuff list once so OnScrewNut does not have to search it per nut.
		/// </summary>
		public void Start()
		{
			for(int i=0; i<possibleDebuffs.Count; i++)
			{
				if(possibleDebuffs[i].Type == DebuffType.SLOWDOWN)
				{
					isSlowdown = true;
				}
				else if(possibleDebuffs[i].Type == DebuffType.PUSH)
				{
					isPush = true;
					PushPar = possibleDebuffs[i];
				}
				else
				{
				}
			}
		}
		
		/// <summary>
		/// normDistance is the victim's distance scaled so that 1.0 is the anomaly's edge; anything
		/// above 1 counts as outside and releases the victim's lasting debuffs.
		/// </summary>
		public void RefreshEffects(AnomalyVictimData whos, float normDistance)
		{
			if(myAnomaly.OnCooldown || (whos.IsPlayer && ((FPSPlayer.Instance== null) || (FPSPlayer.Instance.hitPoints <1 ))))
			{
				UnsetEffects(whos);
				return;
			}

			bool isNeedSound = false;

			if((whos.IsPlayer && (FPSPlayer.Instance.hitPoints >= 1)) || (whos.NPCVictimData.hitPoints >0 && whos.VictimObject.activeSelf))
			{
				if(normDistance > 1.0f)
				{
					UnsetEffects(whos);
					return;
				}
			
				// Lasting debuffs are created on the first call and stored in whos.curDebuffs in
				// the same order as the non-constant entries of possibleDebuffs; curDebuffIndex
				// walks that order on later calls, so possibleDebuffs must not be reordered while
				// a victim holds debuffs.
				bool isInitialized = (whos.curDebuffs.Count != 0);

				int curDebuffIndex = 0;
				for(int i=0; i<possibleDebuffs.Count; i++)
				{
					AllDebuffCurvyParameters curdeb = possibleDebuffs[i];
					if(curdeb.Type == DebuffType.NONE || curdeb.Type == DebuffType.NOTYETIMPLEMENTED)
						continue;

					float myDistance;
					
					// Area and sound effects scale with the anomaly's growth rather than with how
					// deep the victim stands; for example, with GrowCurveValue 0.6 every AOE roll
					// uses 0.6 whatever normDistance is.
					if(curdeb.Type == DebuffType.AOE || curdeb.Type == DebuffType.DOTAOE || curdeb.Type == DebuffType.LOUDSOUND)
					{
						myDistance = myAnomaly.GrowCurveValue;
					}
					else
					{
						myDistance = normDistance;
					}

					//Для аномалий с константным эффектом не применеятся кривая роста. Потому что они константны.
					if(curdeb.Type == DebuffType.CANCELLER || curdeb.Type == DebuffType.DOTHEAL || curdeb.Type == DebuffType.DOTDAMAGE || curdeb.Type == DebuffType.DOTAOE || EffectsEndInAnomaly)
					{
						// A fresh one-shot debuff is rolled on every call. For example, if
						// Probability gives 0.7 at this distance, about 70% of calls apply it.
						if(curdeb.Probability.Evaluate(myDistance) >= Random.Range(0.0f, 1.0f))
						{
							BaseDebuff deb = DebuffsFactory.GetDebuffByType(curdeb.Type);
							deb.FromCurvyParams(curdeb, myDistance, DamageGrowCoeff);
						  	isNeedSound = true;

							deb.source = DebuffSource.GAMEOBJECT;
							deb.sourceObj = CachedGameObject;
							deb.DRSource = DeathReason.ANOMALY;
							
							if(whos.IsPlayer)
								GameClient.player.PlayerData.ApplyDebuff(deb);
							else
								whos.NPCVictimData.ApplyDebuff(deb);
						}
					}
					else
					{
						if(isInitialized)
						{
							TimeDependentDebuff deb = whos.curDebuffs[curDebuffIndex];
							// Existing lasting debuffs always take the new parameters; an inactive
							// one gets another activation roll, and once active it stays active.
							deb.AddParamsCurvy(curdeb, myDistance, DamageGrowCoeff);
							if(!deb.isActive)
							{
								if(curdeb.Probability.Evaluate(myDistance) >= Random.Range(0.0f, 1.0f))
									deb.isActive = true;
							}

							isNeedSound |= deb.isActive;
						}
						else
						{
							TimeDependentDebuff deb = (TimeDependentDebuff)DebuffsFactory.GetDebuffByType(curdeb.Type);
							deb.FromCurvyParams(curdeb, myDistance, DamageGrowCoeff);

							deb.source = DebuffSource.GAMEOBJECT;
							deb.sourceObj = CachedGameObject;
							deb.DRSource = DeathReason.ANOMALY;

							// The debuff lasts until UnsetEffects clears LastingForever, and its
							// activity is controlled here through isActive.
							deb.LastingForever = true;
							deb.ManualActivation = true;
							if(curdeb.Probability.Evaluate(myDistance) > Random.Range(0.0f, 1.0f))
								deb.isActive = true;

							if(whos.IsPlayer)
								GameClient.player.PlayerData.ApplyDebuff(deb);
							else
								whos.NPCVictimData.ApplyDebuff(deb);

							whos.curDebuffs.Add(deb);

							isNeedSound |= deb.isActive;
						}
						curDebuffIndex++;
					}
				}

				//Playing sound
				if(isNeedSound)
				{
					if(PlayerDamageAudioSource != null)
					{
						if(PlayerDamageAudioSource.clip != null)
						{
							PlayerDamageAudioSource.Play();
						}
					}
				}
			}
			else
			{
				UnsetEffects(whos);
			}
		}

		public void AOEExplosion()
		{
			foreach(AllDebuffCurvyParameters deb in possibleDebuffs)
			{
				if(deb.Type != DebuffType.DOTAOE && deb.Type != DebuffType.AOE && deb.Type != DebuffType.LOUDSOUND)
					continue;

				BaseDebuff bf = DebuffsFactory.GetDebuffByType(deb.Type);
				bf.FromParams(deb.ToParameters(myAnomaly.GrowCurveValue));
				bf.source = DebuffSource.GAMEOBJECT;
				bf.sourceObj = gameObject;
				bf.DRSource = DeathReason.ANOMALY;

				GameClient.player.PlayerData.ApplyDebuff(bf);
			}
		}

		/// <summary>
		/// Each inactive debuff is briefly marked active so that LastingForever is cleared while it
		/// is active, then its inactive state is restored. Clearing the list makes the next
		/// RefreshEffects create a new set.
		/// </summary>
		public void UnsetEffects(AnomalyVictimData whos)
		{
			for(int i=0; i<whos.curDebuffs.Count; i++)
			{
				TimeDependentDebuff deb = whos.curDebuffs[i];
				bool deactivateAfterUnset = false;
				if(!deb.isActive)
				{
					deb.isActive = true;
					deactivateAfterUnset = true;
				}
				deb.LastingForever = false;
				
				if(deactivateAfterUnset)
					deb.isActive = false;
			}

			whos.curDebuffs.Clear();
		}

		/// <summary>
		/// Waits at least time seconds and then keeps waiting, checking every 0.5 s, until the
		/// rigidbody is removed from Nuts; only then is the effect object destroyed.
		/// </summary>
		protected IEnumerator ParticlePlayer(GameObject go, Rigidbody rb, float time)
		{
			go.SetActive(true);
			time = Time.time + time;
			while(Time.time < time || Nuts.Contains(rb))
			{
				yield return new WaitForSeconds(0.5f);
			}
			
			if(go != null)
			{
				go.SetActive(false);
				Destroy(go);
			}
		}

		public bool OnScrewNut(Transform trans, int id)
		{
			bool isNeedToEatIt = false;

			if(isSlowdown)
			{
				Rigidbody rb = trans.rigidbody;
				OriginalVel.Add(rb.velocity);
				// Speed is scaled by distance from the centre over the anomaly size. For example,
				// a nut 1 unit from the centre of a size-4 anomaly keeps 25% of its velocity.
				rb.velocity *= ((trans.position - CachedTransform.position).magnitude / myAnomaly.mySize);
				rb.angularVelocity *= 3f;
				rb.useGravity = false;
				Nuts.Add(rb);
				isNeedToEatIt = true;
			}
			
			if(isPush)
			{
				PushEffect pe = new PushEffect();
				pe.FromParams(PushPar.ToParameters(0.5f));
				StartCoroutine(pe.ApplyPush(trans, CachedTransform, false));
				isNeedToEatIt = true;
			}

			// The dictionary in each debuff maps the nut id to a particle prefab; a matching
			// prefab also registers the nut, which keeps its particles playing.
			for(int i=0; i<possibleDebuffs.Count; i++)
			{
				AllDebuffCurvyParameters deb = possibleDebuffs[i];
				ParticleSystem prefab;
				if(deb.ScrewNutEffect != null && deb.ScrewNutEffect.TryGetValue(id, out prefab))
				{
					if(prefab != null)
					{
						ParticleSystem go = (ParticleSystem)Instantiate(prefab);
						Transform gotr = go.transform;
						gotr.parent = trans;
						gotr.localPosition = gotr.position;
						go.enableEmission = true;
						
						Rigidbody rb = trans.rigidbody;
						StartCoroutine(ParticlePlayer(go.gameObject, rb, deb.EmitLength));
						if(!Nuts.Contains(rb))
							Nuts.Add(rb);
						
						isNeedToEatIt = true;
					}
				}
			}

			return isNeedToEatIt;
		}
		
		/// <summary>
		/// Removes the leaving nut's stored velocity and then drops destroyed (null) bodies from
		/// Nuts. The index is decremented after each removal so that the element shifted into place
		/// is still checked.
		/// </summary>
		public void NutLeft(Collider col)
		{
			Rigidbody rb = col.rigidbody;
			rb.useGravity = true;
			OriginalVel.RemoveAt(Nuts.IndexOf(rb));
			Nuts.Remove(rb);
			for(int i=0; i<Nuts.size; i++)
			{
				if(Nuts[i] == null)
				{
					Nuts.RemoveAt(i);
					i--;
				}
			}
		}
	}
}
