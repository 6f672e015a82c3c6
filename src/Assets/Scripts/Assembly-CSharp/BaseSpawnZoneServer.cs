using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

/** Data of a spawn zone of the scene (made by BaseSpawnZone): a box around position where things are placed on the ground. */
public class BaseSpawnZoneServer
{
	public string name = string.Empty;
	public Vector3 position;
	public float Width = 10f;
	public float Depth = 10f;
	public float Height = 2f;
	public int SpawnIterationsCount = 3;
	public float MaxHeight = 20f;
	public bool MaxHeightIsOffset;
	public float HeightMargin = 0.1f;
	public bool ConsiderCollision = true;

	private byte baseVersion = 0;

	protected static void Destroy(Object obj)
	{
		Object.Destroy(obj);
	}

	protected static Object Instantiate(Object original)
	{
		return Object.Instantiate(original);
	}

	protected static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
	{
		return Object.Instantiate(original, position, rotation);
	}

	public virtual void CopyData(BaseSpawnZoneServer target)
	{
		target.name = name;
		target.position = position;
		target.Width = Width;
		target.Depth = Depth;
		target.Height = Height;
		target.SpawnIterationsCount = SpawnIterationsCount;
		target.MaxHeight = MaxHeight;
		target.MaxHeightIsOffset = MaxHeightIsOffset;
		target.HeightMargin = HeightMargin;
		target.ConsiderCollision = ConsiderCollision;
	}

	/** True when nothing of the mask is in the way of an object of this size at point. */
	public bool CheckCollisions(Vector3 size, Vector3 point, float collisionModifier, LayerMask mask)
	{
		return Physics.OverlapSphere(point, Mathf.Max(size.x, size.z) * 0.5f * collisionModifier, mask.value).Length == 0;
	}

	/**
	 * Puts the player on the ground at a random point of the zone. When no point fits, the player goes to the zone's center,
	 * unless bFailIfNoPlace: then he stays where he is. Returns whether a point fitted.
	 */
	public bool repositionObject(FPSPlayer player, LayerMask mask, float collisionModifier, bool bFailIfNoPlace)
	{
		Vector3 size = player.Collision.bounds.size;
		float maxHeight = MaxHeightIsOffset ? position.y + MaxHeight : MaxHeight;
		for (int i = 0; i < Mathf.Max(SpawnIterationsCount, 1); i++)
		{
			Vector3 point = position + new Vector3(Random.Range(-0.5f, 0.5f) * Width, Height * 0.5f, Random.Range(-0.5f, 0.5f) * Depth);
			RaycastHit hit;
			if (!Physics.Raycast(point, Vector3.down, out hit, float.PositiveInfinity, mask.value))
				continue;
			point.y = hit.point.y + size.y * 0.5f + HeightMargin;
			if (point.y > maxHeight || (ConsiderCollision && !CheckCollisions(size, point, collisionModifier, mask)))
				continue;
			player.CachedTransform.position = point;
			return true;
		}
		if (!bFailIfNoPlace)
			player.CachedTransform.position = position;
		return false;
	}

	public virtual void Save(BinaryWriter writer)
	{
		writer.Write(baseVersion);
		NewStringSaver.Save(name, writer);
		UsefulServer.SerializeVector3(writer, position);
		writer.Write(Width);
		writer.Write(Depth);
		writer.Write(Height);
		writer.Write(SpawnIterationsCount);
		writer.Write(MaxHeight);
		writer.Write(HeightMargin);
		UsefulServer.SerializeBoolsToByte(writer, MaxHeightIsOffset, ConsiderCollision);
	}

	public virtual void Load(BinaryReader reader)
	{
		byte version = reader.ReadByte();
		name = NewStringSaver.Load(reader);
		position = UsefulServer.DeSerializeVector3(reader);
		Width = reader.ReadSingle();
		Depth = reader.ReadSingle();
		Height = reader.ReadSingle();
		SpawnIterationsCount = reader.ReadInt32();
		MaxHeight = reader.ReadSingle();
		HeightMargin = reader.ReadSingle();
		bool[] bools = UsefulServer.DeSerializeBoolsToByte(reader);
		MaxHeightIsOffset = bools[0];
		ConsiderCollision = bools[1];
	}
}
