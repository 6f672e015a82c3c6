namespace Helper
{
	/// <summary>
	/// Condition class to handle picked weapons condition by weapon ID.
	/// </summary>
	public class PickedWeaponsCondition : Helper.ValueComparisonConditionWithID
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner helper.</param>
		/// <param name="type">Type of the condition.</param>
		public PickedWeaponsCondition(Helper.HelperConditionsGroup owner, Helper.ConditionTypes type)
			: base(owner, type) { }

		/// <summary>
		/// Get item data identifiers.
		/// </summary>
		/// <returns>Item data identifiers.</returns>
		protected override IdentifiersBase GetIdentifiers() => ItemIdentifiers.S;

		/// <summary>
		/// Evaluate the condition.
		/// </summary>
		/// <returns>True if picked weapon ID matches ID from the condition, false otherwise.</returns>
		protected override bool Evaluate()
		{
			// With ID -1, Value and ComparisonType are ignored. The result is only whether any
			// weapon was picked.
			if (ID == -1)
				return GameClient.player.PlayerStatistics.WasAnyWeaponPicked();

			// A specific ID compares that weapon's picked count against Value.
			return base.Evaluate();
		}
		
		/// <summary>
		/// Get current value to compare - count of picked weapons with ID from the condition.
		/// </summary>
		/// <returns>Count of picked weapons with ID from the condition.</returns>
		protected override float GetCurrentValue() => GameClient.player.PlayerStatistics.GetPickedWeaponsCount(ID);
	}
}
