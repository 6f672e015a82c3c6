using System.IO;
using System.Collections.Generic;

namespace Anomalies
{
	// A graph whose vertices are anomaly properties (UsedProperties: vertex -> property ID) and whose edges tell
	// which properties a generated anomaly may take together: a red edge excludes, a blue edge needs all its blue sources
	public class AnomalyPropertiesGraph : ISerializable
	{
		protected byte version
		{
			get { return 0; }
		}

		public List<int> UsedProperties = new List<int>();
		public List<GraphConnection> Connections = new List<GraphConnection>();

		public bool LoadData(string path)
		{
			return Useful.LoadUpdatableData(StorageNames.AnomalyGraphsFolder + path, "Data", this);
		}

		// The edges (but red ones) from the vertex to vertices not used yet
		public void GetConnections(int vertex, ref List<int> usedValues, out List<GraphConnection> conns)
		{
			conns = new List<GraphConnection>();
			for (int i = 0; i < Connections.Count; i++)
			{
				GraphConnection conn = Connections[i];
				if (conn.firstPropId == vertex && conn.ConType != ConnectionType.RED && !usedValues.Contains(conn.secondPropId))
					conns.Add(conn);
			}
		}

		// Marks the vertices that a red edge joins to the vertex as used, so that they are not taken
		public void GetReds(int vertex, ref List<int> usedValues)
		{
			for (int i = 0; i < Connections.Count; i++)
			{
				GraphConnection conn = Connections[i];
				if (conn.ConType != ConnectionType.RED)
					continue;
				int other = conn.firstPropId == vertex ? conn.secondPropId : conn.secondPropId == vertex ? conn.firstPropId : -1;
				if (other >= 0 && !usedValues.Contains(other))
					usedValues.Add(other);
			}
		}

		// Keeps the blue candidates whose blue sources are all in use
		public void CheckBlues(List<int> usingValues, ref List<int> blues, ref List<float> chances)
		{
			for (int i = blues.Count - 1; i >= 0; i--)
			{
				for (int j = 0; j < Connections.Count; j++)
				{
					GraphConnection conn = Connections[j];
					if (conn.secondPropId == blues[i] && (conn.ConType == ConnectionType.BLUE || conn.ConType == ConnectionType.BLUEDOTTED) &&
					    !usingValues.Contains(conn.firstPropId))
					{
						blues.RemoveAt(i);
						chances.RemoveAt(i);
						break;
					}
				}
			}
		}

		public void Save(BinaryWriter writer)
		{
			writer.Write(version);
			writer.Write(UsedProperties.Count);
			for (int i = 0; i < UsedProperties.Count; i++)
				writer.Write(UsedProperties[i]);

			writer.Write(Connections.Count);
			for (int i = 0; i < Connections.Count; i++)
			{
				GraphConnection conn = Connections[i];
				writer.Write(conn.firstPropId);
				writer.Write(conn.secondPropId);
				writer.Write((byte)conn.ConType);
				writer.Write(conn.weight);
			}
		}

		public void Load(BinaryReader reader)
		{
			byte ver = reader.ReadByte();
			UsedProperties.Clear();
			for (int count = reader.ReadInt32(), i = 0; i < count; i++)
				UsedProperties.Add(reader.ReadInt32());

			Connections.Clear();
			for (int count = reader.ReadInt32(), i = 0; i < count; i++)
			{
				GraphConnection conn = new GraphConnection();
				conn.firstPropId = reader.ReadInt32();
				conn.secondPropId = reader.ReadInt32();
				conn.ConType = (ConnectionType)reader.ReadByte();
				conn.weight = reader.ReadSingle();
				Connections.Add(conn);
			}
		}
	}
}
