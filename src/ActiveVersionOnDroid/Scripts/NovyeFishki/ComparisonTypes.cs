// In the order of HelperData.ComparisonTypesStrings.
public enum ComparisonTypes
{
	LESS,
	LESS_OR_EQUAL,
	EQUALS,
	MORE,
	MORE_OR_EQUAL
}
