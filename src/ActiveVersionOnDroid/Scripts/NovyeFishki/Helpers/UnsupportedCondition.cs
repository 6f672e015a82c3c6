using UnityEngine;

namespace Helper
{
	/// <summary>
	/// Condition class to handle unsupported conditions.
	/// </summary>
	public class UnsupportedCondition : Condition
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner helper.</param>
		/// <param name="type">Type of the condition.</param>
		public UnsupportedCondition(HelperConditionsGroup owner, ConditionTypes type)
			: base(owner, type) { }
	}
}
