using UnityEngine;

namespace Helper
{
	/// <summary>
	/// Condition class to handle teleportations count condition.
	/// </summary>
	public class PlayerTeleportationsCount : Helper.ValueComparisonCondition
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner helper.</param>
		/// <param name="type">Type of the condition.</param>
		public PlayerTeleportationsCount(Helper.HelperConditionsGroup owner, Helper.ConditionTypes type)
			: base(owner, type) { }

		/// <summary>
		/// Get current value to compare - count of player teleportations.
		/// </summary>
		/// <returns>Played teleportations count.</returns>
		protected override float GetCurrentValue() => GameClient.player.PlayerStatistics.TotalTeleportationsCount;
	}
}
