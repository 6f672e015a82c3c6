using UnityEngine;

namespace Helper
{
	/// <summary>
	/// Condition class to handle player's heath level.
	/// </summary>
	public class PlayerHealthCondition : ValueComparisonCondition
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner helper object.</param>
		/// <param name="type">Condition type.</param>
		public PlayerHealthCondition(HelperConditionsGroup owner, ConditionTypes type)
			: base(owner, type) { }

		/// <summary>
		/// Check if percents mode is supported (we can calculate percents).
		/// </summary>
		/// <returns>True.</returns>
		protected override bool IsPercentsModeSupported() => true;

		/// <summary>
		/// Current player's health.
		/// </summary>
		protected override float GetCurrentValue()
		{
			// In PERCENTS mode this is divided by MaxHealth. For example, 45 hit points out of 150
			// gives 30.
			return FPSPlayer.Instance.hitPoints;
		}

		/// <summary>
		/// Maximum player's health value.
		/// </summary>
		/// <returns>Maximum player's health value.</returns>
		protected override float GetMaxValue() => GameClient.player.PlayerData.MaxHealth;
	}
}
