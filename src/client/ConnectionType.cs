/// <summary>
/// Enumerates connection kinds by colour, with dotted variants of blue and white.
/// </summary>
public enum ConnectionType
{
	GREEN,
	BLUE,
	WHITE,
	BLUEDOTTED,
	WHITEDOTTED,
	RED
}
