/*
 * Shows, hides and turns one or two indicator objects on an entity, based on the player's distance
 * and on a FarmingController or TreeController on the same object. Awake caches transforms and
 * renderers and squares the distance limit. Start reads the player from FPSPlayer.Instance, so
 * that player must exist before Start runs, and lifts the indicators above an optional collider.
 * Update re-checks visibility every 0.1 seconds and, on every frame while visible, turns the
 * indicators toward the player.
 */
using UnityEngine;

public class EntityIndicator : CachedMonoBehaviour
{
  public GameObject Indicator;
  public GameObject AdditionalIndicator;
  /// <summary>
  /// When set, the indicators are placed above this collider's bounds and turned around the
  /// entity's position instead of their own; it also decides whether renderers are cached.
  /// </summary>
  public Collider IgnoreParentRotationCollision;
  public float IgnoreParentRotationHeightOffset = 0.2f;
  public bool AllowInStandalone = false;
  public bool AllowLookAt = true;
  public bool UseTransformUpVector = true;
  public float VisibilityDistance = 10.0f;
  [HideInInspector]
  public bool IsHidden = false;

  private FarmingController farmingController;
  private TreeController     treeController;
  private Transform          indicatorTransform;
  private Transform          additionalIndicatorTransform;
  private Transform          playerTransform;
  private Renderer           indicatorRenderer;
  private Renderer           additionalIndicatorRenderer;
  private float              halfPlayerCollisionHeight;
  private float              nextVisibilityCheckTime;
  private float              sqrVisibilityDistance;
  private bool               bVisible = true;
  private bool               bShowAdditionalIndicator;

  private void Awake()
  {
    farmingController = GetComponent<FarmingController>();
    treeController    = GetComponent<TreeController>();
    if (Indicator != null)
    {
      indicatorTransform = Indicator.transform;
      // Renderer bounds are only needed for the height calculation in Start, so they are cached
      // only when the collider is set.
      if (IgnoreParentRotationCollision != null)
        indicatorRenderer = Indicator.renderer;
    }
    if (AdditionalIndicator != null)
    {
      additionalIndicatorTransform = AdditionalIndicator.transform;
      // Starts inactive; Update turns it on only when the entity is visible and a controller can
      // drop items.
      AdditionalIndicator.SetActive(false);
      if (IgnoreParentRotationCollision != null)
        additionalIndicatorRenderer = AdditionalIndicator.renderer;
    }
    // Squared so Update can compare against sqrMagnitude, e.g. 10 becomes 100.
    sqrVisibilityDistance = VisibilityDistance * VisibilityDistance;
  }

  private void Start()
  {
    playerTransform = FPSPlayer.Instance.CachedTransform;
    halfPlayerCollisionHeight = FPSPlayer.Instance.Collision.bounds.size.y * 0.5f;
    if (Indicator != null && IgnoreParentRotationCollision != null)
    {
      // Example: collider 2 tall, indicator 0.4 tall, offset 0.2 gives 1 + 0.2 + 0.2 = 1.4 above
      // the collider centre.
      float height = IgnoreParentRotationCollision.bounds.size.y * 0.5f + indicatorRenderer.bounds.size.y * 0.5f + IgnoreParentRotationHeightOffset;
      Vector3 pos  = IgnoreParentRotationCollision.bounds.center + Vector3.up * height;
      indicatorTransform.position = pos;
    }
    if (AdditionalIndicator != null && IgnoreParentRotationCollision != null)
    {
      float height = IgnoreParentRotationCollision.bounds.size.y * 0.5f + additionalIndicatorRenderer.bounds.size.y * 0.5f + IgnoreParentRotationHeightOffset;
      Vector3 pos  = IgnoreParentRotationCollision.bounds.center + Vector3.up * height;
      additionalIndicatorTransform.position = pos;
    }
  }

  private void Update()
  {
    if (Time.time >= nextVisibilityCheckTime)
    {
      // With AllowInStandalone false this is true, so visibility is always false and the
      // indicators stay off.
      bool add = !AllowInStandalone;
      if (add || IsHidden || (farmingController != null && !farmingController.CanShowIndicator))
        bVisible = false;
      else
      {
        Vector3 pos = CachedTransform.position;
        // If the heights differ by no more than half the player's height, only horizontal distance
        // counts. With a half height of 0.9, a player 0.5 above is measured flat, while one 1.5
        // above is measured in 3D.
        if (Mathf.Abs(playerTransform.position.y - pos.y) <= halfPlayerCollisionHeight)
          pos.y = playerTransform.position.y;
        float sqrDist = (pos - playerTransform.position).sqrMagnitude;
        bVisible = sqrDist <= sqrVisibilityDistance;
      }
      // SetActive is called only on a change.
      if (Indicator != null && Indicator.activeSelf != bVisible)
        Indicator.SetActive(bVisible);
      if (AdditionalIndicator != null)
      {
        // Without either controller, or when neither can drop, the additional indicator stays off.
        bShowAdditionalIndicator = bVisible && ((farmingController != null && farmingController.CanDropItemsOnHit) || (treeController != null && treeController.CanDropItemsOnHit));
        if (AdditionalIndicator.activeSelf != bShowAdditionalIndicator)
          AdditionalIndicator.SetActive(bShowAdditionalIndicator);
      }
      nextVisibilityCheckTime = Time.time + 0.1f;
    }
    if (bVisible && AllowLookAt)
    {
      Vector3 pos = playerTransform.position;
      Vector3 up  = UseTransformUpVector ? CachedTransform.up : Vector3.up;
      if (Indicator != null)
      {
        // The target takes the indicator's own height, so the look direction stays level.
        pos.y = indicatorTransform.position.y;
        if (IgnoreParentRotationCollision != null)
        {
          // The direction is taken from the entity's centre at the same height, so the indicator
          // faces the player as seen from the entity.
          Vector3 targetPos = CachedTransform.position;
          targetPos.y = pos.y;
          indicatorTransform.rotation = Quaternion.LookRotation(pos - targetPos, up);
        }
        else
          indicatorTransform.LookAt(pos, up);
      }
      if (AdditionalIndicator != null)
      {
        // pos is reused; its height is overwritten for the second indicator.
        pos.y = additionalIndicatorTransform.position.y;
        if (IgnoreParentRotationCollision != null)
        {
          Vector3 targetPos = CachedTransform.position;
          targetPos.y = pos.y;
          additionalIndicatorTransform.rotation = Quaternion.LookRotation(pos - targetPos, up);
        }
        else
          additionalIndicatorTransform.LookAt(pos, up);
      }
    }
  }
}
