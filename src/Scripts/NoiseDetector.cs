/*
 * Computes a noise factor from 0 to 1 that rises with how alert the mobs of both AI kinds are.
 * When no mob is alert, it falls back to the player's own aggression. Mob states come from the
 * shared per-state counters on AI and BetterAI. Tick reruns the calculation at most once per
 * UpdatePeriod of real time.
 */
using UnityEngine;

public class NoiseDetector : MonoBehaviour {
    const int AILookingForPlayerState = 2;
    const int AIAttackingState = 3;
    const int AIAngryMobsState = 1;

    public float PlayerAgrresionLimit = 20.0f;
    public float PlayerHearingRange = 50.0f;
    public float PlayerHearingModifier = 1.0f;
    public float PlayerMemoryModifier = 0.4f;

    public float MinPriorityMobDistance = 60f;
    public float UpdateFactorDeltaLimit = 0.3f;
    public float UpdatePeriod = 1.0f;

    AgressionLevelSList agression;
    float sqrMinPriorityMobDistance;
    float nextUpdateTime = 0f;

    public void Tick() {
        // Real time since startup is used, so the period ignores Time.timeScale.
        if (Time.realtimeSinceStartup >= nextUpdateTime) {
            updateNoiseFactor();
            nextUpdateTime = Time.realtimeSinceStartup + UpdatePeriod;
        }
    }


    void Awake() {
        // The limit is squared once, so it can be compared with sqrMagnitude without a square
        // root.
        sqrMinPriorityMobDistance = MinPriorityMobDistance * MinPriorityMobDistance;
    }

    void updateNoiseFactor() {
        var noiseFactor = 0f;
        var angryStateMobsExist = AI.MobStatesCounter[AIAttackingState] + BetterAI.MobStatesCounter[AIAttackingState] > 0;
        // The flags are exclusive. Only the highest state present counts: attacking first, then
        // state 2, then state 1.
        var seekingMobsExist = !angryStateMobsExist && (AI.MobStatesCounter[AILookingForPlayerState] + BetterAI.MobStatesCounter[AILookingForPlayerState] > 0);
        var patrollingMobsExist = !angryStateMobsExist && !seekingMobsExist
            && (AI.MobStatesCounter[AIAngryMobsState] + BetterAI.MobStatesCounter[AIAngryMobsState] > 0);

        if (angryStateMobsExist) {
            noiseFactor = 1f;
        } else if (seekingMobsExist) {
            noiseFactor = 0.9f + Random.Range(0.0f, 0.1f);
        } else if (patrollingMobsExist) {
            var cumulativeAggressionFactor = 0f;
            var agressiveMobsCount = 0;

            AI.ForeachActiveMob((npc) => {
                if (npc.agression > 0.0001f) {
                    var distance = (npc.CachedTransform.position - FPSPlayer.Instance.CachedTransform.position).sqrMagnitude;
                    // The ratio uses squared distances. A mob 30 units away with the 60 limit
                    // gives 900/3600 = 0.25, so nearer mobs weigh less, and mobs at or beyond the
                    // limit count fully.
                    var distanceFactor = Mathf.Clamp01(distance / sqrMinPriorityMobDistance);
                    cumulativeAggressionFactor += Mathf.Clamp01((npc.agression / npc.AggressionLimit) * distanceFactor);
                    agressiveMobsCount++;
                }
            });

            BetterAI.ForeachActiveMob((npc) => {
                if (npc.Agression > 0.0001f) {
                    var distance = (npc.CachedTransform.position - FPSPlayer.Instance.CachedTransform.position).sqrMagnitude;
                    var distanceFactor = Mathf.Clamp01(distance / sqrMinPriorityMobDistance);
                    cumulativeAggressionFactor += Mathf.Clamp01((npc.Agression / npc.SearchingProperties.MinAgression) * distanceFactor);
                    agressiveMobsCount++;
                }
            });

            if (agressiveMobsCount > 0) {
                // The averaged aggression maps into 0.5 to 0.9, just below the seeking range of
                // 0.9 to 1. An average of 0.5 gives 0.7.
                noiseFactor = 0.5f + Mathf.Clamp01(cumulativeAggressionFactor / agressiveMobsCount) * 0.4f;
            } else {
                // Player-only noise is halved to stay within 0 to 0.5.
                noiseFactor = getPlayerNoiseFactor() * 0.5f;
            }
        } else {
            noiseFactor = getPlayerNoiseFactor() * 0.5f;
        }
    }

    float getPlayerNoiseFactor() {
        return Mathf.Clamp01(FPSPlayer.Instance.Agression.agressionLevel / PlayerAgrresionLimit);
    }
} //class
