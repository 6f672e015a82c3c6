// The version of the PC build (HUD's VersionInfo on standalone builds): the game assembly's own.
public static class ProjectVersionStandalone
{
	/// <summary>
	/// Read once, at the class's first use, as four dot-separated numbers, such as 1.2.0.0.
	/// </summary>
	public static readonly string BundleVersion = typeof(ProjectVersionStandalone).Assembly.GetName().Version.ToString();
}
