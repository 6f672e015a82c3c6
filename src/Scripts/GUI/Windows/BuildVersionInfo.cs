public static class BuildVersionInfo
{
	// This is the worldwide PC build, not the one for China (whose language is fixed).
	public const bool IsChina = false;
}
