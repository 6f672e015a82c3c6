/*
 * Time-based effects that scale one multiplier on a target, with SlowdownDebuff holding the shared
 * logic and its subclasses retargeting it to stamina, strength, vitality and weapon durability.
 * Each instance keeps a target factor and the factor it has actually applied. When the target
 * changes, Act divides the old factor out of the victim's multiplier and multiplies the new one
 * in, so effects on the same stat compose and Clear can remove each one alone. The target comes
 * from plain parameters, from curves evaluated at t, or from binary data.
 */
using System;
using System.IO;

namespace Debuffs {
	public class SlowdownDebuff : TimeDependentDebuff {
		/// <summary>
		/// Raised whenever the target factor may differ from the applied one. UpdateDebuff then
		/// calls Act at once instead of waiting for the next tick, and Act clears the flag.
		/// </summary>
		protected bool     changed = true;
		/// <summary>
		/// The factor currently multiplied into the victim's stat; 1 means nothing is applied, and
		/// Act and Clear both divide by it.
		/// </summary>
		protected float    realMultiplicator = 1;
		protected float    _SlowMultiplicator = 1;
		/// <summary>
		/// Caches the buff or debuff classification on the first read, and later target changes do
		/// not update it.
		/// </summary>
		private bool? bBuff = null;

		/// <summary>
		/// slowMul goes through the setter, so it is clamped to at least 0.01. The default 1 equals
		/// the initial applied factor and is skipped, which leaves the target at 1.
		/// </summary>
		public SlowdownDebuff(float slowMul = 1, float duration = 10, float delay = 0, float tick = 0.3f, Nullable<UnityEngine.Color> painColor = null, bool activated = false) : base (duration, delay, tick, painColor, activated) {
			SlowMultiplicator = slowMul;
			realMultiplicator = 1;
		}

		public override DebuffType type {
			get { return DebuffType.SLOWDOWN; }
		}

		/// <summary>
		/// A target above 1 counts as a buff (for example 1.2), while 0.7 counts as a debuff.
		/// </summary>
		public override bool isBuff {
			get {
				if (bBuff == null)
					bBuff = _SlowMultiplicator > 1;
				return bBuff.Value;
			}
		}

		public virtual float SlowMultiplicator {
			get { return _SlowMultiplicator; }
			set {
				// Compares against the applied factor rather than the current target, so assigning
				// the value already applied leaves both the target and the flag alone.
				if (value != realMultiplicator) {
					_SlowMultiplicator = value;
					// The 0.01 floor keeps realMultiplicator, which Act copies from the target,
					// from ever being zero when Clear divides by it.
					if (_SlowMultiplicator <= 0.01f)
						_SlowMultiplicator = 0.01f;
					changed = true;
				}
			}
		}

		protected override void ToFile (BinaryWriter writer) {
			base.ToFile (writer);
			writer.Write (SlowMultiplicator);
		}

		/// <summary>
		/// Loaded state is not yet applied to any victim, so the applied factor restarts at 1 and
		/// changed forces Act on the next update.
		/// </summary>
		protected override void FromFile (BinaryReader reader) {
			base.FromFile (reader);
			SlowMultiplicator = reader.ReadSingle ();
			realMultiplicator = 1;
			changed = true;
		}

		/// <summary>
		/// The slowdown curve is written after the base data, and FromFileCurvy reads in the same
		/// order. Subclasses append their own curve after this one.
		/// </summary>
		protected override void ToFileCurvy (BinaryWriter writer, AllDebuffCurvyParameters par) {
			base.ToFileCurvy (writer, par);
			UsefulServer.SerializeCurve (writer, par.SlowMultiplicator);
		}

		protected override void FromFileCurvy (BinaryReader reader, AllDebuffCurvyParameters par) {
			base.FromFileCurvy (reader, par);
			par.SlowMultiplicator = UsefulServer.DeSerializeCurve (reader);
		}

		/// <summary>
		/// Replaces the target rather than scaling it.
		/// </summary>
		public override void UpgradeDebuff (float amount) {
			SlowMultiplicator = amount;
		}

		/// <summary>
		/// Fills the slowdown field before handing the same object to the base, which returns it.
		/// </summary>
		public override AllDebuffParameters ToParams (AllDebuffParameters par) {
			par.SlowMultiplicator = SlowMultiplicator;
			return base.ToParams (par);
		}
		/// <summary>
		/// Sets this field before the base reads the rest. Subclasses run the base first and then
		/// overwrite the target from their own field.
		/// </summary>
		public override void FromParams (AllDebuffParameters par) {
			SlowMultiplicator = par.SlowMultiplicator;
			realMultiplicator = 1;
			changed = true;
			base.FromParams (par);
		}

		/// <summary>
		/// Evaluates the slowdown curve at t, and the applied factor restarts at 1 as in
		/// FromParams.
		/// </summary>
		public override void FromCurvyParams (AllDebuffCurvyParameters par, float t, float damageMod) {
			SlowMultiplicator = par.SlowMultiplicator.Evaluate (t);
			realMultiplicator = 1;
			changed = true;
			base.FromCurvyParams (par, t, damageMod);
		}

		protected override void OnActivation () {
			changed = !activated;
		}

		protected override void OnDeactivation () {
			// do nothing to keep effect of slowdown if it has ended
		}

		/// <summary>
		/// Example: with the victim at 0.8 from other effects, an applied factor of 1 and a target
		/// of 0.5, the result is 0.8 / 1 * 0.5 = 0.4. A new target of 0.7 then gives 0.4 / 0.5 *
		/// 0.7 = 0.56, and Clear restores 0.56 / 0.7 = 0.8.
		/// </summary>
		protected override void Act (ISupportDebuffs victim) {
			if (changed) {
				victim.SlowdownMultiplier = victim.SlowdownMultiplier / realMultiplicator * SlowMultiplicator;
				realMultiplicator = SlowMultiplicator;
				changed = false;
			}
			// The screen flash and the particles run on every tick, not only when the factor
			// changes.
			JustFadeScreen ();
			SetParticles (victim);
		}

		/// <summary>
		/// Returns true once the next tick would fall after expiration and the effect is not
		/// permanent, leaving the applied factor on the victim. While active, it acts at once when
		/// changed and otherwise once per Tick.
		/// </summary>
		public override bool UpdateDebuff (ISupportDebuffs victim) {
			if (activated) {
				if (nextTickTime > expirationTime && !LastingForever)
					return true;

				if (changed || UnityEngine.Time.time >= nextTickTime) {
					Act (victim);
					nextTickTime = UnityEngine.Time.time + Tick;
				}
			}

			return false;
		}

		protected virtual void JustFadeScreen () {
			// A pain color with zero alpha turns the flash off, and nothing happens without a HUD
			// instance.
			if (PainColor.a != 0 && HUD.Instance != null)
				HUD.Instance.StartPainEffect (PainColor, 0.75f, "DefaultMask");
		}

		public override void Clear (ISupportDebuffs victim) {
			TimeLeft = -1;
			Duration = -1;
			// Divides out only this effect's factor before the applied factor is reset, so other
			// effects on the stat stay intact.
			victim.SlowdownMultiplier = victim.SlowdownMultiplier / realMultiplicator;
			realMultiplicator = 1;
			SlowMultiplicator = 1;			
			LastingForever = false;
			isActive = false;
		}

		/// <summary>
		/// Only replaces the target; the victim is updated by the next UpdateDebuff through the
		/// changed flag.
		/// </summary>
		public override void AddParams (AllDebuffParameters par) {
			SlowMultiplicator = par.SlowMultiplicator;
		}

		/// <summary>
		/// Evaluates the curve at t and only replaces the target, as AddParams does.
		/// </summary>
		public override void AddParamsCurvy (AllDebuffCurvyParameters par, float t, float DamageMod) {
			SlowMultiplicator = par.SlowMultiplicator.Evaluate (t);
		}

		/// <summary>
		/// Reads the player's combined slowdown multiplier, not this effect's factor.
		/// </summary>
		public override float GetCurrentMult () {
			return GameClient.player.PlayerData.SlowdownMultiplier;
		}

		public override void GetCharacteristics (ref BetterList<ItemCharacteristic> characteristicsList) {
			// Factors within 0.005 of 1 would show as 0 percent and are left out. Otherwise 1.2
			// shows as +20 and 0.75 shows as -25.
			if (UnityEngine.Mathf.Abs (1 - SlowMultiplicator) < 0.005)
				return;

			ItemCharacteristic res = new ItemCharacteristic ();
			res.Title = Locale.Instance.Get ("UI/Characteristics/Debuffs/" + type.ToString () + "Noun");
			if (isBuff)
				res.Value = "+" + UnityEngine.Mathf.RoundToInt ((SlowMultiplicator - 1) * 100).ToString ();
			else
				res.Value = "-" + UnityEngine.Mathf.Abs (UnityEngine.Mathf.RoundToInt ((1 - SlowMultiplicator) * 100)).ToString ();
			res.OldValue = string.Empty;
			characteristicsList.Add (res);
		}

		/// <summary>
		/// OldValue shows the current target, and Value shows the new amount, or the old text when
		/// no new amount is given. For example, 0.8 and 0.7 give -20 and -30. The sign for both
		/// follows the current isBuff.
		/// </summary>
		public override void GetTransmutationCharacteristics (ref BetterList<ItemCharacteristic> characteristicsList, float? newAmount)  {
			ItemCharacteristic res = new ItemCharacteristic ();
			res.Title = Locale.Instance.Get ("UI/Characteristics/Debuffs/" + type.ToString () + "Noun");
			if (isBuff) {
				res.OldValue = "+" + UnityEngine.Mathf.RoundToInt ((SlowMultiplicator - 1) * 100);
				res.Value = newAmount != null ? "+" + UnityEngine.Mathf.RoundToInt (((float)newAmount - 1) * 100) : res.OldValue;
			} else {
				res.OldValue = "-" + UnityEngine.Mathf.RoundToInt ((1 - SlowMultiplicator) * 100);
				res.Value = newAmount != null ? "-" + UnityEngine.Mathf.RoundToInt ((1 - (float)newAmount) * 100) : res.OldValue; 
			}
			characteristicsList.Add (res);
		}
	}

	/// <summary>
	/// Reuses the slowdown logic on the victim's stamina multiplier, reading StamMultiplicator from
	/// plain parameters and EndMultiplicator from curves.
	/// </summary>
	public class StaminaDownDebuff : SlowdownDebuff {
		public StaminaDownDebuff (float endMul = 1, float duration = 10, float delay = 0, float tick = 1, Nullable<UnityEngine.Color> painColor = null, bool activated = false) : base (endMul, duration, delay, tick, painColor, activated) {
		}

		public override DebuffType type {
			get { return DebuffType.STAMINADOWN; }
		}

		/// <summary>
		/// Both this field and, through the base, SlowMultiplicator receive the same value.
		/// </summary>
		public override AllDebuffParameters ToParams (AllDebuffParameters par) {
			par.StamMultiplicator = SlowMultiplicator;
			return base.ToParams (par);
		}

		/// <summary>
		/// The base runs first and sets the target from the slowdown field, and the stamina field
		/// then overwrites it; reversing the order would keep the slowdown value.
		/// </summary>
		public override void FromParams (AllDebuffParameters par) {
			base.FromParams (par);
			SlowMultiplicator = par.StamMultiplicator;
		}
		
		public override void FromCurvyParams (AllDebuffCurvyParameters par, float t, float damageMod) {
			base.FromCurvyParams (par, t, damageMod);
			SlowMultiplicator = par.EndMultiplicator.Evaluate (t);
		}

		/// <summary>
		/// The stream holds the base's slowdown curve followed by the stamina curve.
		/// </summary>
		protected override void ToFileCurvy (BinaryWriter writer, AllDebuffCurvyParameters par) {
			base.ToFileCurvy (writer, par);
			UsefulServer.SerializeCurve (writer, par.EndMultiplicator);
		}

		protected override void FromFileCurvy (BinaryReader reader, AllDebuffCurvyParameters par) {
			base.FromFileCurvy (reader, par);
			par.EndMultiplicator = UsefulServer.DeSerializeCurve (reader);
		}

		/// <summary>
		/// Uses the same divide-out and multiply-in as the base, but on stamina and without
		/// particles.
		/// </summary>
		protected override void Act (ISupportDebuffs victim) {
			if (changed) {
				victim.StaminaMultiplier = victim.StaminaMultiplier / realMultiplicator * SlowMultiplicator;
				realMultiplicator = SlowMultiplicator;
				changed = false;
			}
			JustFadeScreen ();
		}

		/// <summary>
		/// Restores the stamina multiplier and resets the applied factor, but unlike the base it
		/// keeps the target and Duration.
		/// </summary>
		public override void Clear (ISupportDebuffs victim) {
			TimeLeft = -1;
			victim.StaminaMultiplier = victim.StaminaMultiplier / realMultiplicator;
			realMultiplicator = 1;
			isActive = false;
		}

		public override void AddParams (AllDebuffParameters par) {
			SlowMultiplicator = par.StamMultiplicator;
		}

		public override void AddParamsCurvy (AllDebuffCurvyParameters par, float t, float DamageMod) {
			SlowMultiplicator = par.EndMultiplicator.Evaluate (t);
		}

		/// <summary>
		/// Reports the player's combined stamina multiplier.
		/// </summary>
		public override float GetCurrentMult () {
			return GameClient.player.PlayerData.StaminaMultiplier;
		}

		/// <summary>
		/// Unlike the base, shows values near 1 as well and adds a colon to the title.
		/// </summary>
		public override void GetCharacteristics (ref BetterList<ItemCharacteristic> characteristicsList) {
			ItemCharacteristic res = new ItemCharacteristic ();
			res.Title = Locale.Instance.Get ("UI/Characteristics/Debuffs/" + type.ToString () + "Noun") + ":";
			if (isBuff)
				res.Value = "+" + UnityEngine.Mathf.RoundToInt ((SlowMultiplicator - 1) * 100).ToString ();
			else
				res.Value = "-" + UnityEngine.Mathf.RoundToInt ((1 - SlowMultiplicator) * 100).ToString ();
			res.OldValue = string.Empty;
			characteristicsList.Add (res);
		}

		public override void GetTransmutationCharacteristics (ref BetterList<ItemCharacteristic> characteristicsList, float? newAmount)  {
			ItemCharacteristic res = new ItemCharacteristic ();
			res.Title = Locale.Instance.Get ("UI/Characteristics/Debuffs/" + type.ToString () + "Noun");
			if (isBuff) {
				res.OldValue = "+" + UnityEngine.Mathf.RoundToInt ((SlowMultiplicator - 1) * 100);
				res.Value = newAmount != null ? "+" + UnityEngine.Mathf.RoundToInt (((float)newAmount - 1) * 100) : res.OldValue;
			} else {
				res.OldValue = "-" + UnityEngine.Mathf.RoundToInt ((1 - SlowMultiplicator) * 100);
				res.Value = newAmount != null ? "-" + UnityEngine.Mathf.RoundToInt ((1 - (float)newAmount) * 100) : res.OldValue; 
			}
			characteristicsList.Add (res);
		}
	}

	/// <summary>
	/// Applies the same scheme to the victim's strength multiplier, using StrMultiplicator for both
	/// plain and curve parameters.
	/// </summary>
	public class StrengthDownDebuff : SlowdownDebuff {
		public StrengthDownDebuff (float strMul = 1, float duration = 10, float delay = 0, float tick = 1, Nullable<UnityEngine.Color> painColor = null, bool activated = false) : base (strMul, duration, delay, tick, painColor, activated) {
		}

		public override DebuffType type {
			get { return DebuffType.STRENGTHDOWN; }
		}

		public override AllDebuffParameters ToParams (AllDebuffParameters par) {
			par.StrMultiplicator = SlowMultiplicator;
			return base.ToParams (par);
		}

		public override void FromParams (AllDebuffParameters par) {
			base.FromParams (par);
			SlowMultiplicator = par.StrMultiplicator;
		}

		/// <summary>
		/// Runs the base first, then the strength curve overwrites the value taken from the
		/// slowdown curve.
		/// </summary>
		public override void FromCurvyParams (AllDebuffCurvyParameters par, float t, float damageMod) {
			base.FromCurvyParams (par, t, damageMod);
			SlowMultiplicator = par.StrMultiplicator.Evaluate (t);
		}

		protected override void ToFileCurvy (BinaryWriter writer, AllDebuffCurvyParameters par) {
			base.ToFileCurvy (writer, par);
			UsefulServer.SerializeCurve (writer, par.StrMultiplicator);
		}

		protected override void FromFileCurvy (BinaryReader reader, AllDebuffCurvyParameters par) {
			base.FromFileCurvy (reader, par);
			par.StrMultiplicator = UsefulServer.DeSerializeCurve (reader);
		}

		protected override void Act (ISupportDebuffs victim) {
			if (changed) {
				// The new strength is computed from the old applied factor before that factor is
				// replaced, and is then written to the victim.
				float strengt = victim.StrengthMultiplier / realMultiplicator * SlowMultiplicator;
				realMultiplicator = SlowMultiplicator;
				changed = false;
				victim.StrengthMultiplier = strengt;
			}
			JustFadeScreen ();
		}

		public override void Clear (ISupportDebuffs victim) {
			TimeLeft = -1;
			float strengt = victim.StrengthMultiplier / realMultiplicator;
			realMultiplicator = 1;
			// Resets the target directly, bypassing the setter's comparison, clamp and changed
			// flag.
			_SlowMultiplicator = 1;
			victim.StrengthMultiplier = strengt;
			isActive = false;
		}

		public override void AddParams (AllDebuffParameters par) {
			SlowMultiplicator = par.StrMultiplicator;
		}

		public override void AddParamsCurvy (AllDebuffCurvyParameters par, float t, float DamageMod) {
			SlowMultiplicator = par.StrMultiplicator.Evaluate (t);
		}

		public override float GetCurrentMult () {
			return GameClient.player.PlayerData.StrengthMultiplier;
		}

		public override void GetCharacteristics (ref BetterList<ItemCharacteristic> characteristicsList) {
			ItemCharacteristic res = new ItemCharacteristic ();
			res.Title = Locale.Instance.Get ("UI/Characteristics/Debuffs/" + type.ToString () + "Noun") + ":";
			if (isBuff)
				res.Value = "+" + UnityEngine.Mathf.RoundToInt ((SlowMultiplicator - 1) * 100).ToString ();
			else
				res.Value = "-" + UnityEngine.Mathf.RoundToInt ((1 - SlowMultiplicator) * 100).ToString ();
			res.OldValue = string.Empty;
			characteristicsList.Add (res);
		}

		public override void GetTransmutationCharacteristics (ref BetterList<ItemCharacteristic> characteristicsList, float? newAmount)  {
			ItemCharacteristic res = new ItemCharacteristic ();
			res.Title = Locale.Instance.Get ("UI/Characteristics/Debuffs/" + type.ToString () + "Noun");
			if (isBuff) {
				res.OldValue = "+" + UnityEngine.Mathf.RoundToInt ((SlowMultiplicator - 1) * 100);
				res.Value = newAmount != null ? "+" + UnityEngine.Mathf.RoundToInt (((float)newAmount - 1) * 100) : res.OldValue;
			} else {
				res.OldValue = "-" + UnityEngine.Mathf.RoundToInt ((1 - SlowMultiplicator) * 100);
				res.Value = newAmount != null ? "-" + UnityEngine.Mathf.RoundToInt ((1 - (float)newAmount) * 100) : res.OldValue; 
			}
			characteristicsList.Add (res);
		}
	}

	/// <summary>
	/// Applies the same scheme to the victim's vitality multiplier, using VitMultiplicator.
	/// </summary>
	public class VitalityDownDebuff : SlowdownDebuff {
		public VitalityDownDebuff(float vitMul = 1, float duration = 10, float delay = 0, float tick = 1, Nullable<UnityEngine.Color> painColor = null, bool activated = false) : base (vitMul, duration, delay, tick, painColor, activated) {
		}

		public override DebuffType type {
			get { return DebuffType.VITALITYDOWN; }
		}

		public override AllDebuffParameters ToParams (AllDebuffParameters par) {
			par.VitMultiplicator = SlowMultiplicator;
			return base.ToParams (par);
		}
		public override void FromParams (AllDebuffParameters par) {
			base.FromParams (par);
			SlowMultiplicator = par.VitMultiplicator;
		}

		public override void FromCurvyParams (AllDebuffCurvyParameters par, float t, float damageMod) {
			base.FromCurvyParams (par, t, damageMod);
			SlowMultiplicator = par.VitMultiplicator.Evaluate (t);
		}

		protected override void ToFileCurvy (BinaryWriter writer, AllDebuffCurvyParameters par) {
			base.ToFileCurvy (writer, par);
			UsefulServer.SerializeCurve (writer, par.VitMultiplicator);
		}

		protected override void FromFileCurvy (BinaryReader reader, AllDebuffCurvyParameters par) {
			base.FromFileCurvy (reader, par);
			par.VitMultiplicator = UsefulServer.DeSerializeCurve (reader);
		}

		protected override void Act (ISupportDebuffs victim) {
			if (changed) {
				victim.VitalityMultiplier = victim.VitalityMultiplier / realMultiplicator * SlowMultiplicator;
				realMultiplicator = SlowMultiplicator;
				changed = false;
			}
			JustFadeScreen ();
		}

		public override void Clear (ISupportDebuffs victim) {
			TimeLeft = -1;
			// Divides out this effect's factor, then resets both the applied factor and the target
			// to 1.
			victim.VitalityMultiplier = victim.VitalityMultiplier / realMultiplicator;
			realMultiplicator = 1;
			_SlowMultiplicator = 1;
			isActive = false;
		}

		public override void AddParams (AllDebuffParameters par) {
			SlowMultiplicator = par.VitMultiplicator;
		}

		public override void AddParamsCurvy (AllDebuffCurvyParameters par, float t, float DamageMod) {
			SlowMultiplicator = par.VitMultiplicator.Evaluate (t);
		}

		public override float GetCurrentMult () {
			return GameClient.player.PlayerData.VitalityMultiplier;
		}

		public override void GetCharacteristics (ref BetterList<ItemCharacteristic> characteristicsList) {
			ItemCharacteristic res = new ItemCharacteristic ();
			res.Title = Locale.Instance.Get ("UI/Characteristics/Debuffs/" + type.ToString () + "Noun") + ":";
			if (isBuff)
				res.Value = "+" + UnityEngine.Mathf.RoundToInt ((SlowMultiplicator - 1) * 100).ToString ();
			else
				res.Value = "-" + UnityEngine.Mathf.RoundToInt ((1 - SlowMultiplicator) * 100).ToString ();
			res.OldValue = string.Empty;
			characteristicsList.Add (res);
		}

		public override void GetTransmutationCharacteristics (ref BetterList<ItemCharacteristic> characteristicsList, float? newAmount)  {
			ItemCharacteristic res = new ItemCharacteristic ();
			res.Title = Locale.Instance.Get ("UI/Characteristics/Debuffs/" + type.ToString () + "Noun");
			if (isBuff) {
				res.OldValue = "+" + UnityEngine.Mathf.RoundToInt ((SlowMultiplicator - 1) * 100);
				res.Value = newAmount != null ? "+" + UnityEngine.Mathf.RoundToInt (((float)newAmount - 1) * 100) : res.OldValue;
			} else {
				res.OldValue = "-" + UnityEngine.Mathf.RoundToInt ((1 - SlowMultiplicator) * 100);
				res.Value = newAmount != null ? "-" + UnityEngine.Mathf.RoundToInt ((1 - (float)newAmount) * 100) : res.OldValue; 
			}
			characteristicsList.Add (res);
		}
	}

	/// <summary>
	/// Applies the same scheme to the victim's weapon durability multiplier, using
	/// WeaponDurabMultiplicator.
	/// </summary>
	public class WeaponDurabilityDebuff : SlowdownDebuff {
		public WeaponDurabilityDebuff(float durabMul = 1, float duration = 10, float delay = 0, float tick = 1, Nullable<UnityEngine.Color> painColor = null, bool activated = false) : base (durabMul, duration, delay, tick, painColor, activated) {
		}

		public override DebuffType type {
			get { return DebuffType.WEAPONDURABILITY; }
		}

		public override AllDebuffParameters ToParams (AllDebuffParameters par) {
			par.WeaponDurabMultiplicator = SlowMultiplicator;
			return base.ToParams (par);
		}
		public override void FromParams (AllDebuffParameters par) {
			base.FromParams (par);
			SlowMultiplicator = par.WeaponDurabMultiplicator;
		}

		public override void FromCurvyParams (AllDebuffCurvyParameters par, float t, float damageMod) {
			base.FromCurvyParams (par, t, damageMod);
			SlowMultiplicator = par.WeaponDurabMultiplicator.Evaluate (t);
		}

		protected override void ToFileCurvy (BinaryWriter writer, AllDebuffCurvyParameters par) {
			base.ToFileCurvy (writer, par);
			UsefulServer.SerializeCurve (writer, par.WeaponDurabMultiplicator);
		}

		protected override void FromFileCurvy (BinaryReader reader, AllDebuffCurvyParameters par) {
			base.FromFileCurvy (reader, par);
			par.WeaponDurabMultiplicator = UsefulServer.DeSerializeCurve (reader);
		}

		protected override void Act (ISupportDebuffs victim) {
			if (changed) {
				victim.WeaponDurabMultiplier = victim.WeaponDurabMultiplier / realMultiplicator * SlowMultiplicator;
				realMultiplicator = SlowMultiplicator;
				changed = false;
			}
			JustFadeScreen ();
		}

		public override void Clear (ISupportDebuffs victim) {
			TimeLeft = -1;
			// Restores the durability multiplier by dividing out this effect's factor before
			// resetting it.
			victim.WeaponDurabMultiplier = victim.WeaponDurabMultiplier / realMultiplicator;
			realMultiplicator = 1;
			_SlowMultiplicator = 1;
			isActive = false;
		}

		public override void AddParams (AllDebuffParameters par) {
			SlowMultiplicator = par.WeaponDurabMultiplicator;
		}

		public override void AddParamsCurvy (AllDebuffCurvyParameters par, float t, float DamageMod) {
			SlowMultiplicator = par.WeaponDurabMultiplicator.Evaluate (t);
		}

		public override float GetCurrentMult () {
			return GameClient.player.PlayerData.WeaponDurabMultiplier;
		}

		public override void GetCharacteristics (ref BetterList<ItemCharacteristic> characteristicsList) {
			ItemCharacteristic res = new ItemCharacteristic ();
			res.Title = Locale.Instance.Get ("UI/Characteristics/Debuffs/" + type.ToString () + "Noun") + ":";
			if (isBuff)
				res.Value = "+" + UnityEngine.Mathf.RoundToInt ((SlowMultiplicator - 1) * 100).ToString ();
			else
				res.Value = "-" + UnityEngine.Mathf.RoundToInt ((1 - SlowMultiplicator) * 100).ToString ();
			res.OldValue = string.Empty;
			characteristicsList.Add (res);
		}

		public override void GetTransmutationCharacteristics (ref BetterList<ItemCharacteristic> characteristicsList, float? newAmount)  {
			ItemCharacteristic res = new ItemCharacteristic ();
			res.Title = Locale.Instance.Get ("UI/Characteristics/Debuffs/" + type.ToString () + "Noun");
			if (isBuff) {
				res.OldValue = "+" + UnityEngine.Mathf.RoundToInt ((SlowMultiplicator - 1) * 100);
				res.Value = newAmount != null ? "+" + UnityEngine.Mathf.RoundToInt (((float)newAmount - 1) * 100) : res.OldValue;
			} else {
				res.OldValue = "-" + UnityEngine.Mathf.RoundToInt ((1 - SlowMultiplicator) * 100);
				res.Value = newAmount != null ? "-" + UnityEngine.Mathf.RoundToInt ((1 - (float)newAmount) * 100) : res.OldValue; 
			}
			characteristicsList.Add (res);
		}
	}
}
