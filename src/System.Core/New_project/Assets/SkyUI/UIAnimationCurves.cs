/*
 * Holds the shared easing curves for UI and HUD animations on one component, reached through a
 * lazily loaded static Instance. Every curve field starts with the same two-key default. The
 * working shapes are the values serialized on the loaded asset, which Unity writes over these
 * initializers when it deserializes the component. Nothing here evaluates the curves; callers only
 * read the fields.
 */
using UnityEngine;

public class UIAnimationCurves : MonoBehaviour
{
  /// <summary>
  /// Keyframe arguments are time, value, in-tangent and out-tangent. The curve leaves (0,0) with
  /// slope 1 and reaches (1,1) with slope 1, which makes the default a straight line:
  /// Evaluate(0.25) gives 0.25 and Evaluate(0.5) gives 0.5. The zero in-tangent on the first key
  /// and the zero out-tangent on the last key lie outside the 0 to 1 span, so they do not bend it.
  /// </summary>
  public AnimationCurve UIListScrollingCurve = new AnimationCurve(
  new Keyframe[]
  {
    new Keyframe(0f, 0f, 0f, 1f),
    new Keyframe(1f, 1f, 1f, 0f) });

  public AnimationCurve UIListScrolBarFadingCurve = new AnimationCurve(
  new Keyframe[]
  {
    new Keyframe(0f, 0f, 0f, 1f),
    new Keyframe(1f, 1f, 1f, 0f) });

  public AnimationCurve UIWindowAlphaFadingCurve = new AnimationCurve(
  new Keyframe[]
  {
    new Keyframe(0f, 0f, 0f, 1f),
    new Keyframe(1f, 1f, 1f, 0f) });

  public AnimationCurve UIWindowScaleCurve = new AnimationCurve(
  new Keyframe[]
  {
    new Keyframe(0f, 0f, 0f, 1f),
    new Keyframe(1f, 1f, 1f, 0f) });

  public AnimationCurve UIWindowHorizontalTransitionCurve = new AnimationCurve(
  new Keyframe[]
  {
    new Keyframe(0f, 0f, 0f, 1f),
    new Keyframe(1f, 1f, 1f, 0f) });

  public AnimationCurve UIWindowVerticalTransitionCurve = new AnimationCurve(
  new Keyframe[]
  {
    new Keyframe(0f, 0f, 0f, 1f),
    new Keyframe(1f, 1f, 1f, 0f) });

  public AnimationCurve UIArtifactIndicationCurve = new AnimationCurve(
  new Keyframe[]
  {
    new Keyframe(0f, 0f, 0f, 1f),
    new Keyframe(1f, 1f, 1f, 0f) });

  public AnimationCurve UICrosshairAnimationCurve = new AnimationCurve(
  new Keyframe[]
  {
    new Keyframe(0f, 0f, 0f, 1f),
    new Keyframe(1f, 1f, 1f, 0f) });

  public AnimationCurve UIProgressBarCurve = new AnimationCurve(
  new Keyframe[]
  {
    new Keyframe(0f, 0f, 0f, 1f),
    new Keyframe(1f, 1f, 1f, 0f) });

  public AnimationCurve ThreeDimensionalTextAnimationCurve = new AnimationCurve(
  new Keyframe[]
  {
    new Keyframe(0f, 0f, 0f, 1f),
    new Keyframe(1f, 1f, 1f, 0f) });

  public AnimationCurve StatusBarIconAlphaAnimation = new AnimationCurve(
  new Keyframe[]
  {
    new Keyframe(0f, 0f, 0f, 1f),
    new Keyframe(1f, 1f, 1f, 0f) });

  public AnimationCurve ShopPurchaseAnimationCurve = new AnimationCurve(
  new Keyframe[]
  {
    new Keyframe(0f, 0f, 0f, 1f),
    new Keyframe(1f, 1f, 1f, 0f) });

  public AnimationCurve HUDHealthCriticalChangeCurve = new AnimationCurve(
  new Keyframe[]
  {
    new Keyframe(0f, 0f, 0f, 1f),
    new Keyframe(1f, 1f, 1f, 0f) });

  public AnimationCurve HUDMoraleCriticalChangeCurve = new AnimationCurve(
  new Keyframe[]
  {
    new Keyframe(0f, 0f, 0f, 1f),
    new Keyframe(1f, 1f, 1f, 0f) });

  public AnimationCurve HUDSatiationCriticalChangeCurve = new AnimationCurve(
  new Keyframe[]
  {
    new Keyframe(0f, 0f, 0f, 1f),
    new Keyframe(1f, 1f, 1f, 0f) });

  public AnimationCurve HUDInventoryButtonCurve = new AnimationCurve(
  new Keyframe[]
  {
    new Keyframe(0f, 0f, 0f, 1f),
    new Keyframe(1f, 1f, 1f, 0f) });

  public AnimationCurve HUDLogButtonCurve = new AnimationCurve(
  new Keyframe[]
  {
    new Keyframe(0f, 0f, 0f, 1f),
    new Keyframe(1f, 1f, 1f, 0f) });

  public AnimationCurve HUDRecipesButtonCurve = new AnimationCurve(
  new Keyframe[]
  {
    new Keyframe(0f, 0f, 0f, 1f),
    new Keyframe(1f, 1f, 1f, 0f) });

  public AnimationCurve HUDTasksButtonCurve = new AnimationCurve(
  new Keyframe[]
  {
    new Keyframe(0f, 0f, 0f, 1f),
    new Keyframe(1f, 1f, 1f, 0f) });

  public AnimationCurve HUDPopupMessageCurve = new AnimationCurve(
  new Keyframe[]
  {
    new Keyframe(0f, 0f, 0f, 1f),
    new Keyframe(1f, 1f, 1f, 0f) });

  public AnimationCurve HUDTimeIndicatorCurve = new AnimationCurve(
  new Keyframe[]
  {
    new Keyframe(0f, 0f, 0f, 1f),
    new Keyframe(1f, 1f, 1f, 0f) });

  public AnimationCurve HUDConstructionPopupMessageCurve = new AnimationCurve(
  new Keyframe[]
  {
    new Keyframe(0f, 0f, 0f, 1f),
    new Keyframe(1f, 1f, 1f, 0f) });

  public AnimationCurve HUDRangedMobIndicatorFadeCurve = new AnimationCurve(
  new Keyframe[]
  {
    new Keyframe(0f, 0f, 0f, 1f),
    new Keyframe(1f, 1f, 1f, 0f) });

  public AnimationCurve HUDDamageMarksFadeCurve = new AnimationCurve(
  new Keyframe[]
  {
    new Keyframe(0f, 0f, 0f, 1f),
    new Keyframe(1f, 1f, 1f, 0f) });

  /// <summary>
  /// Like every field here, this default is replaced by whatever the asset stores. Editing the
  /// initializer changes only newly created components, not values already saved on the asset.
  /// </summary>
  public AnimationCurve BlackoutEffectFadeCurve = new AnimationCurve(
  new Keyframe[]
  {
    new Keyframe(0f, 0f, 0f, 1f),
    new Keyframe(1f, 1f, 1f, 0f) });

  public AnimationCurve CrosshairPositionCurve = new AnimationCurve(
  new Keyframe[]
  {
    new Keyframe(0f, 0f, 0f, 1f),
    new Keyframe(1f, 1f, 1f, 0f) });

  public AnimationCurve FlashbacksCurve = new AnimationCurve(
  new Keyframe[]
  {
    new Keyframe(0f, 0f, 0f, 1f),
    new Keyframe(1f, 1f, 1f, 0f) });

  public AnimationCurve ResurrectionCurve = new AnimationCurve(
  new Keyframe[]
  {
    new Keyframe(0f, 0f, 0f, 1f),
    new Keyframe(1f, 1f, 1f, 0f) });

  public AnimationCurve GhostManifestationCurve = new AnimationCurve(
  new Keyframe[]
  {
    new Keyframe(0f, 0f, 0f, 1f),
    new Keyframe(1f, 1f, 1f, 0f) });

  public AnimationCurve GhostVanishingCurve = new AnimationCurve(
  new Keyframe[]
  {
    new Keyframe(0f, 0f, 0f, 1f),
    new Keyframe(1f, 1f, 1f, 0f) });

  /// <summary>
  /// Caches the first successful load and is shared by all callers. It stays null until Instance is
  /// read.
  /// </summary>
  private static UIAnimationCurves instance = null;
  public static UIAnimationCurves Instance
  {
    get
    {
      // Resources.Load looks up a UIAnimationCurves at UI/Global/AnimationCurves and returns the
      // loaded asset itself; nothing is instantiated into the scene. If nothing is found, the
      // field stays null, Instance returns null and the next read tries the load again.
      if (instance == null) instance = Resources.Load<UIAnimationCurves>("UI/Global/AnimationCurves");
      return instance;
    }
  } // singleton reference
}
