/*
 * Base for timed debuffs. Setting isActive to true calls OnActivation, sets the first tick at now
 * plus Delay and sets expiry Duration after that. UpdateDebuff runs Act once every Tick seconds
 * and returns true once the next tick lies past expiry, unless LastingForever is set. Deactivation
 * calls OnDeactivation and moves both times so the next update reports the debuff as finished.
 * Subclasses supply Act, the two hooks and the AddParams merge methods.
 */
using System;
using System.IO;
using UnityEngine;
namespace Debuffs {
	[Serializable]
	
	public abstract class TimeDependentDebuff : BaseDebuff {
		public float Delay;
		public float Tick = 1f;
		
		protected bool _LastingForever;
		protected float _Duration = 1f;
		protected float expirationTime;
		protected float nextTickTime;

		protected bool activated;
		
		protected abstract void OnActivation();
		
		protected abstract void OnDeactivation();
		
		protected abstract void Act(ISupportDebuffs victim);

		public TimeDependentDebuff(float duration = 1, float delay = 0, float tick = 1, Color? painColor = null, bool activated = false) : base(painColor) {
			Duration = duration;
			Delay = delay;
			Tick = tick;
			isActive = activated;
		}

		public float Duration {
			get { return _Duration; }
			set {
				// Changing Duration on an active debuff moves expiry by the difference: going from
				// 10 to 15 adds 5 seconds.
				if (activated) expirationTime += value - _Duration;
				_Duration = value;
			}
		}

		public float TTL { get { return expirationTime - Time.time; } }

		public bool LastingForever {
			get { return _LastingForever; }
			set {
				// Turning off LastingForever restarts the full duration from now.
				if (_LastingForever && !value) expirationTime = Time.time + _Duration;
				_LastingForever = value;
			}
		}

		protected override void ToFile(BinaryWriter writer) {
			base.ToFile(writer);
			writer.Write(Duration);
			writer.Write(Delay);
			writer.Write(Tick);
		}

		protected override void FromFile(BinaryReader reader) {
			base.FromFile(reader);
			// Loaded through the property, so loading into an active debuff also shifts its
			// expiry.
			Duration = reader.ReadSingle();
			Delay = reader.ReadSingle();
			Tick = reader.ReadSingle();
		}
		
		protected override void ToFileCurvy(BinaryWriter writer, AllDebuffCurvyParameters par) {
			base.ToFileCurvy(writer, par);
			writer.Write(par.Duration);
			writer.Write(par.Delay);
			writer.Write(par.Tick);
		}
		
		protected override void FromFileCurvy(BinaryReader reader, AllDebuffCurvyParameters par) {
			base.FromFileCurvy(reader, par);
			par.Duration = reader.ReadSingle();
			par.Delay = reader.ReadSingle();
			par.Tick = reader.ReadSingle();
		}
		
		public override void FromParams(AllDebuffParameters par) {
			Duration = par.Duration;
			Delay = par.Delay;
			Tick = par.Tick;
			base.FromParams(par);
		}
		
		public override void FromCurvyParams(AllDebuffCurvyParameters par, float t, float damageMod) {
			Duration = par.Duration;
			Delay = par.Delay;
			Tick = par.Tick;
			base.FromCurvyParams(par, t, damageMod);
		}
		
		public override AllDebuffParameters ToParams(AllDebuffParameters par) {
			par.Duration = Duration;
			par.Delay = Delay;
			par.Tick = Tick;
			return base.ToParams(par);
		}
		
		public override BaseDebuff Clone() {
			TimeDependentDebuff ret = (TimeDependentDebuff)base.Clone();
			ret.LastingForever = LastingForever;
			return ret;
		}
		
		public override bool isActive {
			get { return activated; }
			set {
				if (value) {
					// OnActivation runs before activated is set, so the hook still sees the old
					// state.
					OnActivation();
					activated = true;
					nextTickTime = Time.time + Delay;
					// Example: now 100, Delay 2, Duration 10 gives the first tick at 102 and
					// expiry at 112.
					expirationTime = nextTickTime + Duration;
				} else if (activated) {
					OnDeactivation();
					// activated stays true, but the next tick is moved past expiry, so the next
					// UpdateDebuff returns true. Example: at time 105 with expiry 112,
					// nextTickTime becomes 212 and expiry 104.
					nextTickTime = Mathf.Max(expirationTime, Time.time) + 100;
					expirationTime = Time.time - 1;
					_LastingForever = false;
				}
			}
		}
		
		public abstract void AddParams(AllDebuffParameters par);
		
		public abstract void AddParamsCurvy(AllDebuffCurvyParameters par, float t, float DamageMod);

		public override bool UpdateDebuff(ISupportDebuffs victim) {
			if (activated) {
				// With ticks from 102, Tick 1 and expiry 112, Act runs at 102 through 112, 11
				// times. After that nextTickTime is 113, which ends it. At most one tick runs per
				// call.
				if (nextTickTime > expirationTime && !LastingForever) return true;
				if (Time.time >= nextTickTime) {
					nextTickTime += Tick;
					Act(victim);
				}
			}
			return false;
		}
	}
}
