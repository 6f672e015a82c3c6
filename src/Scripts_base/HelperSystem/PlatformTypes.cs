// 0 is left unnamed: the default of an unset PlatformType, valid on every platform.
public enum PlatformTypes
{
	DISABLED = 1,
	MOBILE_ONLY,
	STANDALONE_ONLY
}
