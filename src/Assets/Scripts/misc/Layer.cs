// Unity layer indices, as the code also writes them as numbers (1 << 10 terrain, 11 player, 13 mobs, 19 breakables).
public enum Layer
{
	NonCollidingTreeFalling = 8,
	Terrain = 10,
	Players = 11,
	NetworkMonster = 13,
	BreakableObjects = 19
}
