using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace Helper
{
	/// <summary>
	/// Condition class to handle situation when ObjectVisibilityTrigger becomes visible by the player.
	/// </summary>
	public class ObjectVisibilityTriggerCondition : Helper.ValueComparisonCondition
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner helper.</param>
		/// <param name="type">Type of the condition.</param>
		public ObjectVisibilityTriggerCondition(Helper.HelperConditionsGroup owner, Helper.ConditionTypes type)
			: base(owner, type) { }

		/// <summary>
		/// List of ObjectVisibilityTrigger instances with ObjectVisibilityTriggerID.
		/// </summary>
		private HashSet<ObjectVisibilityTrigger> triggers = null;

		/// <summary>
		/// ID of ObjectVisibilityTrigger object.
		/// </summary>
		public int ObjectVisibilityTriggerID = -1;

		/// <summary>
		/// Evaluate the condition.
		/// </summary>
		/// <returns>True if ObjectVisibilityTrigger is visible by the player, false otherwise.</returns>
		protected override bool Evaluate()
		{
			// A found set is cached for the lifetime of this instance, while a null result is
			// retried on each evaluation. Changing ObjectVisibilityTriggerID after a successful
			// lookup has no effect here.
			if (triggers == null)
				triggers = ObjectVisibilityTrigger.GetTriggersByID(ObjectVisibilityTriggerID);
			if (triggers == null)
				return false;

			var value = GetCurrentValue();
			// float.MaxValue means no trigger in the set is visible, or the set is empty, so the
			// condition fails whatever the comparison.
			if (value == float.MaxValue)
				return false;

			// The current value is a squared distance, so Value is squared too. For example, Value
			// 5 tests against 25.
			return Helper.HelperData.Compare(value, Value * Value, ComparisonType);
		}

		/// <summary>
		/// Get current value for the player - squared distance between the player and ObjectVisibilityTrigger object if it is visible by the player.
		/// </summary>
		/// <returns>Squared distance between the player and ObjectVisibilityTrigger object if it is visible by the player; float.MaxValue otherwise.</returns>
		protected override float GetCurrentValue()
		{
			var min = float.MaxValue;
			foreach (var trigger in triggers)
			{
				// Hidden triggers are skipped, and the nearest visible one decides the distance.
				if (trigger.IsVisibleByPlayer == false)
					continue;

				var sqrDistance = (FPSPlayer.Instance.CachedTransform.position - trigger.CachedTransform.position).sqrMagnitude;
				if (sqrDistance < min)
					min = sqrDistance;
			}

			return min;
		}

		/// <summary>
		/// Clone the condition.
		/// </summary>
		/// <param name="newCondition">Data of the new condition.</param>
		protected override void cloneCondition(Helper.Condition newCondition)
		{
			base.cloneCondition(newCondition);
			// The cached trigger set is not copied, so the clone looks up its own set on its first
			// evaluation.
			var temp = (ObjectVisibilityTriggerCondition)newCondition;
			temp.ObjectVisibilityTriggerID = ObjectVisibilityTriggerID;
		}

		/// <summary>
		/// Save condition data.
		/// </summary>
		/// <param name="writer">BinaryWriter instance.</param>
		public override void Save(BinaryWriter writer)
		{
			base.Save(writer);
			// Written after the base fields; Load must read it at the same position.
			writer.Write(ObjectVisibilityTriggerID);
		}

		/// <summary>
		/// Load condition data.
		/// </summary>
		/// <param name="reader">BinaryReader instance.</param>
		public override void Load(BinaryReader reader)
		{
			base.Load(reader);
			ObjectVisibilityTriggerID = reader.ReadInt32();
		}
	}
}
