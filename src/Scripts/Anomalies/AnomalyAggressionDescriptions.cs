/*
 * A singleton, created on first access of S, maps each anomaly property ID to the aggression that
 * each item reaction causes, and it is filled from updatable data. Save and Load share one layout:
 * a version byte and a property count, then for each property its ID, a reaction count and pairs
 * of a reaction and a float.
 */
using System.IO;
using System.Collections.Generic;

namespace Anomalies
{
	// How much each item reaction angers an anomaly, by anomaly property ID
	public class AnomalyAggressionDescriptions : ISerializable
	{
		private static AnomalyAggressionDescriptions _S = null;
		public static AnomalyAggressionDescriptions S
		{
			get
			{
				if (_S == null)
				{
					_S = new AnomalyAggressionDescriptions();
					// Filled once, on first access; every later read returns the same instance.
					_S.LoadData();
				}
				return _S;
			}
		}

		private byte version;

		public Dictionary<int, Dictionary<ItemReaction, float>> AggressionsMap = new Dictionary<int, Dictionary<ItemReaction, float>>();

		protected bool LoadData()
		{
			return Useful.LoadUpdatableData(StorageNames.AnomalyAggression, "Data", this);
		}

		public Dictionary<ItemReaction, float> GetAggressionsByPropID(int propertyID)
		{
			Dictionary<ItemReaction, float> aggressions = null;
			// A property with no entry gives null, not an empty map.
			return AggressionsMap.TryGetValue(propertyID, out aggressions) ? aggressions : null;
		}

		public void Save(BinaryWriter writer)
		{
			writer.Write(version);
			writer.Write(AggressionsMap.Count);
			foreach (var kvp in AggressionsMap)
			{
				writer.Write(kvp.Key);
				writer.Write(kvp.Value.Count);
				foreach (var aggression in kvp.Value)
				{
					aggression.Key.Save(writer);
					writer.Write(aggression.Value);
				}
			}
		}

		public void Load(BinaryReader reader)
		{
			byte loadedVersion = reader.ReadByte();
			// The map is cleared first, so a load replaces the contents instead of merging them. A
			// duplicate property ID or reaction in the data makes Dictionary.Add throw.
			AggressionsMap.Clear();
			for (int count = reader.ReadInt32(), i = 0; i < count; i++)
			{
				int propertyID = reader.ReadInt32();
				var aggressions = new Dictionary<ItemReaction, float>();
				for (int aggressionsCount = reader.ReadInt32(), j = 0; j < aggressionsCount; j++)
				{
					ItemReaction reaction = new ItemReaction();
					reaction.Load(reader);
					aggressions.Add(reaction, reader.ReadSingle());
				}
				AggressionsMap.Add(propertyID, aggressions);
			}
		}
	}
}
