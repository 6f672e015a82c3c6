/*
 * Holds the catalogue of anomaly properties, loaded the first time S is read. An id used by
 * RandomAnomalyGenerator is an index into PossibleProperties. The binary form is an Int32 count
 * followed by each property's own Save output, and Load reads back the same layout.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Anomalies
{
    public class PossibleAnomalyProperties : ISerializable
    {
        [HideInInspector]
        [SerializeField]
        public List<UniversalAnomalyProperty> PossibleProperties = new List<UniversalAnomalyProperty>();

        public PossibleAnomalyProperties() { }
        private static PossibleAnomalyProperties _S = null;

        public static PossibleAnomalyProperties S
        {
            get
            {
                if (_S == null)
                {
                    _S = new PossibleAnomalyProperties();
                    // LoadData's return value is ignored, so if loading fails, S still returns an
                    // instance, possibly with an empty list.
                    _S.LoadData();
                }
                return _S;
            }
        }

        protected bool LoadData()
        {
            return Useful.LoadUpdatableData("AnomalyProperties", "Data", this, 0);
        }

        public static void Reload()
        {
            // Reloads into the same instance, so code that holds a reference to S sees the new
            // data.
            if (_S == null) { _S = new PossibleAnomalyProperties(); }
            _S.LoadData();
        }

        public void Save(BinaryWriter writer)
        {
            int count = PossibleProperties.Count;
            writer.Write(count);
            for (int i = 0; i < count; i++)
            {
                PossibleProperties[i].Save(writer);
            }
        }

        public void Load(BinaryReader reader)
        {
            // Clearing first means a reload replaces the entries rather than appending to them.
            PossibleProperties.Clear();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                UniversalAnomalyProperty tempProperty = new UniversalAnomalyProperty();
                tempProperty.Load(reader);
                PossibleProperties.Add(tempProperty);
            }
        }
    }
}
