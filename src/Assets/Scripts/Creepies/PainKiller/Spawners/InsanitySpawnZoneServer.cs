using System.IO;
using UnityEngine;

/** Zone where an insane player wakes up, warped away from where he lost his mind. */
public class InsanitySpawnZoneServer : BaseSpawnZoneServer
{
	/** Map zone that this spawn zone serves (-1: any). */
	public int MapZoneIndex = -1;

	private byte version = 0;

	/** Warps the player into the zone; false when no place of the zone fits him. */
	public bool Spawn(float collisionModifier, LayerMask layersMask)
	{
		FPSPlayer player = FPSPlayer.Instance;
		if (!repositionObject(player, layersMask, collisionModifier, true))
		{
			return false;
		}
		player.MoveAndRotate(player.CachedTransform.position, player.CachedTransform.eulerAngles);
		return true;
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(version);
		writer.Write(MapZoneIndex);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);
		byte loadedVersion = reader.ReadByte();
		MapZoneIndex = reader.ReadInt32();
	}
}
