using System.IO;
using UnityEngine;

namespace Helper
{
	/// <summary>
	/// Condition class to handle picked items by item type condition.
	/// </summary>
	public class PickedItemTypesCondition : Helper.ValueComparisonCondition
	{
		/// <summary>
		/// Type of the item.
		/// </summary>
		public Item.Types ItemType = Item.Types.UNKNOWN;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner helper.</param>
		/// <param name="type">Type of the condition.</param>
		public PickedItemTypesCondition(Helper.HelperConditionsGroup owner, Helper.ConditionTypes type)
			: base(owner, type) { }

		/// <summary>
		/// Clone the condition.
		/// </summary>
		/// <param name="newCondition">Data of the new condition.</param>
		protected override void cloneCondition(Helper.Condition newCondition)
		{
			base.cloneCondition(newCondition);
			var temp = (PickedItemTypesCondition)newCondition;
			temp.ItemType = ItemType;
		}

		/// <summary>
		/// Get count of picked items of the type.
		/// </summary>
		/// <returns>Count of picked items of the type.</returns>
		protected override float GetCurrentValue()
		{
			// Sums Amount over every stack of the type, so stacks of 3 and 4 give 7. A null list
			// counts as 0.
			var list = GameClient.player.Inventory.GetItemsByType(ItemType);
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
		/// Save condition data.
		/// </summary>
		/// <param name="writer">BinaryWriter instance.</param>
		public override void Save(BinaryWriter writer)
		{
			base.Save(writer);
			// ItemType is stored as a single byte, so only enum values 0 to 255 survive a save and
			// load.
			writer.Write((byte)ItemType);
		}

		/// <summary>
		/// Load condition data.
		/// </summary>
		/// <param name="reader">BinaryReader instance.</param>
		public override void Load(BinaryReader reader)
		{
			base.Load(reader);
			ItemType = (Item.Types)reader.ReadByte();
		}
	}
}
