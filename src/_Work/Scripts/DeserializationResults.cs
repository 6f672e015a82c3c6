// What Useful.LoadFile found.
public enum DeserializationResults
{
	SUCCESS,
	DATA_NOT_FOUND,
	VERSIONS_MISMATCH,
	CRITICAL_FAILURE,
	LOADED_DATA = SUCCESS
}
