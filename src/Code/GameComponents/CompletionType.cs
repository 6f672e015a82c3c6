/// <summary>
/// Five completion kinds, Craft through Achievement, valued 0 to 4 in order.
/// </summary>
public enum CompletionType
{
	Craft,
	DaySurvived,
	Building,
	MonsterKilled,
	Achievement
}
