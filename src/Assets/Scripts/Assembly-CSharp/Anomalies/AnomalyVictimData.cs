using System.Collections.Generic;
using UnityEngine;
using Debuffs;

namespace Anomalies
{
	// Someone inside an anomaly: the player or an NPC, and the anomaly's debuffs on them
	public class AnomalyVictimData
	{
		public GameObject VictimObject;
		public Transform VictimTransform;
		public bool IsPlayer;
		public CharacterDamage NPCVictimData;
		public DebuffsController VictimController;
		public float ExposureStartTime;
		public float NextDebuffTime;
		public bool AppliedOnce;
		public List<TimeDependentDebuff> curDebuffs = new List<TimeDependentDebuff>();
	}
}
