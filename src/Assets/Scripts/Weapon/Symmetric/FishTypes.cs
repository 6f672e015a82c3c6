/// <summary>
/// Kinds of catch; FishController indexes CatchDropListIDs by this order, SMALL at 0.
/// </summary>
public enum FishTypes
{
	SMALL,
	POISONOUS,
	WEED,
	LARGE
}
