/*
 * Bleed debuff that changes the victim's max HP by BleedAmount, with SlowMultiplicator pinned to 1
 * so the slowdown base adds no slowdown. Every write to BleedAmount marks the debuff changed. Act
 * then passes ChangeMaxHP only the difference from the amount already applied, so the total
 * applied matches the latest amount. Clear reverses the whole applied total and zeroes both
 * amounts. The reason passed for the change depends on the damage source. The screen fade runs on
 * every act.
 */
using System.IO;
using UnityEngine;
namespace Debuffs {
	public class BleedDamage : SlowdownDebuff {
		/// <summary>
		/// Writing this field directly, as Clear does, skips the changed flag that the property
		/// sets.
		/// </summary>
		protected float _BleedAmount;
		
		/// <summary>
		/// Amount already passed to ChangeMaxHP; Act and Clear work from it.
		/// </summary>
		protected float prevBleedAmount;
		
		public BleedDamage(float BleedAmount = 10, float duration = 10, float delay = 0, float tick = 1, Color? painColor = null, bool activated = false) : base(1, duration, delay, tick, painColor, activated) {
			this.BleedAmount = BleedAmount;
			prevBleedAmount = 0;
		}
		
		public override DebuffType type { get { return DebuffType.BLEED; } }
		
		public override float SlowMultiplicator { get { return 1; } set {}}

		public virtual float BleedAmount {
			get { return _BleedAmount;}
			set {
				_BleedAmount = value;
				changed = true;
			}
		}
		
		protected override void ToFile(BinaryWriter writer) {
			base.ToFile(writer);
			writer.Write(BleedAmount);
		}

		protected override void FromFile(BinaryReader reader) {
			base.FromFile(reader);
			// Loaded through the property, so the new amount is marked changed.
			BleedAmount = reader.ReadSingle();
		}
		
		protected override void ToFileCurvy(BinaryWriter writer, AllDebuffCurvyParameters par) {
			base.ToFileCurvy(writer, par);
			UsefulServer.SerializeCurve(writer, par.BleedAmount);
		}
		
		protected override void FromFileCurvy(BinaryReader reader, AllDebuffCurvyParameters par) {
			base.FromFileCurvy(reader, par);
			par.BleedAmount = UsefulServer.DeSerializeCurve(reader);
		}
		
		public override void UpgradeDebuff(float amount) {
			// amount is a factor: UpgradeSkill with +20 on a buff gives 1.2, turning 10 into 12.
			BleedAmount *= amount;
		}
		
		public override void FromParams(AllDebuffParameters par) {
			BleedAmount = par.BleedAmount;
			base.FromParams(par);
		}
		
		public override void FromCurvyParams(AllDebuffCurvyParameters par, float t, float damageMod) {
			// Example: the curve gives 8 at t and damageMod is 1.5, so BleedAmount becomes 12.
			BleedAmount = par.BleedAmount.Evaluate(t) * damageMod;
			base.FromCurvyParams(par, t, damageMod);
		}
		
		public override AllDebuffParameters ToParams(AllDebuffParameters par) {
			par.BleedAmount = BleedAmount;
			return base.ToParams(par);
		}
	
		protected override void Act(ISupportDebuffs victim) {
			if (changed) {
				DeathReason damageReason = DeathReason.UNKNOWN;
				// Potions and artifacts count as suicide, game objects use the DRSource stamped on
				// the clone, and any other source is unknown.
				switch (source) {
					case DebuffSource.POTION:
					case DebuffSource.ARTIFACT:
						damageReason = DeathReason.SUICIDE;
						break;
					case DebuffSource.GAMEOBJECT:
						damageReason = DRSource;
						break;
					default:
						damageReason = DeathReason.UNKNOWN;
						break;
				}
				// Example: prevBleedAmount 10 and a new amount of 15 change max HP by 5, and 15
				// becomes the new baseline.
				victim.ChangeMaxHP(_BleedAmount - prevBleedAmount, damageReason);
				prevBleedAmount = _BleedAmount;
				changed = false;
			}
			JustFadeScreen();
		}
		
		public override void Clear(ISupportDebuffs victim) {
			TimeLeft = -1;
			DeathReason damageReason = DeathReason.UNKNOWN;
			switch (source) {
				case DebuffSource.POTION:
				case DebuffSource.ARTIFACT:
					damageReason = DeathReason.SUICIDE;
					break;
				case DebuffSource.GAMEOBJECT:
					damageReason = DRSource;
					break;
				default:
					damageReason = DeathReason.UNKNOWN;
					break;
			}
			// Undoes the full applied total. Zeroing both amounts makes a second Clear pass zero.
			victim.ChangeMaxHP(-prevBleedAmount, damageReason);
			_BleedAmount = 0;
			prevBleedAmount = 0;
			isActive = false;
		}

		public override void AddParams(AllDebuffParameters par) {
			// Replacing the amount is safe to repeat, because Act applies only the difference.
			BleedAmount = par.BleedAmount;
		}
		
		public override void AddParamsCurvy(AllDebuffCurvyParameters par, float t, float DamageMod) {
			base.AddParamsCurvy(par, t, DamageMod);
			BleedAmount = par.BleedAmount.Evaluate(t) * DamageMod;
		}
		
		public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList) {
			var characteristic = new ItemCharacteristic();
			characteristic.Title = Locale.Instance.Get("UI/Characteristics/Debuffs/Bleed");
			// The cast cuts off the fraction: 12.7 shows as "12".
			characteristic.Value = ((int)BleedAmount).ToString();
			characteristic.OldValue = string.Empty;
			characteristicsList.Add(characteristic);
		}

		public override void GetTransmutationCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, float? newAmount) {
			var characteristic = new ItemCharacteristic();
			characteristic.Title = Locale.Instance.Get("UI/Characteristics/Debuffs/Bleed");
			characteristic.OldValue = ((int)BleedAmount).ToString();
			// With no new amount, the new column repeats the old value.
			characteristic.Value = newAmount == null ? characteristic.OldValue : ((int)newAmount.Value).ToString();
			characteristicsList.Add(characteristic);
		}
	}
}
