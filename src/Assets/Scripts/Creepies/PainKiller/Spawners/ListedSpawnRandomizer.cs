/** Scene spawner that goes into the MasterSpawner's list of spawners, of which only some work in a playthrough. */
public class ListedSpawnRandomizer : SpawnRandomizer
{
	protected override BaseSpawnZoneServer NewSelf()
	{
		return new ListedSpawnRandomizerServer();
	}
}
