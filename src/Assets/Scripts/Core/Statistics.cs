// Counts what the game reports into the player's statistics, which are saved with the player's game.
public static class Statistics
{
	public static void OnNewSession()
	{
		GameClient.player.PlayerStatistics.GameSessionsCount++;
	}

	// Called once the day number has moved on.
	public static void OnDaySurvived()
	{
		PlayerStats stats = GameClient.player.PlayerStatistics;
		stats.SurvivedDaysRecord = System.Math.Max(stats.SurvivedDaysRecord, GameClient.player.PlayerData.Day - 1);
	}

	public static void OnAchievement()
	{
		GameClient.player.PlayerStatistics.TotalAchievements++;
	}

	public static void OnCompletedMainTask(QuestTaskData task)
	{
		GameClient.player.PlayerStatistics.TotalCompletedMainTasks++;
	}

	public static void OnCompletedOptionalTask(QuestTaskData task)
	{
		GameClient.player.PlayerStatistics.TotalCompletedOptionalTasks++;
	}
}
