/*
 * Keeps a list of template debuffs and the damage source that is stamped onto every copy made from
 * them. ApplyDebuffs rolls each direct-hit template's chance and applies a clone to the target.
 * ProcessExplosion clones the area and sound types and applies them to the local player. The
 * templates are never applied themselves. The file format is a version, a count, then an index and
 * the debuff for each entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Debuffs {
	public class IndependentDebuffsManager {
		
		private const int _version_ = 1;

		private GameObject sourceObj;
		
		public List<BaseDebuff> DebuffsList = new List<BaseDebuff>();

		private DebuffSource source = DebuffSource.INDEPENDENT;
		
		private DeathReason DRSource = DeathReason.UNKNOWN;
		
		public IndependentDebuffsManager Clone() {
			var nMan = new IndependentDebuffsManager();
			for (int i = 0; i < DebuffsList.Count; i++) {
				nMan.DebuffsList.Add(DebuffsList[i].Clone());
			}
			return nMan;
		}
		
		/// <summary>
		/// Returns the first match. A RESISTANCE match also needs ResistType equal to dam. num is
		/// written only on a match, and on null it keeps its old value.
		/// </summary>
		public BaseDebuff FindDebuffByType(DebuffType type, DamageType dam, ref int num) {
			for (int i = 0; i < DebuffsList.Count; i++) {
				if (DebuffsList[i].type == type) {
					if ((type != DebuffType.RESISTANCE) ||
					    (((ResistanceDownDebuff)DebuffsList[i]).ResistType == dam)) {
						num = i;
						return DebuffsList[i];
					}
				}
			}
			return null;
		}

		public void SetDamageSource(DebuffSource source, DeathReason DRSource, GameObject sourceObj = null) {
			this.source = source;
			this.sourceObj = sourceObj;
			this.DRSource = DRSource;
		}

		public void ChangeTypeAtPosition(int position, DebuffType type) {
			if (DebuffsList[position].type != type) {
				DebuffsList[position] = DebuffsFactory.GetDebuffByType(type);
			}
		}
		
		public void SaveToFile(BinaryWriter writer) {
			int len = DebuffsList.Count;
			writer.Write(_version_);
			writer.Write(len);
			for (int i = 0; i < len; i++) {
				// Each index is written ahead of its debuff so LoadFromFile can check the order.
				writer.Write(i);
				BaseDebuff.SaveDebuffToFile(DebuffsList[i], writer);
			}
		}

		public void LoadFromFile(BinaryReader reader) {
			DebuffsList.Clear();
			int version = reader.ReadInt32();
			int len = reader.ReadInt32();
			for (int i = 0; i < len; i++) {
				int num = reader.ReadInt32();
				if (i != num) {
					// A mismatch is only logged and loading goes on.
					Debug.LogError("Failed to load debuffs and now all the inventory is failed");
				}
				DebuffsList.Add(BaseDebuff.LoadDebuffFromFile(reader));
			}
		}
		
		public void UpgradeSkill(int num, float amount) {
			if (!DebuffsList[num].isBuff) {
				// Example: a debuff upgraded by 20 gets factor 1 - 0.2 = 0.8, and a buff upgraded
				// by 20 gets 1.2.
				amount = -amount;
			}
			amount = 1 + (amount / 100);
			DebuffsList[num].UpgradeDebuff(amount);
		}

		public void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList) {
			for (int i = 0; i < DebuffsList.Count; i++) {
				DebuffsList[i].GetCharacteristics(ref characteristicsList);
			}
		}

		public bool CheckIfIsNeeded(DebuffsController controller) {
			for (int i = 0; i < DebuffsList.Count; i++) {
				if (controller.CheckIfNeeded(DebuffsList[i])) {
					return true;
				}
			}
			return false;
		}
		
		public List<BaseDebuff> ApplyDebuffs(ISupportDebuffs target) {
			var ret = new List<BaseDebuff>();
			for (int i = 0; i < DebuffsList.Count; i++) {
				BaseDebuff bd = DebuffsList[i];
				if (bd.type == DebuffType.NONE) continue;
				if (bd.type == DebuffType.NOTYETIMPLEMENTED) continue;
				if (bd.type == DebuffType.DOTAOE) continue;
				if (bd.type == DebuffType.AOE) continue;
				if (bd.type == DebuffType.LOUDSOUND) continue;
				float t = Mathf.Clamp01(bd.Probability);
				// Bleed chance grows as HP falls: 0.3 at 50 of 100 HP becomes 0.6, and at 20 HP it
				// becomes 1.5, which always hits.
				if (bd.type == DebuffType.BLEED) t = t * target.MaxHP / target.HP;
				// A chance of 1 or more skips the random roll.
				if ((t >= 1) || (Random.value <= t)) {
					// The template is cloned so its own state stays unchanged; the clone carries
					// the source info.
					var nd = bd.Clone();
					nd.source = source;
					nd.sourceObj = sourceObj;
					nd.DRSource = DRSource;
					target.ApplyDebuff(nd);
					ret.Add(nd);
				}
			}
			return ret;
		}

		public void ProcessExplosion(GameObject owner, GameObject noTouch) {
			for (int i = 0; i < DebuffsList.Count; i++) {
				BaseDebuff bd = DebuffsList[i];
				// Only the area and loud-sound types are handled here. ApplyDebuffs skips exactly
				// these.
				if (bd.type != DebuffType.DOTAOE && bd.type != DebuffType.AOE && bd.type != DebuffType.LOUDSOUND) continue;
				BaseDebuff debuf = bd.Clone();
				debuf.source = DebuffSource.GAMEOBJECT;
				debuf.sourceObj = owner;
				debuf.DRSource = DeathReason.ANOMALY;
				if (debuf.type == DebuffType.DOTAOE || debuf.type == DebuffType.AOE) {
					((PeriodicAOEEffect)debuf).AOEOwner = noTouch;
				}
				// Every explosion debuff goes onto the local player's data, whoever the owner is.
				GameClient.player.PlayerData.ApplyDebuff(debuf);	
			}
		}
	}
}
