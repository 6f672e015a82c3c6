/// <summary>
/// Scene component holding a player spawn point's editor settings; InitSpawner copies them, plus
/// the transform's yaw, into the PlayerSpawnZoneServer that NewSelf creates, which performs the
/// checks, spawning and saving.
/// </summary>
public class PlayerSpawnZone : BaseSpawnZone
{
	public bool SeparateInventory;

	public float MinInventoryDist = 5f;

	public float MaxInventoryDist = 10f;

	public int RequiredCompletedQuestID = -1;

	public int MinLevel = -1;

	public bool UseMaxLevel;

	public int MaxLevel = 10;

	public int MinPlaythrough = -1;

	public int MaxPlaythrough = -1;

	protected override BaseSpawnZoneServer NewSelf()
	{
		return new PlayerSpawnZoneServer();
	}

	public override BaseSpawnZoneServer InitSpawner()
	{
		PlayerSpawnZoneServer newSelf = (PlayerSpawnZoneServer)base.InitSpawner();
		newSelf.SeparateInventory = SeparateInventory;
		newSelf.MinInventoryDist = MinInventoryDist;
		newSelf.MaxInventoryDist = MaxInventoryDist;
		newSelf.RequiredCompletedQuestID = RequiredCompletedQuestID;
		newSelf.MinLevel = MinLevel;
        newSelf.UseMaxLevel = UseMaxLevel;
		newSelf.MaxLevel = MaxLevel;
		newSelf.MinPlaythrough = MinPlaythrough;
		newSelf.MaxPlaythrough = MaxPlaythrough;
		// Only the Y Euler angle is kept; Spawn later turns the player to this yaw.
		newSelf.YRotation = CachedTransform.eulerAngles.y;
		return newSelf;
	}
}
