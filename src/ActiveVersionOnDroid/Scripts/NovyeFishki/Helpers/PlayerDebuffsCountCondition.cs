using System.IO;
using UnityEngine;
using Debuffs;

namespace Helper
{
	/// <summary>
	/// Class implementing player debuffs count condition.
	/// </summary>
	public class PlayerDebuffsCountCondition : ValueComparisonCondition
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner helper.</param>
		/// <param name="type">Type of the condition.</param>
		public PlayerDebuffsCountCondition(HelperConditionsGroup owner, ConditionTypes type)
			: base(owner, type) { }

		/// <summary>
		/// Is debuff a buff.
		/// </summary>
		public bool IsBuff = false;

		/// <summary>
		/// Debuff type.
		/// </summary>
		public DebuffType DebuffType = DebuffType.ACCURACYDOWN;

		/// <summary>
		/// Damage type.
		/// </summary>
		public DamageType Damage = DamageType.BIO;

		/// <summary>
		/// Get current count of player's debuffs.
		/// </summary>
		/// <returns>Current count of player's debuffs.</returns>
		protected override float GetCurrentValue()
		{
			// Damage is used only when DebuffType is DAMAGE. IsBuff selects whether buffs or
			// debuffs are counted.
			if (DebuffType == DebuffType.DAMAGE)
				return GameClient.player.PlayerData.myDebuffsController.GetDamageDebuffsCount(Damage, IsBuff);
			else
				return GameClient.player.PlayerData.myDebuffsController.GetDebuffsCount(DebuffType, IsBuff);
		}

		/// <summary>
		/// Clone the condition.
		/// </summary>
		/// <param name="newCondition">Condition settings for the new condition.</param>
		protected override void cloneCondition(Condition newCondition)
		{
			base.cloneCondition(newCondition);
			var temp = (PlayerDebuffsCountCondition)newCondition;
			temp.DebuffType = DebuffType;
			temp.Damage = Damage;
			temp.IsBuff = IsBuff;
		}

		/// <summary>
		/// Save condition data to binary writer.
		/// </summary>
		/// <param name="writer">BinaryWriter instance.</param>
		public override void Save(BinaryWriter writer)
		{
			base.Save(writer);
			// Damage is written only for DAMAGE, so the record length depends on DebuffType. Load
			// must branch on the same test in the same order.
			writer.Write((int)DebuffType);
			if (DebuffType == DebuffType.DAMAGE)
				writer.Write((int)Damage);
			writer.Write(IsBuff);
		}

		/// <summary>
		/// Load condition data from binary reader.
		/// </summary>
		/// <param name="reader">BinaryReader instance.</param>
		public override void Load(BinaryReader reader)
		{
			base.Load(reader);
			DebuffType = (DebuffType)reader.ReadInt32();
			// For any other type, no Damage value is stored, and Damage keeps whatever value it
			// already had.
			if (DebuffType == DebuffType.DAMAGE)
				Damage = (DamageType)reader.ReadInt32();
			IsBuff = reader.ReadBoolean();
		}
	}
}
