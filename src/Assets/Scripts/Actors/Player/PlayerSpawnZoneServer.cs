/*
 * Decides whether a player spawn point applies and places the player there. CheckSpawn tests
 * playthrough, level and quest conditions, and Spawn moves and turns the player and can drop the
 * inventory into a bag nearby. Save and Load handle the settings in one fixed order after the base
 * data, so both must change together.
 */
using System.IO;
using UnityEngine;

public class PlayerSpawnZoneServer : BaseSpawnZoneServer
{
	public bool SeparateInventory;

	public bool UseMaxLevel;

	public float MinInventoryDist = 5f;

	public float MaxInventoryDist = 10f;

	public int RequiredCompletedQuestID = -1;

	public int MinLevel = -1;

	public int MaxLevel = 10;

	public int MinPlaythrough = -1;

	public int MaxPlaythrough = -1;

	public float YRotation;

	private byte version;

	public bool CheckSpawn()
	{
		int level = GameClient.player.Account.Level;
		return isValidPlaythrough()
			   && level >= MinLevel
			   && (!UseMaxLevel || level < MaxLevel)
			   && (RequiredCompletedQuestID == -1
				   || GameClient.player.PlayerData.IsQuestTaskCompleted(RequiredCompletedQuestID));
	}

	private bool isValidPlaythrough()
	{
		// Playthrough is measured by total deaths; -1 disables a bound, and both bounds are
		// inclusive, so 2 and 2 match exactly two deaths.
		var deathsCount = GameClient.player.PlayerStatistics.TotalDeathsCount;
		return (MinPlaythrough == -1 || deathsCount >= MinPlaythrough)
			   && (MaxPlaythrough == -1 || deathsCount <= MaxPlaythrough);
	}

	public void Spawn(float CollisionModifier, LayerMask LayersMask)
	{
		FPSPlayer player = FPSPlayer.Instance;
		repositionObject(player, LayersMask, CollisionModifier, false);
		// The position left by repositionObject becomes the stored spawn point and is reused for
		// MoveAndRotate with the saved yaw.
		GameClient.player.PlayerData.SpawnPoint = player.CachedTransform.position;
		player.MoveAndRotate(player.CachedTransform.position, new Vector3(0.0f, YRotation, 0.0f));
		
		if (SeparateInventory)
		{
			GameObject bagPrefab = player.PlayerBagPrefab;
			Vector3 positionForBag = Vector3.zero;
			Vector3 bagSize = bagPrefab.collider.bounds.size;

			// Up to five tries: each picks a random distance between the two inventory limits and
			// a random heading around the zone, lifts the point by half the zone height plus the
			// bag height, and stops at the first spot CheckCollisions accepts.
			int countsOfAttempts = 5;
			bool positionForBagFind = false;
			while (!positionForBagFind && countsOfAttempts > 0)
			{
				countsOfAttempts--;
				positionForBag = Vector3.forward * Random.Range(MinInventoryDist, MaxInventoryDist);
				positionForBag = Quaternion.AngleAxis(Random.Range(-180.0f, 180.0f), Vector3.up) * positionForBag + position;
				positionForBag.y += Height * 0.5f + bagSize.y;
				positionForBagFind = CheckCollisions(bagSize, positionForBag, CollisionModifier, LayersMask);
			}

			// If all tries fail, no inventory is dropped.
			if (positionForBagFind)
			{
				var droppedInventory = FPSPlayer.Instance.dropInventoryItems(positionForBag, Vector3.zero);
				if (droppedInventory != null)
				{
					bagPrefab = (GameObject)Object.Instantiate(player.PlayerBagPrefab);
					bagPrefab.transform.parent = G.S.GetObjectParent(bagPrefab);
					bagPrefab.transform.position = positionForBag;
					var playerBagComponent = bagPrefab.GetComponent<PlayerBag>();
					playerBagComponent.DroppedInventory = droppedInventory;
					// Liquidation is set in real time, PlayerBagRecoveryTime minutes ahead; a
					// value of 10 gives now plus 600 seconds.
					playerBagComponent.LiquidationTime = Time.realtimeSinceStartup + GameSettings.S.PlayerBagRecoveryTime * 60f;    
				}     
			}    
		}
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(version);
		writer.Write(SeparateInventory);
		writer.Write(MinInventoryDist);
		writer.Write(MaxInventoryDist);
		writer.Write(RequiredCompletedQuestID);
		writer.Write(MinLevel);
		writer.Write(UseMaxLevel);
		writer.Write(MaxLevel);
		writer.Write(MinPlaythrough);
		writer.Write(MaxPlaythrough);
		writer.Write(YRotation);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);
		byte version = reader.ReadByte();
		SeparateInventory = reader.ReadBoolean();
		MinInventoryDist = reader.ReadSingle();
		MaxInventoryDist = reader.ReadSingle();
		RequiredCompletedQuestID = reader.ReadInt32();
		MinLevel = reader.ReadInt32();
        UseMaxLevel = reader.ReadBoolean();
		MaxLevel = reader.ReadInt32();
		MinPlaythrough = reader.ReadInt32();
		MaxPlaythrough = reader.ReadInt32();
		YRotation = reader.ReadSingle();
	}
}
