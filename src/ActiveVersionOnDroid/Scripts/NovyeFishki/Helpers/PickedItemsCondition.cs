namespace Helper
{
	/// <summary>
	/// Condition class to handle picked items by item ID condition.
	/// </summary>
	public class PickedItemsCondition : Helper.ValueComparisonConditionWithID
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner helper.</param>
		/// <param name="type">Type of the condition.</param>
		public PickedItemsCondition(Helper.HelperConditionsGroup owner, Helper.ConditionTypes type)
			: base(owner, type) { }

		/// <summary>
		/// Get item data identifiers.
		/// </summary>
		/// <returns>Item data identifers.</returns>
		protected override IdentifiersBase GetIdentifiers() => ItemIdentifiers.S;

		/// <summary>
		/// Evaluate the condition.
		/// </summary>
		/// <returns>True if picked item is ID from the condition, false otherwise.</returns>
		protected override bool Evaluate()
		{
			// With ID -1 (HelperData.AnyID), Value and ComparisonType are ignored. The result is
			// only whether any item was picked.
			if (ID == -1)
				return GameClient.player.PlayerStatistics.WasAnyItemPicked();
			
			// A specific ID compares that item's picked count against Value.
			return base.Evaluate();
		}

		/// <summary>
		/// Get current value to compare - count of picked items with ID from the condition.
		/// </summary>
		/// <returns>Count of picked items with ID from the condition.</returns>
		protected override float GetCurrentValue() => GameClient.player.PlayerStatistics.GetPickedItemsCount(ID);
	}
}
