namespace Helper
{
	/// <summary>
	/// Condition class to handle player water depth condition.
	/// </summary>
	public class PlayerWaterDepthCondition : Helper.ValueComparisonCondition
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner helper.</param>
		/// <param name="type">Type of the condition.</param>
		public PlayerWaterDepthCondition(Helper.HelperConditionsGroup owner, Helper.ConditionTypes type)
			: base(owner, type) { }

		/// <summary>
		/// Get current value to compare - player's water depth value.
		/// </summary>
		/// <returns>Player current water depth value.</returns>
		protected override float GetCurrentValue() => FPSPlayer.Instance.WaterDepth;
	}
}
