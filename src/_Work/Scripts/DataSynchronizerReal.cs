// Skill points granted from outside the game, added when the profile is saved. The PC build synchronises with no service, so none come.
public static class DataSynchronizerReal
{
	public static int GetExtraPoints()
	{
		return 0;
	}
}
