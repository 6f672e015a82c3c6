// Stands in for Steamworks.NET: the user's stats and achievements, with no Steam client signed in.
namespace Steamworks
{
	public static class SteamUserStats
	{
		// Not signed in: the achievement reaches no one.
		public static bool SetAchievement(string name) => false;
	}
}
