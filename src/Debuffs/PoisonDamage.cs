/*
 * A damage-over-time debuff that passes BIO damage to its base constructor, while its damageType
 * property always reports CHEMICAL and discards any assignment. Both characteristic methods simply
 * delegate to the base.
 */
using UnityEngine;
namespace Debuffs
{
    [System.Serializable]
    public class PoisonDamage : JustDamage
    {
        public PoisonDamage(
                  float minDamage = 0f,
                  float maxDamage = 0f,
                  float? DamageLimit = null,
                  float MinHP = -1f,
                  Color? painColor = null,
                  float delay = 0f,
                  float duration = 0f,
                  float tick = 1f,
                  bool activated = false)
            : base(minDamage, maxDamage, DamageType.BIO, DamageLimit, MinHP, painColor, delay, duration, tick, activated)
        { }


        public override DebuffType type
        {
            get { return DebuffType.POISON; }
        }

        public override DamageType damageType
        {
            get
            {
                // The constructor passes BIO, but every read of this property returns CHEMICAL
                // whatever value was set.
                return DamageType.CHEMICAL;
            }
            set { }
        }

        public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList)
        {
            base.GetCharacteristics(ref characteristicsList);
        }

        public override void GetTransmutationCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, float? newAmount)
        {
            base.GetTransmutationCharacteristics(ref characteristicsList, newAmount);
        }

    }
}
