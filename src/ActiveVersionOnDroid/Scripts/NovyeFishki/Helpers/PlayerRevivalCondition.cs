using UnityEngine;

namespace Helper
{
	/// <summary>
	/// Class implementing player revival condition.
	/// </summary>
	public class PlayerRevivalCondition : Helper.Condition
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner helper.</param>
		/// <param name="type">Type of the condition.</param>
		public PlayerRevivalCondition(Helper.HelperConditionsGroup owner, Helper.ConditionTypes type)
			: base(owner, type) { }
		/// <summary>
		/// Evaluate the condition.
		/// </summary>
		/// <returns>True is player is revived, false otherwise.</returns>
		protected override bool Evaluate() => FPSPlayer.Instance.IsRevived;
	}
}
