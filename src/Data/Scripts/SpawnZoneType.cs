/// <summary>
/// Four spawn zone kinds, Random through Once, valued 0 to 3 in order.
/// </summary>
public enum SpawnZoneType
{
	Random,
	Periodic,
	Daily,
	Once
}
