/// <summary>
/// Three blackout kinds, DEFAULT, VIRUS and ANY, valued 0, 1 and 2.
/// </summary>
public enum BlackoutTypes
{
	DEFAULT,
	VIRUS,
	ANY
}
