/// <summary>
/// Three attachment choices, Rand, Close and Far, valued 0, 1 and 2.
/// </summary>
public enum SpawnAttachementType
{
	Rand,
	Close,
	Far
}
