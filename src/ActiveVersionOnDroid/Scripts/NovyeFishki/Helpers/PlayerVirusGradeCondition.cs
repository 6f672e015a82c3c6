using UnityEngine;
using Debuffs;

namespace Helper
{
	/// <summary>
	/// Class implementing player virus grade condition.
	/// </summary>
	public class PlayerVirusGradeCondition : ValueComparisonCondition
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner helper.</param>
		/// <param name="type">Type of the condition.</param>
		public PlayerVirusGradeCondition(HelperConditionsGroup owner, ConditionTypes type)
			: base(owner, type) { }

		/// <summary>
		/// Virus grade value before calling the Evaluate method.
		/// </summary>
		private int oldVirusGrade = -1;

		/// <summary>
		/// Evaluate the condition.
		/// </summary>
		/// <returns>True if player's viral grade has changed, false otherwise.</returns>
		protected override bool Evaluate()
		{
			var newGrade = RadiationDamage.curRadationState;

            // Passes only right after a grade change. The first evaluation, while oldVirusGrade is
            // -1, just records the grade and returns false, as does any call where the grade is
            // unchanged.
            if (newGrade == oldVirusGrade || oldVirusGrade == -1)
			{
				oldVirusGrade = newGrade;
				return false;
			}

			// Storing the new grade before comparing means each change is seen by exactly one
			// evaluation.
			oldVirusGrade = newGrade;
			return base.Evaluate();
		}

		/// <summary>
		/// Get current player virus grade.
		/// </summary>
		/// <returns>Current player virus grade.</returns>
		protected override float GetCurrentValue()
		{
			return RadiationDamage.curRadationState;
		}
	}
}
