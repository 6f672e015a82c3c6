using UnityEngine;

namespace Helper
{
	/// <summary>
	/// Condition class to handle player's satiation condition.
	/// </summary>
	public class PlayerSatiationCondition : Helper.ValueComparisonCondition
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner helper.</param>
		/// <param name="type">Type of the condition.</param>
		public PlayerSatiationCondition(Helper.HelperConditionsGroup owner, Helper.ConditionTypes type)
			: base(owner, type) { }

		/// <summary>
		/// Get current value to compare - player satiation value.
		/// </summary>
		/// <returns>Player's satiation value.</returns>
		protected override float GetCurrentValue() => GameClient.player.PlayerData.Satiation;
	}
}
