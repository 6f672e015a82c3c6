using UnityEngine;
using System.Collections.Generic;

namespace Helper
{
	/// <summary>
	/// Class implementing NPC visibility by the player condition.
	/// </summary>
	public class MobVisibilityCondition : Helper.ValueComparisonConditionWithID
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner helper.</param>
		/// <param name="type">Type of the condition.</param>
		public MobVisibilityCondition(Helper.HelperConditionsGroup owner, Helper.ConditionTypes type)
			: base(owner, type) { }

		/// <summary>
		/// List of bots on the level matching the ID.
		/// </summary>
		private List<CharacterDamage> botsList = null;

		/// <summary>
		/// Get NPC data identifiers.
		/// </summary>
		/// <returns>NPC identfiers list.</returns>
		protected override IdentifiersBase GetIdentifiers() => MobIdentifiers.S;

		/// <summary>
		/// Evaluate the condition.
		/// </summary>
		/// <returns>True if NPC is visible, false otherwise.</returns>
		protected override bool Evaluate()
		{
			// The list is fetched again on every evaluation because GetCurrentValue iterates it. A
			// null or empty list means no bot matches, and the condition fails.
			botsList = CharacterDamage.GetBotsByID(ID);
			if (botsList == null || botsList.Count == 0)
				return false;

			var value = GetCurrentValue();
			// float.MaxValue means no matching bot is both active and visible, so the condition
			// fails whatever the ComparisonType.
			if (value == float.MaxValue)
				return false;
			
			// The current value is a squared distance, so Value is squared to compare like with
			// like. For example, Value 10 tests against 100, with no square root needed.
			return Helper.HelperData.Compare(value, Value * Value, ComparisonType);
		}

		/// <summary>
		/// Get squared distance between player and NPC nearest to him.
		/// </summary>
		/// <returns>Squared distance between player and NPC nearest to him.</returns>
		protected override float GetCurrentValue()
		{
			var min = float.MaxValue;
			for (var i = 0; i < botsList.Count; ++i)
			{
				var entity = botsList[i];
				// Null, inactive and unseen bots are skipped. If all are skipped, the
				// float.MaxValue start value is returned.
				if (entity == null || entity.CachedGameObject.activeInHierarchy == false || entity.IsVisibleByPlayer() == false)
					continue;

				var sqrDistance = (FPSPlayer.Instance.CachedTransform.position - entity.CachedTransform.position).sqrMagnitude;
				if (sqrDistance < min)
					min = sqrDistance;
			}

			return min;
		}
	}
}
