/// <summary>
/// Bit flags, one member per bit from 0 to 13, so members combine with bitwise OR, and NONE has no
/// bit set.
/// </summary>
[System.Flags]
public enum AnomalyPropertyType
{
	NONE = 0,
	EFFECTS = 1,
	VISUALS = 1 << 1,
	GROWCURVE = 1 << 2,
	SCALEMOD = 1 << 3,
	DAMAGEMOD = 1 << 4,
	NOISEEFFECT = 1 << 5,
	MOVEMENT = 1 << 6,
	CONDITIONS = 1 << 7,
	BONUS = 1 << 8,
	PREFAB = 1 << 9,
	SHADOW = 1 << 10,
	SUBGRAPH = 1 << 11,
	COLLIDER = 1 << 12,
	END = 1 << 13
}
