/*
 * Base for one-shot effects. Duration is forced to 0.001 and Tick to 1 after every load from file,
 * params or curve, whatever the source held. When UpdateDebuff fires its first tick, the next tick
 * lands past expiry, so Act runs once.
 */
using System.IO;
using UnityEngine;
namespace Debuffs {
	public abstract class DotEffect : TimeDependentDebuff {
		
		public DotEffect(float delay = 0, Color? painColor = null, bool activated = false) : base(0.001f, delay, 1f, painColor, activated) { }
		
		protected override void FromFile(BinaryReader reader) {
			base.FromFile(reader);
			Duration = 0.001f;
			Tick = 1;
		}

		protected override void FromFileCurvy(BinaryReader reader, AllDebuffCurvyParameters par) {
			base.FromFileCurvy(reader, par);
			par.Duration = 0.001f;
			par.Tick = 1;
		}
		
		public override void FromParams(AllDebuffParameters par) {
			base.FromParams(par);
			Duration = 0.001f;
			Tick = 1;
		}

		public override void FromCurvyParams(AllDebuffCurvyParameters par, float t, float damageMod) {
			base.FromCurvyParams(par, t, damageMod);
			Duration = 0.001f;
			Tick = 1;
		}
		
		/// <summary>
		/// Only deactivates; nothing applied to the victim needs undoing.
		/// </summary>
		public override void Clear(ISupportDebuffs victim) {isActive = false;}
	}
}
