/*
 * Holds the list of anomaly property graph paths as a singleton that is loaded on first access.
 * Load reads a count and then that many paths, and builds one AnomalyPropertiesGraph per path so a
 * graph's index matches its path's index. Save writes back only the paths.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace Anomalies
{
	public class AnomalyGraphsList : ISerializable
	{
		[NonSerialized]
		public List<string>	AnomalyGraphPrefabs = new List<string>();
		[NonSerialized]
		public List<AnomalyPropertiesGraph> AnomalyPropertiesGraphs = new List<AnomalyPropertiesGraph>();

		//Singleton
		[NonSerialized]
		private static AnomalyGraphsList _S = null;
		public static AnomalyGraphsList S
		{
			get
			{
				if(_S == null)
				{
					_S = new AnomalyGraphsList();
					_S.LoadData();
				}

				return _S;
			}
		}

		public AnomalyPropertiesGraph GetGraphByID(int id)
		{
			// Returns null for negative or out-of-range ids instead of throwing.
			if(AnomalyPropertiesGraphs.Count <= id || id < 0)
				return null;

			return AnomalyPropertiesGraphs[id];
		}

		
		protected bool LoadData()
		{
			return Useful.LoadUpdatableData("AnomalyGraphs", "Data", this);
		}
		
		/// <summary>
		/// Creates the singleton if needed and loads it again; Load clears both lists first, so the
		/// old graphs are replaced rather than added to.
		/// </summary>
		public static void Reload()
		{
			if(_S == null)
				_S = new AnomalyGraphsList();

			_S.LoadData();
		}

		public void Save(BinaryWriter writer)
		{
			int listSize = AnomalyGraphPrefabs.Count;

			writer.Write(listSize);

			for(int i=0; i<listSize; i++)
			{
				writer.Write(AnomalyGraphPrefabs[i]);
			}
		}
		
		public void Load(BinaryReader reader)
		{
			AnomalyGraphPrefabs.Clear();
			AnomalyPropertiesGraphs.Clear();

			int listSize = reader.ReadInt32();
			for(int i=0; i<listSize; i++)
			{
				string prefPath = reader.ReadString();
				AnomalyGraphPrefabs.Add(prefPath);

				AnomalyPropertiesGraph graph = new AnomalyPropertiesGraph();
				graph.LoadData(prefPath);
				AnomalyPropertiesGraphs.Add(graph);
			}
		}

	}
}
