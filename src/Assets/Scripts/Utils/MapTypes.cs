/// <summary>
/// Kinds of map; GetCurrentMapType answers PRIMARY when the current map is not found.
/// </summary>
public enum MapTypes
{
	PRIMARY,
	SECONDARY,
	ANY
}
