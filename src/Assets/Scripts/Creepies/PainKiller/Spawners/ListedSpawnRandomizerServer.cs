using System.Collections.Generic;
using UnityEngine;

/** A spawner of the scene's list: only some of the listed spawners of each spawn zone kind take part in a playthrough. */
public class ListedSpawnRandomizerServer : SpawnRandomizerServer
{
	/**
	 * Picks the spawners that work in this playthrough. For the spawn zone kind zoneIDs[i], at most restrictions[i] of its listed spawners
	 * are taken, each with weights[i] percent of chance; the spawners of a kind that is not described all work.
	 */
	public static List<SpawnRandomizerServer> SetUpSpawners(List<ListedSpawnRandomizerServer> spawners, List<int> zoneIDs, List<int> restrictions, List<float> weights)
	{
		List<SpawnRandomizerServer> result = new List<SpawnRandomizerServer>();
		List<ListedSpawnRandomizerServer> candidates = new List<ListedSpawnRandomizerServer>();
		for (int i = 0; i < spawners.Count; i++)
		{
			if (!zoneIDs.Contains(spawners[i].SelectedZone))
				result.Add(spawners[i]);
		}
		for (int i = 0; i < zoneIDs.Count; i++)
		{
			candidates.Clear();
			for (int j = 0; j < spawners.Count; j++)
			{
				if (spawners[j].SelectedZone == zoneIDs[i])
					candidates.Add(spawners[j]);
			}
			for (int n = 0; n < restrictions[i] && candidates.Count > 0; n++)
			{
				if (Random.Range(0f, 100f) >= weights[i])
					continue;
				int index = Random.Range(0, candidates.Count);
				result.Add(candidates[index]);
				candidates.RemoveAt(index);
			}
		}
		return result;
	}
}
