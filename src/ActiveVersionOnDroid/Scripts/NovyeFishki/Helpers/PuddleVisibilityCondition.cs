using System.IO;
using UnityEngine;

namespace Helper
{
	/// <summary>
	/// Class implementing puddle visibility condition.
	/// </summary>
	public class PuddleVisibilityCondition : Helper.ValueComparisonCondition
	{
		/// <summary>
		/// Type of the zone puddle is bound to.
		/// </summary>
		public WaterFreeZoneTrigger.ZoneTypes ZoneType;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner helper.</param>
		/// <param name="type">Type of the condition.</param>
		public PuddleVisibilityCondition(Helper.HelperConditionsGroup owner, Helper.ConditionTypes type)
			: base(owner, type) { }

		/// <summary>
		/// Evaluate the condition.
		/// </summary>
		/// <returns>True if puddle is visible, false otherwise.</returns>
		protected override bool Evaluate()
		{
			var value = GetCurrentValue();
			// float.MaxValue from the puddle query is treated as no result, and the condition
			// fails whatever the comparison.
			if (value == float.MaxValue)
				return false;

			// The query returns a squared distance, so Value is squared too. For example, Value 3
			// tests against 9.
			return Helper.HelperData.Compare(value, Value * Value, ComparisonType);
		}

		/// <summary>
		/// Get squared distance to nearest puddle instance.
		/// </summary>
		/// <returns>Squared distance to nearest puddle instance.</returns>
		protected override float GetCurrentValue() => WaterFreeZoneTrigger.GetNearestPuddleSqrDistance(FPSPlayer.Instance.CachedTransform.position, ZoneType);

		/// <summary>
		/// Clone the condition.
		/// </summary>
		/// <param name="newCondition">Data of the new condition.</param>
		protected override void cloneCondition(Helper.Condition newCondition)
		{
			base.cloneCondition(newCondition);
			// Only settings are copied. The clone queries puddles itself on evaluation.
			var temp = (PuddleVisibilityCondition)newCondition;
			temp.ZoneType = ZoneType;
		}

		/// <summary>
		/// Save condition data to binary writer.
		/// </summary>
		/// <param name="writer">BinaryWriter instance.</param>
		public override void Save(BinaryWriter writer)
		{
			base.Save(writer);
			// ZoneType is stored as one byte, so only enum values 0 to 255 survive a save and
			// load.
			writer.Write((byte)ZoneType);
		}

		/// <summary>
		/// Load condition data from binary reader.
		/// </summary>
		/// <param name="reader">BinaryReader instance.</param>
		public override void Load(BinaryReader reader)
		{
			base.Load(reader);
			ZoneType = (WaterFreeZoneTrigger.ZoneTypes)reader.ReadByte();
		}
	}
}
