/*
 * Builds a random list of anomaly property ids by walking a property graph from a start node and
 * choosing neighbours by connection type, then checks that the combined property types cover
 * MustTypes. Generate retries Randomize on StartingGraph, and the public Generate methods hand the
 * result held in ApplyProperties out as a list, a binary stream or an inactive GameObject.
 * Subgraph properties recurse into Randomize and append to the same ApplyProperties list, so it is
 * cleared before each top-level attempt. Save and Load persist only the configuration fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Anomalies
{
	public class RandomAnomalyGeneratorServer : ISerializable
	{
		[SerializeField]
		[HideInInspector]
		public int StartingGraph;
		[HideInInspector]
		[SerializeField]
		public AnomalyPropertyType MustTypes;
		[HideInInspector]
		[SerializeField]
		public List<int> PossibleStarts = new List<int>();
		public string name = string.Empty;

		/// <summary>
		/// Result of the last generation: property ids in the order they were added, nested
		/// subgraph results included; reused across attempts.
		/// </summary>
		protected List<int> ApplyProperties = new List<int>();
		
		#region Serializable
		private byte version {
			get { return 0; }
		}

		#region ISerializable implementation
		
		/// <summary>
		/// The new instance gets its own PossibleStarts list; name and ApplyProperties are not
		/// copied.
		/// </summary>
		public RandomAnomalyGeneratorServer Clone ()
		{
			RandomAnomalyGeneratorServer res = new RandomAnomalyGeneratorServer();
			res.StartingGraph = this.StartingGraph;
			res.MustTypes = this.MustTypes;
			res.PossibleStarts.AddRange(this.PossibleStarts);
			return res;
		}
		
		public void Save (BinaryWriter writer)
		{
			// Layout is version byte, MustTypes as int, StartingGraph, count, then each start;
			// Load reads in this exact order.
			writer.Write(version);
			writer.Write ((int)MustTypes);
			writer.Write(StartingGraph);
			int count = PossibleStarts.Count;
			writer.Write (count);
			for ( int i = 0; i < count; i++ )
			{
				writer.Write (PossibleStarts[i]);
			}
		}
		
		public void Load (BinaryReader reader)
		{
			PossibleStarts.Clear();
			// The version byte is read and discarded, so the same layout is assumed whatever its
			// value.
			reader.ReadByte();
			MustTypes = (AnomalyPropertyType)reader.ReadInt32();
			StartingGraph = reader.ReadInt32();
			int count = reader.ReadInt32();
			for ( int i = 0; i < count; i++ )
			{
				int grid = reader.ReadInt32();
				PossibleStarts.Add (grid);
			}
		}
		
		protected bool Randomize (int intGraph)
		{
			return Randomize (intGraph, false, null);
		}
		
		/// <summary>
		/// Breadth-first walk: usingValues is a queue of chosen node indices advanced by cur, and
		/// usedValues collects chosen nodes plus those GetReds adds. For each node, green
		/// neighbours are all taken unless excluded, white and surviving blue neighbours are each
		/// taken with their weight as probability, and at most one dotted neighbour is picked by
		/// weighted draw. Chosen nodes are then mapped to properties.
		/// </summary>
		protected bool Randomize (int intGraph, bool isMain, int? startPoint)
		{
			AnomalyPropertyType pType = AnomalyPropertyType.NONE;
			PossibleAnomalyProperties posProps = PossibleAnomalyProperties.S;
			if ( intGraph < 0 || intGraph >= AnomalyGraphsList.S.AnomalyGraphPrefabs.Count )
			{
				UnityEngine.Debug.LogError ("Random Anomaly randomize failed in " + name + " because graph num " + intGraph.ToString() + " is incorrect");
				return false;
			}
			AnomalyPropertiesGraph graph = AnomalyGraphsList.S.GetGraphByID (intGraph);
			if ( graph == null )
			{
				UnityEngine.Debug.LogError ("Random Anomaly randomize failed in " + name + " because graph with id " + intGraph.ToString() + " could not be loaded");
				return false;
			}
			int startPointInt;
			if ( !startPoint.HasValue )
			{
				startPointInt = UnityEngine.Random.Range(0, graph.UsedProperties.Count);
			}
			else
			{
				startPointInt = startPoint.Value;
			}
			List<GraphConnection> conns;
			List<int> usedValues = new List<int>();
			List<int> usingValues = new List<int>();
			usingValues.Add (startPointInt);
			usedValues.Add (startPointInt);
			
			int cur = 0;
			
			List<int> green = new List<int>();
			List<int> white = new List<int>();
			List<float> whiteChance = new List<float>();
			List<int> whiteD = new List<int>();
			List<float> whiteDChance = new List<float>();
			List<int> blue = new List<int>();
			List<float> blueChance = new List<float>();
			List<int> blueD = new List<int>();
			List<float> blueDChance = new List<float>();
			
			while ( cur < usingValues.Count )
			{
				//получаем все связи между грани текущей и соседней
				graph.GetConnections (usingValues[cur], ref usedValues, out conns);
				for ( int j = 0; j < conns.Count; j++ )
				{
					GraphConnection conn = conns[j];
					switch ( conn.ConType )
					{
					case ConnectionType.GREEN: //помещаем в зелёные
						green.Add(conn.secondPropId);
						break;
					case ConnectionType.BLUE:
						blue.Add(conn.secondPropId);
						blueChance.Add(conn.weight);
						break;
					case ConnectionType.WHITE:
						white.Add (conn.secondPropId);
						whiteChance.Add(conn.weight);
						break;
					case ConnectionType.BLUEDOTTED:
						blueD.Add(conn.secondPropId);
						blueDChance.Add(conn.weight);
						break;
					case ConnectionType.WHITEDOTTED:
						whiteD.Add (conn.secondPropId);
						whiteDChance.Add(conn.weight);
						break;
					}
				}
				
				// Greens are taken in random order, and after each one any remaining green now
				// found in usedValues is dropped, so the order decides which conflicting greens
				// survive.
				while ( green.Count != 0 ) //пока есть зелёные
				{
					
					int intTMPRand = UnityEngine.Random.Range(0, green.Count); //выбираем случайный
					int intTMP = green[intTMPRand]; //получаем из него номер
					green.RemoveAt (intTMPRand); //удаляем выбранный
					usingValues.Add (intTMP); //добавляем его в список используемых номерам
					usedValues.Add (intTMP); //добавляем его в список используемых всего
					graph.GetReds (intTMP, ref usedValues);
					RemoveReds (usedValues, ref green);
				}
				
				//теперь проверяем возможность попадания на синие грани
				graph.CheckBlues (usingValues, ref blue, ref blueChance); //убираем блюсы, точно незадействованные
				
				// From here blues that passed CheckBlues are treated exactly like whites; each id
				// list stays index-aligned with its chance list.
				white.AddRange(blue); //добавляем все доступные блюсы в вайты
				whiteChance.AddRange (blueChance); //добавляем все вайсы в занчения шансов
				
				RemoveReds (usedValues, ref white, ref whiteChance); //удаляем занятые синим доступные вайты
				
				while ( white.Count > 0 ) //повторяем выбор до тех пор, пока есть пределы поиска
				{
					int rand = UnityEngine.Random.Range (0, white.Count); //получаем случайное значение
					int tmp = white[rand]; //берем его как проверяемую вершину
					float tchance = whiteChance[rand]; //берем его как шанс
					
					white.RemoveAt (rand); //удаляем из доступных
					whiteChance.RemoveAt (rand);
					// Each candidate gets an independent trial: a weight of 0.3 passes when
					// Random.value is at most 0.3, and a weight of 1 or more always passes.
					if ( tchance >= UnityEngine.Random.value )
					{
						usingValues.Add (tmp);//используем его
						usedValues.Add (tmp);
						graph.GetReds (tmp, ref usedValues);
						RemoveReds (usedValues, ref white, ref whiteChance); //удаляем занятые синим доступные вайты
						
					}
					
				}
				
				blue.Clear();
				blueChance.Clear();
				
				
				graph.CheckBlues (usingValues, ref blueD, ref blueDChance);//убираем блюдсы, точно незадействованные
				whiteD.AddRange (blueD);//добавляем все доступные блюдсы в вайтдсы
				whiteDChance.AddRange (blueDChance);//добавляем все вайтдсы в занчения шансов
				
				float chanceSum = 0f;
				for ( int i = 0; i < whiteDChance.Count; i++ )
				{
					chanceSum += whiteDChance[i];
				}
				// A zero sum, such as when there are no dotted candidates, skips the draw and
				// avoids dividing by zero below.
				if ( chanceSum > 0 )
				{
					float rand = UnityEngine.Random.value;
					while ( whiteD.Count > 0 )
					{
						int whitedRand = UnityEngine.Random.Range(0, whiteD.Count); //получаем случайное значение
						int whiteDValue = whiteD[whitedRand]; //берем его как проверяемую
						float whiteDCh = whiteDChance[whitedRand] / chanceSum; //берем его как шанс
						whiteD.RemoveAt(whitedRand); //удаляем из доступных
						whiteDChance.RemoveAt(whitedRand);
						
						// Roulette draw in random order: with weights 1 and 3 (sum 4) and rand
						// 0.5, drawing the weight-3 entry first gives 0.5 - 0.75 = -0.25 and it is
						// picked; drawing the weight-1 entry first leaves 0.25 and the loop
						// continues.
						rand -= whiteDCh;
						if ( rand <= 0 )
						{
							usingValues.Add (whiteDValue);
							usedValues.Add (whiteDValue);
							graph.GetReds( whiteDValue, ref usedValues);
							RemoveReds (usedValues, ref whiteD, ref whiteDChance);
							break;
						}
					}
				}
				// The green and white loops already drain their lists; the dotted lists can keep
				// leftovers after the break and are cleared so they don't carry over to the next
				// node.
				blueD.Clear();
				blueDChance.Clear();
				whiteD.Clear();
				whiteDChance.Clear();
				
				cur++;
			}
			
			for ( int i = 0; i < usingValues.Count; i++ )
			{
				// usingValues holds node indices; UsedProperties maps each one to a property id
				// that indexes PossibleProperties.
				int used = graph.UsedProperties[usingValues[i]];
				AddPropertyInt (used, posProps.PossibleProperties[used]);
			}

			
			// Nested subgraph calls skip this block and compare an unchanged NONE against
			// MustTypes; AddPropertyInt ignores their result.
			if (isMain) {
				pType = AnomalyPropertyType.NONE;
	
				for (int i = 0; i < ApplyProperties.Count; i++) {
					pType |= posProps.PossibleProperties [ApplyProperties [i]].Type;
				}
				// Every required bit must be present: with MustTypes A|B, a result containing only
				// A fails and Generate retries.
				if ((pType & MustTypes) != MustTypes) {
					return false;
				}
			}
			
			return (pType & MustTypes) == MustTypes;
		}
		
		/// <summary>
		/// Makes one attempt and then up to 200 more (i counts 199 down to 0), each with a newly
		/// drawn start and a cleared ApplyProperties. Without PossibleStarts the start is null and
		/// Randomize picks a random node. If all attempts fail, ApplyProperties keeps the last
		/// failed result and false is returned.
		/// </summary>
		protected bool Generate()
		{
			ApplyProperties.Clear ();
			int? startPoint = null;
			if ( PossibleStarts.Count != 0 )
			{
				startPoint = PossibleStarts[UnityEngine.Random.Range(0, PossibleStarts.Count)];
			}
			bool isCorrect = Randomize(StartingGraph, true, startPoint); //рандомим главный граф, а если не подходит, то пробуем ещё
			for (int i = 199; !isCorrect && (i >= 0); i--) //сделал только 200 попыток, потом сдаемся
			{
				startPoint = null;
				if ( PossibleStarts.Count != 0 )
				{
					startPoint = PossibleStarts[UnityEngine.Random.Range(0, PossibleStarts.Count)];
				}
				ApplyProperties.Clear ();
				isCorrect = Randomize(StartingGraph, true, startPoint);
			}
			return isCorrect;
		}
		
		
		/// <summary>
		/// Returns a new list with the generated ids, or null when every attempt failed.
		/// </summary>
		public List<int> GenerateAsInts()
		{
			if ( Generate() )
			{
				return SpawnAsInts ();
			}
			else 
			{
				return null;
			}
		}

		private List<int> SpawnAsInts()
		{
			List<int> res = new List<int>();

			for ( int i = 0; i < ApplyProperties.Count; i++ )
			{
				res.Add(ApplyProperties[i]);
			}
			return res;
		}
		
		/// <summary>
		/// The leading bool tells the reader whether a property list follows.
		/// </summary>
		public void GenerateAsStream( BinaryWriter writer )
		{
			if ( Generate() )
			{
				writer.Write(true);
				SpawnAsStream (writer);
			}
			else
			{
				writer.Write(false);
			}
		}

		private void SpawnAsStream( BinaryWriter writer )
		{
			PossibleAnomalyProperties posProps = PossibleAnomalyProperties.S;
			// Two passes over the same list: the number of properties with a nonzero Type is
			// written before their data, and properties with Type 0 are skipped in both passes so
			// the count matches.
			int realCount = 0;
			for ( int i = 0; i < ApplyProperties.Count; i++ )
			{
				if ( posProps.PossibleProperties[ApplyProperties[i]].Type != 0 )
				{
					realCount++;
				}
			}
			writer.Write (realCount);
			for ( int i = 0; i < ApplyProperties.Count; i++ )
			{
				if ( posProps.PossibleProperties[ApplyProperties[i]].Type != 0 )
				{
					posProps.PossibleProperties[ApplyProperties[i]].Save (writer);
				}
			}
		}
		
		public GameObject GenerateAndSpawn(string name )
		{
			if ( Generate() )
			{
				GameObject newAnomaly = new GameObject ();
				newAnomaly.name = name;
				newAnomaly.SetActive (false);
				// The object is returned inactive; its generator component receives the ids
				// through AwakeFromList.
				newAnomaly.layer = 22;
				RandomAnomalyGenerator gen = newAnomaly.AddComponent<RandomAnomalyGenerator>();
				gen.AwakeFromList(ApplyProperties);
				return newAnomaly;
			}
			UnityEngine.Debug.LogError ("Could not generate anomaly");
			return null;
		}
		
		#endregion
		#endregion
		
		/// <summary>
		/// like a from.RemoveAll(item.Contains)
		/// </summary>
		private void RemoveReds( List<int> reds, ref List<int> from )
		{
			if ( from == null )
			{
				return;
			}
			// Stepping i back after RemoveAt revisits the element that moved into slot i; for
			// [5,7,9] with 5 and 7 in reds, both are removed and 9 remains.
			for ( int i = 0; i < from.Count; i++ )
			{
				if ( reds.Contains(from[i]) )
				{
					from.RemoveAt (i);
					i--;
				}
			}
		}
		
		private void RemoveReds( List<int> reds, ref List<int> from, ref List<float> chances )
		{
			if ( from == null )
			{
				return;
			}
			for ( int i = 0; i < from.Count; i++ )
			{
				if ( reds.Contains(from[i]) )
				{
					from.RemoveAt (i);
					// Removing the same index from chances keeps each candidate paired with its
					// weight.
					chances.RemoveAt (i);
					i--;
				}
			}
		}
		
		/// <summary>
		/// -1 if didn't get
		/// </summary>
		private int CountNewPoint( List<int> Whites, List<float> Chances )
		{
			// Divides each chance by the sum and subtracts it from a uniform value until the value
			// drops below zero, returning that entry. A zero sum logs an error and returns -1; if
			// no entry is reached, 0 is returned.
			float sum = 0f;
			int result = 0;
			for ( int i = 0; i < Chances.Count; i++ )
			{
				sum += Chances[i];
			}
			if ( sum == 0 )
			{
				UnityEngine.Debug.LogError ("Chances empty");
				return -1;
			}
			float rand = UnityEngine.Random.Range(0f, 1f);
			for ( int i = 0; i < Whites.Count; i++ )
			{
				rand -= Chances[i] / sum;
				if ( rand < 0 )
				{
					result = Whites[i];
					break;
				}
			}
			return result;
		}
		
		/// <summary>
		/// A SUBGRAPH property is not added itself: its subgraph is randomized from one of its
		/// StartPoints, or from a random node if it has none, and that appends the subgraph's
		/// properties here.
		/// </summary>
		protected void AddPropertyInt(int addMe, UniversalAnomalyProperty me)
		{
			if ( (me.Type & AnomalyPropertyType.SUBGRAPH) == AnomalyPropertyType.SUBGRAPH )
			{
				int? startPoint = null;
				if ( me.StartPoints.Count != 0 )
				{
					startPoint = me.StartPoints[UnityEngine.Random.Range(0, me.StartPoints.Count)];
				}
				Randomize (me.SubgraphNum, false, startPoint);
			}
			else
			{
				ApplyProperties.Add (addMe);
			}
		}

	}
}
