using System.IO;
using UnityEngine;

namespace Anomalies
{
	// A passive visual effect of an anomaly: a prefab placed at the anomaly (or at each effect attractor near it)
	// and scaled by the anomaly's growth
	public class AnomalyVisualData : ISerializable
	{
		protected byte version
		{
			get { return 0; }
		}

		public string path = string.Empty;
		public bool UseAttractors;
		public AnimationCurve ScaleByGrowth = AnimationCurve.Linear(0f, 1f, 1f, 1f);
		// Height above the anomaly's center, as a share of the anomaly's height
		public float HeightFactor;

		private GameObject instance;

		public AnomalyVisualData CloneMe()
		{
			AnomalyVisualData clone = (AnomalyVisualData)MemberwiseClone();
			clone.instance = null;
			return clone;
		}

		public void Instantiate(Transform parent)
		{
			GameObject prefab = Resources.Load<GameObject>(path);
			if (prefab == null)
			{
				Debug.LogError("Can't create anomaly visual - prefab " + path + " can't be loaded!");
				return;
			}
			instance = (GameObject)Object.Instantiate(prefab);
			instance.transform.parent = parent;
			instance.transform.localPosition = Vector3.zero;
		}

		public void Apply(float growValue, Vector3 scale)
		{
			if (instance == null)
				return;
			instance.SetActive(true);
			instance.transform.localScale = scale * ScaleByGrowth.Evaluate(growValue);
		}

		public void Reposition(float height)
		{
			if (instance != null)
				instance.transform.localPosition = Vector3.up * (height * HeightFactor);
		}

		public void SetInactive()
		{
			if (instance != null)
				instance.SetActive(false);
		}

		public void Save(BinaryWriter writer)
		{
			writer.Write(version);
			writer.Write(path);
			writer.Write(UseAttractors);
			UsefulServer.SerializeCurve(writer, ScaleByGrowth);
			writer.Write(HeightFactor);
		}

		public void Load(BinaryReader reader)
		{
			byte ver = reader.ReadByte();
			path = reader.ReadString();
			UseAttractors = reader.ReadBoolean();
			ScaleByGrowth = UsefulServer.DeSerializeCurve(reader);
			HeightFactor = reader.ReadSingle();
		}
	}
}
