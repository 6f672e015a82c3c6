using System.IO;
using UnityEngine;

namespace Helper
{
	/// <summary>
	/// Count of player's ammo condition.
	/// </summary>
	public class PlayerAmmoCondition : Helper.ValueComparisonCondition
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner helper group.</param>
		/// <param name="type">Condition type.</param>
		public PlayerAmmoCondition(Helper.HelperConditionsGroup owner, Helper.ConditionTypes type)
			: base(owner, type) { }

		/// <summary>
		/// Weapon type, to which ammo relates.
		/// </summary>
		public WeaponItem.Types WeaponType;

		/// <summary>
		/// Called when base condition settings are cloned by base class.
		/// </summary>
		/// <param name="newCondition">Condition newly created by this instance.</param>
		protected override void cloneCondition(Helper.Condition newCondition)
		{
			base.cloneCondition(newCondition);
			var temp = (PlayerAmmoCondition)newCondition;
			temp.WeaponType = WeaponType;
		}

		/// <summary>
		/// Evaluate condition.
		/// </summary>
		/// <returns>True if condition is evaluated ok, false otherwise.</returns>
		protected override bool Evaluate()
		{
			// If no weapon type set for the condition, then we have to
			// find at least one ammo box for any weapon.
			if (WeaponType == default(WeaponItem.Types))
			{
				// In this branch Value and ComparisonType are ignored. Any ammo stack with a
				// positive amount makes the condition true.
				var values = GameClient.player.Inventory.GetItemsByType(Item.Types.AMMO);
				for (var i = 0; i < values.Count; i++)
				{
					var item = values[i];
					if (item.Amount > 0)
						return true;
				}

				return false;
			}

			return base.Evaluate();
		}

		/// <summary>
		/// Count of player's ammo corresponded to the weapon type.
		/// </summary>
		/// <returns>Count of player's ammo corresponded to the weapon type.</returns>
		protected override float GetCurrentValue()
		{
			// Only ammo for the chosen weapon type is counted, summed over stacks. For example,
			// stacks of 30 and 12 give 42.
			var list = GameClient.player.Inventory.GetItems(Item.Types.AMMO, (int)WeaponType);

			var count = 0;
			if (list != null)
			{
				for (var i = 0; i < list.Count; i++)
				{
					var item = list[i];
					count += item.Amount;
				}
			}

			return count;
		}

		/// <summary>
		/// Write condition settings to the level file.
		/// </summary>
		/// <param name="writer">Helper data writer.</param>
		public override void Save(BinaryWriter writer)
		{
			base.Save(writer);
			// WeaponType is stored as one byte, so only enum values 0 to 255 survive a save and
			// load.
			writer.Write((byte)WeaponType);
		}

		/// <summary>
		/// Read condition settings from the level file.
		/// </summary>
		/// <param name="reader">Helper data reader.</param>
		public override void Load(BinaryReader reader)
		{
			base.Load(reader);
			WeaponType = (WeaponItem.Types)reader.ReadByte();
		}
	}
}
