using System;

namespace Anomalies
{
	// What an anomaly may leave: an artifact, a monster or a drop list of the given ID, with a relative chance
	public class BonusDescription : ISerializable
	{
		protected byte version
		{
			get { return 0; }
		}

		public int id = -1;
		public BonusType type;
		public float chance = 0;

		public void Save(System.IO.BinaryWriter writer)
		{
			writer.Write(version);
			writer.Write(id);
			writer.Write((byte)type);
			writer.Write(chance);
		}

		public void Load(System.IO.BinaryReader reader)
		{
			byte ver = reader.ReadByte();
			id = reader.ReadInt32();
			type = (BonusType)reader.ReadByte();
			chance = reader.ReadSingle();
		}
	}
}
