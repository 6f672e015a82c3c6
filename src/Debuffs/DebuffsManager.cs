/*
 * Unity component that keeps a set of debuffs as editable, serialized parameters (Params) and
 * hands all runtime work to an IndependentDebuffsManager (realMe). Awake rebuilds live debuff
 * objects from Params and then empties Params; Save rebuilds Params from the live list. Attacks,
 * explosions, source stamping and binary files all pass straight to realMe.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using Random = UnityEngine.Random;

namespace Debuffs {
	[Serializable]
	public class DebuffsManager : MonoBehaviour {

		private const int _version_ = 1;

		/// <summary>
		/// Filled only by Save; Awake empties it once Load has turned it into live debuffs.
		/// </summary>
		public List<AllDebuffParameters> Params = new List<AllDebuffParameters>();

		public bool IsPlayerWeapon;

		public IndependentDebuffsManager realMe = new IndependentDebuffsManager();
		
		public WeaponItem.Types attackType = WeaponItem.Types.MELEE;
		
		public List<BaseDebuff> DebuffsList {
			get { return realMe.DebuffsList; }
			set { realMe.DebuffsList = value; }
		}

		public void SetDamageSource(DebuffSource source, DeathReason DRSource, GameObject sourceObj ) {
			realMe.SetDamageSource(source, DRSource, sourceObj);
		}
		
		public void Save() {
			Params.Clear();
			for (int i = 0; i < DebuffsList.Count; i++) {
				Params.Add(DebuffsList[i].ToParams(new AllDebuffParameters()));
			}
		}
		public void Load() {
			DebuffsList.Clear();
			for (int i = 0; i < Params.Count; i++) {
				// The factory makes an instance of the stored type, and FromParams then copies in
				// that type's values.
				BaseDebuff nDebuff = DebuffsFactory.GetDebuffByType(Params[i].type);
				nDebuff.FromParams(Params[i]);
				nDebuff.IsCausedByPlayer = IsPlayerWeapon;
				DebuffsList.Add(nDebuff);
			}
		}
		public void SaveToFile(BinaryWriter writer) {
			realMe.SaveToFile(writer);
		}

		public void LoadFromFile(BinaryReader reader) {
			// Binary loading fills the live list directly and does not go through Params.
			Params.Clear();
			realMe.LoadFromFile(reader);
		}

		public void ChangeTypeAtPosition(int position, DebuffType type) {
			if (DebuffsList[position].type != type) {
				// A type change puts in a fresh default debuff and drops the old settings. The
				// same type leaves the entry as it is.
				DebuffsList[position] = DebuffsFactory.GetDebuffByType(type);
			}
		}

		public void Awake() {
			Load();
			Params.Clear();
		}

		public bool CheckIfIsNeeded(DebuffsController controller) {
			return realMe.CheckIfIsNeeded(controller);
		}

		public void ProcessAttack(ISupportDebuffs target) {
			realMe.ApplyDebuffs(target);
		}

		public void ProcessExplosion(GameObject owner, GameObject noTouch) {
			realMe.ProcessExplosion(owner, noTouch);
		}
	}
}
