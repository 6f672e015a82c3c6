/*
 * Switches all direct children on when the player is within MaxPlayerDistance on the horizontal
 * plane and off beyond it, touching them only when that state changes; a distance of 0 or less
 * disables the check.
 */
using UnityEngine;
public class ChildrenDeactivator :  MonoBehaviour
{
    public float MaxPlayerDistance;

    private Transform playerTransform, cachedTransform;
    private bool bVisible = true;

    void Start()
    {
        playerTransform = FPSPlayer.Instance.CachedTransform;
        cachedTransform = transform;
    }

    void Update()
    {
        if (MaxPlayerDistance > 0 && playerTransform != null)
        {
            Vector3 playerPos = playerTransform.position;
            // Height is ignored, and squared distances avoid a square root.
            playerPos.y = cachedTransform.position.y;
            float distanceSqr = (cachedTransform.position - playerPos).sqrMagnitude;
            bool bActiveEffect = distanceSqr <= MaxPlayerDistance * MaxPlayerDistance;
            if (bVisible != bActiveEffect)
            {
                for (int i = 0; i < cachedTransform.childCount; ++i)
                    cachedTransform.GetChild(i).gameObject.SetActive(bActiveEffect);
                bVisible = bActiveEffect;
            }
        }
    }
}
