/*
 * Pairs an item id with a reaction type and writes them as a version byte, an int id and a byte;
 * Load reads them in the same order and discards the version.
 */
using System;
using System.IO;

namespace Anomalies
{
	public class ItemReaction : ISerializable
	{
		
		public int itemID;
		public AnomalyReactionType type;
		
		#region Serializable implementation
		protected byte version {
			get { return 0; }
		}
		#region ISerializable implementation
		public void Save (BinaryWriter writer)
		{
			writer.Write (version);
			writer.Write(itemID);
			// The byte cast keeps only the low eight bits, so type values must fit in 0 to 255.
			writer.Write ((byte)type);
		}
		
		public void Load (BinaryReader reader)
		{
			reader.ReadByte();
			itemID = reader.ReadInt32();
			type = (AnomalyReactionType)reader.ReadByte();
		}
		#endregion
		#endregion
		
		public ItemReaction ()
		{
		}
		public ItemReaction (int id, AnomalyReactionType type)
		{
			itemID = id;
			this.type = type;
		}
	}
}
