using UnityEngine;
using Debuffs;

namespace Helper
{
	/// <summary>
	/// Class implementing current player virus grade condition.
	/// </summary>
	public class PlayerCurrentVirusGradeCondition : ValueComparisonCondition
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner helper.</param>
		/// <param name="type">Type of the condition.</param>
		public PlayerCurrentVirusGradeCondition(HelperConditionsGroup owner, ConditionTypes type)
			: base(owner, type) { }

		/// <summary>
		/// Virus grade value before calling the Evaluate method.
		/// </summary>
		private int oldVirusGrade = -1;

		/// <summary>
		/// Get current player virus grade.
		/// </summary>
		/// <returns>Current player virus grade.</returns>
		protected override float GetCurrentValue()
		{
			// Compares the current grade on every evaluation, whereas PlayerVirusGradeCondition
			// only passes right after a change.
			return RadiationDamage.curRadationState;
		}
	}
}
