/// <summary>
/// Enumerates the anomaly reaction types; WEAPON, the first, is the default value.
/// </summary>
public enum AnomalyReactionType
{
	WEAPON,
	ANY,
	INVENTORY,
	SLOT
}
