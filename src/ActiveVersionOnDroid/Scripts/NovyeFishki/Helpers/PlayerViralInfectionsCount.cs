using UnityEngine;

namespace Helper
{
	/// <summary>
	/// Condition class to handle viral infections count condition.
	/// </summary>
	public class PlayerViralInfectionsCount : Helper.ValueComparisonCondition
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner helper.</param>
		/// <param name="type">Type of the condition.</param>
		public PlayerViralInfectionsCount(Helper.HelperConditionsGroup owner, Helper.ConditionTypes type)
			: base(owner, type) { }

		/// <summary>
		/// Get current value to compare - count of player virus infections.
		/// </summary>
		/// <returns>Played virus infections count.</returns>
		protected override float GetCurrentValue() => GameClient.player.PlayerStatistics.TotalViralInfectionsCount;
	}
}
