namespace Helper
{
	/// <summary>
	/// Condition class to handle situation when player has no taken contracts at notice boards.
	/// </summary>
	public class NoNoticeBoardContractsCondition : Helper.Condition
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner helper.</param>
		/// <param name="type">Type of the condition.</param>
		public NoNoticeBoardContractsCondition(Helper.HelperConditionsGroup owner, Helper.ConditionTypes type)
			: base(owner, type) { }

		/// <summary>
		/// Evaluate the condition.
		/// </summary>
		/// <returns>True if player has no taken contracts at notice boards, false otherwise.</returns>
		protected override bool Evaluate()
		{
			var result = QuestGiver.NoNoticeBoardQuests;
			// The flag is consumed when read. Only the first evaluation after it is set returns
			// true.
			QuestGiver.NoNoticeBoardQuests = false;
			
			return result;
		}
	}
}
