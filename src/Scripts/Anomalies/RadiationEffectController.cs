/*
 * Keeps a static registry of enabled controllers and turns the player's closeness to them into one
 * factor between 0 and 1. Each controller adds itself in OnEnable and removes itself in OnDisable.
 * Only anomalies that are currently enabled count toward the factor.
 */
using UnityEngine;

namespace Anomalies
{
    public class RadiationEffectController : CachedMonoBehaviour
    {
        public RandomAnomaly MyAnomaly;

        public static int noiseShaderPropertyID = -1;
        /// <summary>
        /// -1 means UpdateRadiation has not produced a value yet. After that call, the value is
        /// always between 0 and 1.
        /// </summary>
        private static float radiationFactor = -1f;
        private static BetterList<RadiationEffectController> radiationUsers = new BetterList<RadiationEffectController>();

        public static void UpdateRadiation(Vector3 fromPosition, float maxDistance)
        {
            float newRadiationFactor = 0f;
            RadiationEffectController currentUser;
            float distance;

            for (int i = 0; i < radiationUsers.size; i++)
            {
                currentUser = radiationUsers.buffer[i];
                // Distance is measured from the anomaly's edge, taken as half of mySize, and
                // clamped to 0 inside it. Example: centre 7 away, size 4, maxDistance 10 gives
                // distance 5, which contributes 0.5.
                distance = Mathf.Max(((fromPosition - currentUser.MyAnomaly.CachedTransform.position).magnitude - currentUser.MyAnomaly.mySize / 2f), 0f);
                // While the player is dead, every entry is skipped, so the factor becomes 0.
                if (FPSPlayer.Instance.IsDead || distance >= maxDistance)
                {
                    continue;
                }
                newRadiationFactor += (1f - distance / maxDistance);
            }
            // Contributions add up before the cap. Two anomalies each contributing 0.6 give 1.2,
            // which is clamped to 1.
            newRadiationFactor = Mathf.Min(newRadiationFactor, 1f);
            RadiationFactor = newRadiationFactor;
        }

        public static float RadiationFactor
        {
            set
            {
                if (value != radiationFactor)
                {
                    radiationFactor = value;
                }
            }
            get
            {
                return radiationFactor;
            }
        }


        public void Start()
        {

        }

        public void OnEnable()
        {
            radiationUsers.Add(this);
        }

        public void OnDisable()
        {
            radiationUsers.Remove(this);
        }
    }
}
