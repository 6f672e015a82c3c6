/*
 * Base for damage over time. On each tick it rolls a damage value between MinDamage and MaxDamage
 * and passes it to the victim's ApplyDamage, then shows particles. UpdateDebuff is overridden so
 * the roll happens before Act and the tick time moves on after it. AddDebuff always returns
 * ADDSEPARATE, so every application runs on its own. File and curve data add MaxDamage, MinDamage
 * and the damage type after the base fields.
 */
using System;
using System.IO;
using UnityEngine;
using Random = UnityEngine.Random;
namespace Debuffs {
	public abstract class PeriodicDamageDebuff : TimeDependentDebuff {
		public float MinDamage;
		public float MaxDamage;
		
		protected float Damage;
		
		protected DamageType _damageType = DamageType.NOTYPE;

		public PeriodicDamageDebuff(float minDamage = 0, float? maxDamage = null, DamageType damageType = DamageType.NOTYPE,
			Color? painColor = null, float delay = 0, float duration = 0, float tick = 1, bool activated = false) : base(duration, delay, tick, painColor, activated) {
			MinDamage = minDamage;
			// With no max given, damage is fixed at minDamage.
			MaxDamage = maxDamage == null ? minDamage : maxDamage.Value;
			_damageType = damageType;
		}

		public virtual DamageType damageType {
			get { return _damageType; }
			set {
				_damageType = value;
			}
		}

		public override int GetTypeCode() {
			// Gives a separate code to each damage type: a type value of 3 gives 1003.
			int code = 1000 + (int)_damageType;
			
			return code;
		}

		protected override void ToFile(BinaryWriter writer) {
			base.ToFile(writer);
			// Written as Max then Min; FromFile reads them in the same order.
			writer.Write(MaxDamage);
			writer.Write(MinDamage);
			writer.Write((int) damageType);
		}

		protected override void FromFile(BinaryReader reader) {
			base.FromFile(reader);
			MaxDamage = reader.ReadSingle();
			MinDamage = reader.ReadSingle();
			damageType = (DamageType)reader.ReadInt32();
		}

		protected override void ToFileCurvy(BinaryWriter writer, AllDebuffCurvyParameters par) {
			base.ToFileCurvy(writer, par);
			UsefulServer.SerializeCurve(writer, par.MaxDamage);
			UsefulServer.SerializeCurve(writer, par.MinDamage);
			writer.Write((int)par.DamageType);
		}
		
		protected override void FromFileCurvy(BinaryReader reader, AllDebuffCurvyParameters par) {
			base.FromFileCurvy(reader, par);
			par.MaxDamage = UsefulServer.DeSerializeCurve(reader);
			par.MinDamage = UsefulServer.DeSerializeCurve(reader);
			par.DamageType = (DamageType)reader.ReadInt32();
		}
		
		public override void UpgradeDebuff(float amount) {
			// Both ends scale: 10–20 with 1.1 becomes 11–22.
			MaxDamage *= amount;
			MinDamage *= amount;
		}
		
		public override void FromParams(AllDebuffParameters par) {
			MinDamage = par.MinDamage;
			MaxDamage = par.MaxDamage;
			damageType = par.damageType;
			base.FromParams(par);
		}
		
		public override void FromCurvyParams(AllDebuffCurvyParameters par, float t, float damageMod) {
			MinDamage = par.MinDamage.Evaluate(t) * damageMod;
			MaxDamage = par.MaxDamage.Evaluate(t) * damageMod;
			damageType = par.DamageType;
			base.FromCurvyParams(par, t, damageMod);
		}
		
		public override AllDebuffParameters ToParams(AllDebuffParameters par) {
			par.MaxDamage = MaxDamage;
			par.MinDamage = MinDamage;
			par.damageType = damageType;
			return base.ToParams(par);
		}

		protected override void Act(ISupportDebuffs victim) {
			// A roll of zero, as when both bounds are 0, skips damage and particles.
			if (Damage != 0) {
				victim.ApplyDamage(null, Damage, damageType, IsCausedByPlayer, GetDeathReason(), true, false, 0, PainColor);
				SetParticles(victim);
			}
		}

		public override bool UpdateDebuff(ISupportDebuffs victim) {
			if (activated) {
				// Returns true once the next tick would fall past expiry, unless the debuff lasts
				// forever.
				if (nextTickTime > expirationTime && !LastingForever) return true;
				if (Time.time >= nextTickTime) {
					Damage = Random.Range(MinDamage, MaxDamage);
					Act(victim);
					// Here the tick time moves on after Act; the base moves it before.
					nextTickTime += Tick;
				}
			}
			return false;
		}

		protected override void OnActivation() {}
		protected override void OnDeactivation() {}
		public override void Clear(ISupportDebuffs victim) {
			base.Clear(victim);
			isActive = false;
		}
		
		public override AdditionReturnType AddDebuff(BaseDebuff addMe) {
			return AdditionReturnType.ADDSEPARATE;
		}

		public override void AddParams(AllDebuffParameters par) {
			// Merging replaces only the damage range and leaves the timing alone.
			MinDamage = par.MinDamage;
			MaxDamage = par.MaxDamage;
		}
		
		public override void AddParamsCurvy(AllDebuffCurvyParameters par, float t, float DamageMod) {
			MinDamage = par.MinDamage.Evaluate(t) * DamageMod;
			MaxDamage = par.MaxDamage.Evaluate(t) * DamageMod;
		}
	}
}
