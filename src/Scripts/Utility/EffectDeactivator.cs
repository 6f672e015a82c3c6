/*
 * Shows Effect only while the player is within MaxPlayerDistance on the horizontal plane. When
 * LinkedQuestID names a completed quest task, the component turns itself off. At Start it hides
 * the effect first; in Update it does so only once the effect is out of range and hidden.
 */
using UnityEngine;

public class EffectDeactivator : CachedMonoBehaviour
{
    public GameObject Effect;
    public float MaxPlayerDistance;
    public int LinkedQuestID = -1;

    private bool bActiveEffect = true;

    void Start()
    {
        if (Effect != null && LinkedQuestID >= 0 && GameClient.player.PlayerData.IsQuestTaskCompleted(LinkedQuestID))
        {
            Effect.SetActive(false);
            bActiveEffect = false;
            enabled = false; // Not going to reenable, as could not be reenabled without quest U-Turn.
        }
    }
    void Update()
    {
        if (Effect != null && MaxPlayerDistance > 0 && FPSPlayer.Instance != null)
        {
            Vector3 playerPos = FPSPlayer.Instance.CachedTransform.position;
            // Height is ignored, and squared distances are compared to skip a square root.
            playerPos.y = CachedTransform.position.y;
            float distanceSqr = (CachedTransform.position - playerPos).sqrMagnitude;
            bool bAllowActivation = distanceSqr <= MaxPlayerDistance * MaxPlayerDistance;
            if (bAllowActivation != bActiveEffect)
            {
                Effect.SetActive(bAllowActivation);
                bActiveEffect = bAllowActivation;
            }
            if (!bAllowActivation && LinkedQuestID >= 0 && GameClient.player.PlayerData.IsQuestTaskCompleted(LinkedQuestID))
            {
                enabled = false; // Not going to reenable, as could not be reenabled without quest U-Turn.
            }
        }
    }
}
