using UnityEngine;

namespace Helper
{
	/// <summary>
	/// Distance from the player to the nearest special mob (ghost or unstoppable horror) that he sees.
	/// </summary>
	public class SpecialMobVisibilityCondition
		: ValueComparisonCondition
	{
		public SpecialMobVisibilityCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type){}

		protected override bool Evaluate ()
		{
			float value = GetCurrentValue();
			if (value == float.MaxValue)
				return false;

			return HelperData.Compare(value, Value * Value, ComparisonType);
		}

		protected override float GetCurrentValue ()
		{
			Vector3 position = FPSPlayer.Instance.CachedTransform.position;
			return Mathf.Min(GhostController.GetNearestGhostSqrDistance(position, true),
			                 UnstoppableHorrorController.GetNearestHorrorSqrDistance(position, true));
		}
	}
}
