/// <summary>
/// Holds time constants; HoursInDay is the number of hours in a day.
/// </summary>
public static class DateTimeUtils
{
	public const int HoursInDay = 24;
}
