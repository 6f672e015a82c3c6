public static class OptimizationInfoManager
{
	// The physics layers of the game's objects.
	public enum LayerType
	{
		PLAYER = 11,
		MONSTER = 13
	}
}
