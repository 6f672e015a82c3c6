/*
 * Spawns loose prefabs around an anomaly when it starts. Start draws from PrefabsList by weighted
 * chance without replacement, up to PrefabsAmount times. ProcessCreation loads and instantiates
 * each drawn prefab, and RepositionGO drops it at a random point near the anomaly.
 * PrefabDescription is the serialized entry: a version byte, then path, chance and the raycast
 * flag, in that order.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Anomalies
{
	public class PrefabDescription : ISerializable
	{
		protected byte version
		{
			get { return 0; }
		}

		public string path = string.Empty;
		public float chance = 0;
		public bool shouldRaycast = true;

		public void Save(System.IO.BinaryWriter writer)
		{
			writer.Write(version);
			writer.Write(path);
			writer.Write(chance);
			writer.Write(shouldRaycast);
		}
		
		public void Load(System.IO.BinaryReader reader)
		{
			byte ver = reader.ReadByte();
			path = reader.ReadString();
			chance = reader.ReadSingle();
			shouldRaycast = reader.ReadBoolean();
		}
	}

	public class AnomalyPrefabsController : CachedMonoBehaviour
	{
		[HideInInspector]
		public RandomAnomaly myAnomaly;
		public List<PrefabDescription> PrefabsList = new List<PrefabDescription>();
		public AnimationCurve PrefabsPosition = AnimationCurve.Linear(0, 0, 1, 0);
		public int PrefabsAmount = 1;
		
		public void RepositionGO(GameObject go, bool shouldRaycast)
		{
			Transform trans = go.transform;
			//Не хочется писать статиксразу всем возможным префабам.
			trans.parent = G.S.GetObjectParent(go);

			float mySize = myAnomaly.mySize;
			
			// PrefabsPosition maps a uniform roll to a fraction of mySize, so the curve shapes how
			// far out prefabs land; the default flat zero curve puts them all at the centre.
			float distance = PrefabsPosition.Evaluate(UnityEngine.Random.Range(0f, 1f)) * mySize;
			
			Vector3 localPos = (Quaternion.AngleAxis(UnityEngine.Random.Range(-180f, 180f), Vector3.up) * Vector3.forward) * distance;
			
			// Starts 2 units above the chosen point; if the downward ray hits nothing, the prefab
			// stays at that height.
			Vector3 sphereCenter = CachedTransform.position + localPos + new Vector3(0f, 2f, 0f);
			
			//Raycast down + some ray hit settings
			LayerMask mask = 5632;
			
			RaycastHit raycastInfo;
			if (Physics.Raycast(sphereCenter, -base.transform.up, out raycastInfo, Mathf.Infinity, mask.value))
			{
				sphereCenter.y = raycastInfo.point.y;
				
				// When shouldRaycast is false, the prefab is lifted a random 0 to mySize above the
				// ground instead of being left on it.
				if(!shouldRaycast)
					sphereCenter.y += UnityEngine.Random.Range(0f, mySize);
			}
			trans.position = sphereCenter;
		}

		public GameObject ProcessCreation(PrefabDescription descr)
		{
			GameObject refObj = Resources.Load<GameObject>(descr.path);
			
			if (refObj == null)
			{
				Debug.LogError("Can't spawn item or monster - prefab "+descr.path+" can't be loaded!");
				return null;
			}

			GameObject g = (GameObject)Instantiate(refObj);
			RepositionGO(g, descr.shouldRaycast);
			return g;
		}

		/// <summary>
		/// Draws are weighted and without replacement, and they consume PrefabsList itself. For
		/// example, with chances 3 and 1 (sum 4), a roll of 0.6 minus 0.75 goes negative and picks
		/// the first entry. The sum then drops to 1, so the next draw always takes the second.
		/// </summary>
		public void Start()
		{
			float chanceSum = 0;
			for(int i=0; i<PrefabsList.Count; i++)
			{
				chanceSum += PrefabsList[i].chance;
			}

			if(chanceSum <= 0)
				return;

			while(PrefabsList.Count != 0 && PrefabsAmount > 0 && chanceSum > 0.01f)
			{
				float randomNumber = UnityEngine.Random.Range(0f, 1f);
				for(int i=0; i<PrefabsList.Count && randomNumber >= 0; i++)
				{
					randomNumber -= PrefabsList[i].chance / chanceSum;
					if(randomNumber < 0)
					{
						// An entry with an empty path still uses up a draw and its chance, but
						// spawns nothing.
						if(PrefabsList[i].path != string.Empty)
						{
							GameObject realPrefab = ProcessCreation(PrefabsList[i]);
						}
						chanceSum -= PrefabsList[i].chance;
						PrefabsList.RemoveAt(i);
						i--;
						PrefabsAmount--;
					}
				}
			}
		}
	}
}
