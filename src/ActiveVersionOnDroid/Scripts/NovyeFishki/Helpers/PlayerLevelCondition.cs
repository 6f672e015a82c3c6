using UnityEngine;

namespace Helper
{
	/// <summary>
	/// Condition class to handle player's level.
	/// </summary>
	public class PlayerLevelCondition : Helper.ValueComparisonCondition
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner object.</param>
		/// <param name="type">Condition type.</param>
		public PlayerLevelCondition(Helper.HelperConditionsGroup owner, Helper.ConditionTypes type)
			: base(owner, type) { }

		/// <summary>
		/// Get current value to compare - current player's level.
		/// </summary>
		/// <returns>Current player's level.</returns>
		protected override float GetCurrentValue() => GameClient.player.PlayerData.Level;
	}
}
