// Stands in for Steamworks.NET: the game's SteamManager script beside it, with no Steam client signed in.
public static class SteamManager
{
	// Not signed in: no overlay is shown.
	public static bool IsSteamOverlayShown => false;

	// Not signed in: the score reaches no leaderboard.
	public static void UploadScore(int score)
	{
	}
}
