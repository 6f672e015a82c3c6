using UnityEngine;

namespace Helper
{
	/// <summary>
	/// Condition class to handle player's morale level.
	/// </summary>
	public class PlayerMoraleCondition : Helper.ValueComparisonCondition
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner helper.</param>
		/// <param name="type">Type of the condition.</param>
		public PlayerMoraleCondition(Helper.HelperConditionsGroup owner, Helper.ConditionTypes type)
			: base(owner, type) { }

		/// <summary>
		/// Get current value to compare - player morale value.
		/// </summary>
		/// <returns>Player's morale value.</returns>
		protected override float GetCurrentValue() => GameClient.player.PlayerData.Morale;
	}
}
