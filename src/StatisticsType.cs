/// <summary>
/// Kinds of statistic; Count comes last, so its value equals eight, the number of kinds.
/// </summary>
public enum StatisticsType
{
    CraftedItems,
    KilledMobs,
    BuiltConstructions,
    ChoppedTrees,
    CollectedSkillPoints,
    CrushedStones,
    TravelledDistance,
    BushesDestroyed,
    Count
}
