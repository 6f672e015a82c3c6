/*
 * A periodic area effect that is loaded and configured like its base, but always ends with
 * duration 0.001 and tick 1. Loading from a stream, flat parameters or curves all follow that
 * rule. It adds only a title entry, with empty values, to the characteristics list.
 */
using UnityEngine;
namespace Debuffs
{
    public class DotAOEEffect : PeriodicAOEEffect
    {
        public DotAOEEffect() { }

        public override DebuffType type
        {
            get { return DebuffType.DOTAOE; }
        }

        protected override void FromFile(System.IO.BinaryReader reader)
        {
            base.FromFile(reader);
            // The base values are read first and then overwritten, so whatever the stream held for
            // duration and tick is discarded.
            Duration = 0.001f;
            Tick =  1f;
        }
        protected override void FromFileCurvy(System.IO.BinaryReader reader, AllDebuffCurvyParameters par)
        {
            base.FromFileCurvy(reader, par);
            // The curvy path writes the fixed timing into the shared parameter object rather than
            // into this instance's fields.
            par.Duration = 0.001f;
            par.Tick = 1f;
        }

        public override void FromParams(AllDebuffParameters par)
        {
            base.FromParams(par);
            Duration = 0.001f;
            Tick = 1f;
        }
        public override void FromCurvyParams(AllDebuffCurvyParameters par, float t, float damageMod)
        {
            base.FromCurvyParams(par, t, damageMod);
            Duration = 0.001f;
            Tick = 1f;
        }
        public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList)
        {
            ItemCharacteristic characteristic;
            characteristic = new ItemCharacteristic();
            characteristic.Title = Locale.Instance.Get("UI/Anomalies/Explodable", null);
            characteristic.Value = string.Empty;
            characteristic.OldValue = string.Empty;
            characteristicsList.Add(characteristic);
        }
    }
}
