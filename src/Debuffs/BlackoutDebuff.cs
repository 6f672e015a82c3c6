/*
 * Applies a blackout to players: it reuses the SlowdownDebuff multiplier (SlowMultiplicator) as a
 * factor on the victim's BlackoutPower and registers a blackout of the chosen kind with the
 * player's data. Act works only on players and clears itself at once for any other victim. Each
 * time the debuff is marked changed, Act divides out the factor it applied last
 * (realMultiplicator) and multiplies in the current one, so updates replace the earlier factor
 * rather than pile up. Clear divides the last factor out and unregisters the blackout. In params
 * and curve data the factor travels as BlackoutPower, after the base fields.
 */
using System.IO;
using UnityEngine;
namespace Debuffs {
	public class BlackoutDebuff : SlowdownDebuff {
		protected bool isSet;
		
		protected BlackoutTypes blackoutType;

		public BlackoutDebuff(BlackoutTypes blackoutType = BlackoutTypes.ANY, float pwr = 1, float duration = 10, float delay = 0, float tick = 1, Color? painColor = null, bool activated = false) : base(pwr, duration, delay, tick, painColor, activated) {
			this.blackoutType = blackoutType;
		}
		
		public override DebuffType type { get { return DebuffType.BLACKOUT; } }

		public override AllDebuffParameters ToParams(AllDebuffParameters par) {
			par.BlackoutPower = SlowMultiplicator;
			return base.ToParams(par);
		}
		
		public override void FromParams(AllDebuffParameters par) {
			base.FromParams(par);
			// Assigned after base.FromParams, so the blackout value wins over anything the base
			// wrote into SlowMultiplicator.
			SlowMultiplicator = par.BlackoutPower;
		}
		
		public override void FromCurvyParams(AllDebuffCurvyParameters par, float t, float damageMod) {
			base.FromCurvyParams(par, t, damageMod);
			SlowMultiplicator = par.BlackoutPower.Evaluate(t);
		}

		protected override void ToFileCurvy(BinaryWriter writer, AllDebuffCurvyParameters par) {
			base.ToFileCurvy(writer, par);
			UsefulServer.SerializeCurve(writer, par.BlackoutPower);
		}
		
		protected override void FromFileCurvy(BinaryReader reader, AllDebuffCurvyParameters par) {
			base.FromFileCurvy(reader, par);
			par.BlackoutPower = UsefulServer.DeSerializeCurve(reader);
		}
		
		protected override void OnActivation() {
			// The base isActive setter calls this hook before it sets activated to true, so a
			// first activation sets changed to true and reactivating an already active debuff
			// leaves it false.
			changed = !activated;
			isSet = false;
		}

		protected override void OnDeactivation() {}

		protected override void Act(ISupportDebuffs victim) {
			// Non-player victims get no blackout and the debuff ends on its first act.
			if (!victim.IsPlayer) {
				Clear(victim);
				return;
			}
			if (changed) {
				// isSet makes the blackout register once per activation, while the factor below
				// can be updated many times.
				if (!isSet) {
					isSet = true;
					GameClient.player.PlayerData.AddBlackout(blackoutType);
				}
				// Example: the last applied factor was 0.5 and left BlackoutPower at 0.5; with a
				// new factor of 0.2, 0.5 / 0.5 * 0.2 = 0.2. realMultiplicator must not be zero
				// here.
				victim.BlackoutPower = (victim.BlackoutPower / realMultiplicator) * SlowMultiplicator;
				realMultiplicator = SlowMultiplicator;
				changed = false;
			}
		}
		
		public override void Clear(ISupportDebuffs victim) {
			// Setting LastingForever to false restarts expirationTime in the base only when it was
			// true; TimeLeft -1 ends the timing.
			TimeLeft = -1;
			LastingForever = false;
			// The factor is undone only if this instance registered the blackout, which keeps the
			// division in step with the multiplication in Act.
			if (isSet) {
				GameClient.player.PlayerData.RemoveBlackout(blackoutType);
				victim.BlackoutPower = victim.BlackoutPower / realMultiplicator;
				isSet = false;
			}
			isActive = false;
		}
		
		public override void AddParams(AllDebuffParameters par) {
			// Merging another blackout replaces the factor instead of combining the two.
			SlowMultiplicator = par.BlackoutPower;
		}
		
		public override void AddParamsCurvy(AllDebuffCurvyParameters par, float t, float DamageMod) {
			SlowMultiplicator = par.BlackoutPower.Evaluate(t);
		}

		public override float GetCurrentMult() {
			// Returns the player's whole BlackoutPower, not the factor of this one debuff.
			return GameClient.player.PlayerData.BlackoutPower;
		}

		public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList) {
			var characteristic = new ItemCharacteristic();
			// The title key is built from the type name plus "Noun". The value stays empty because
			// a blackout shows no number.
			characteristic.Title = Locale.Instance.Get("UI/Characteristics/Debuffs/" + type + "Noun");
			characteristic.Value = string.Empty;
			characteristic.OldValue = string.Empty;
			characteristicsList.Add(characteristic);
		}

		public override void GetTransmutationCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, float? newAmount) {
			var characteristic = new ItemCharacteristic();
			characteristic.Title = Locale.Instance.Get("UI/Characteristics/Debuffs/" + type + "Noun");
			characteristic.Value = string.Empty;
			characteristic.OldValue = string.Empty;
			characteristicsList.Add(characteristic);
		}
	}
}
