/*
 * Collects the colours the UI uses for messages, indicators, radar marks, construction groups and
 * damage types on one component, loaded from Resources through a lazy static Instance. Every field
 * defaults to Color.white. The working values are whatever the serialized asset holds, which Unity
 * writes over these initializers on load.
 */
using UnityEngine;

public class UIColors : MonoBehaviour
{
  /// <summary>
  /// Each field is public so the Inspector on the Colors asset can set it; the initializer only
  /// fills newly created components.
  /// </summary>
  public Color AnomalyLogEntryColor = Color.white;

  public Color AnomalyPopupMessageColor = Color.white;

  public Color AvailableRecipeReportColor = Color.white;

  public Color BackpackArrowIndicatorColor = Color.white;

  public Color BrokenItemColor = Color.white;

  public Color CampFireLabelColor = Color.white;

  public Color CrititcalPlayerHealthColor = Color.white;

  public Color DamageMessageColor = Color.white;

  public Color DebuffMessageColor = Color.white;

  public Color EasyTaskGradientColor = Color.white;

  public Color EmptyChestMessageColor = Color.white;

  public Color ExpiredItemMessageColor = Color.white;

  public Color FailedSubTaskColor = Color.white;

  public Color HardTaskGradientColor = Color.white;

  public Color HealingMessageColor = Color.white;

  public Color HighRadiationColor = Color.white;

  public Color InactiveArtifactColor = Color.white;

  public Color InsufficientCollectiblesColor = Color.white;

  public Color InvalidPlaceholderPositionColor = Color.white;

  public Color ItemPickupMessageColor = Color.white;

  public Color LinkedCraftSlotsColor = Color.white;

  public Color LootArrowIndicatorColor = Color.white;

  public Color LowPlayerHealthColor = Color.white;

  public Color KilledInteractiveObjectColor = Color.white;

  public Color KilledQuestInteractiveObjectColor = Color.white;

  public Color KilledMobColor = Color.white;

  public Color KilledQuestMobColor = Color.white;

  public Color MobsArrowIndicatorColor = Color.white;

  public Color NormalPlayerHealthColor = Color.white;

  public Color NormalRadiationColor = Color.white;

  public Color NormalTaskGradientColor = Color.white;

  public Color NPCDialogColor = Color.white;

  public Color OptimalItemUsageMessageColor = Color.white;

  public Color OutburstMessageColor = Color.white;

  public Color PlaceholderPopupMessageColor = Color.white;

  public Color PlasmaPickupMessageColor = Color.white;

  public Color PlayerDialogColor = Color.white;

  public Color PremiumItemColor = Color.white;

  public Color QuestIndicatorColor = Color.white;

  public Color QuestTaskGradientColor = Color.white;

  public Color QuestTaskTitleColor = Color.white;

  public Color QuestTitleColor = Color.white;

  public Color QuestZoneArrowIndicatorColor = Color.white;

  public Color TaskKeyWordsHilightColor = Color.white;

  public Color Trap3DLabelColor = Color.white;

  public Color AngryMobStateIndicatorColor = Color.white;

  public Color AttackingMobStateIndicatorColor = Color.white;

  public Color SearchingForPlayerMobStateIndicatorColor = Color.white;

  public Color RadarAnomalyColor = Color.white;

  public Color RadarEvacuationZoneColor = Color.white;

  public Color RadarItemColor = Color.white;

  public Color RadarMobColor = Color.white;

  public Color RadarPlayerColor = Color.white;

  public Color RadarPlayerSpawnPointColor = Color.white;

  public Color RadarTaskColor = Color.white;

  public Color CommodityConstructionsColor = Color.white;

  public Color CommonConstructionsColor = Color.white;

  public Color HuntingConstructionsColor = Color.white;

  public Color IndustrialConstructionsColor = Color.white;

  public Color PlaceholdersColor = Color.white;

  /// <summary>
  /// Seven damage-type colours follow, one per kind from Bio to Thermal.
  /// </summary>
  public Color BioDamageColor = Color.white;

  public Color ChemicalDamageColor = Color.white;

  public Color ElectricalDamageColor = Color.white;

  public Color PhysicalDamageColor = Color.white;

  public Color PsiDamageColor = Color.white;

  public Color RadiationDamageColor = Color.white;

  public Color ThermalDamageColor = Color.white;

  public Color ExplosiveCountdownColor = Color.white;

  public Color HeadshotMessageColor = Color.white;

  public Color SirenCountdownColor = Color.white;

  /// <summary>
  /// Morale and satiation each get a Low and a Critical colour, in parallel with
  /// LowPlayerHealthColor and CrititcalPlayerHealthColor earlier in the list.
  /// </summary>
  public Color LowPlayerMoraleColor = Color.white;

  public Color CriticalPlayerMoraleColor = Color.white;

  public Color LowPlayerSatiationColor = Color.white;

  public Color CriticalPlayerSatiationColor = Color.white;

  /// <summary>
  /// Caches the asset reference for all callers; it stays null until a load succeeds.
  /// </summary>
  private static UIColors instance = null;
  public static UIColors Instance
  {
    get
    {
      // Loads the UIColors asset at UI/Global/Colors on first read without instantiating it. A
      // failed load returns null and is retried on each later read, so Instance can be null.
      if (instance == null) instance = Resources.Load<UIColors>("UI/Global/Colors");
      return instance;
    }
  } // singleton reference
}
