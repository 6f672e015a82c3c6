/** What a wandering mob goes to do its stuff at. */
public enum POIType
{
	HereAndNow,
	TheTree
}
