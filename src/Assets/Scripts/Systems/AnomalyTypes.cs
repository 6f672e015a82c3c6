/// <summary>
/// Lists the kinds of anomaly; ACID is its only member.
/// </summary>
public enum AnomalyTypes
{
	ACID
}
