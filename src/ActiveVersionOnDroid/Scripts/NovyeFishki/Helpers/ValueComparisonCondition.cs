using System.IO;
using UnityEngine;

namespace Helper
{
	/// <summary>
	/// Condition class to handle value comparison condition.
	/// </summary>
	public abstract class ValueComparisonCondition : Condition
	{
		/// <summary>
		/// Comparison modes.
		/// </summary>
		public enum Modes
		{
			/// <summary>
			/// Saved as a byte by number, so reordering or inserting members changes how stored
			/// conditions load.
			/// </summary>
			NUMERIC = 0,
			PERCENTS
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner helper.</param>
		/// <param name="type">Type of the condition.</param>
		public ValueComparisonCondition(HelperConditionsGroup owner, ConditionTypes type)
			: base(owner, type) { }

		/// <summary>
		/// Comparison mode.
		/// </summary>
		public Modes Mode = Modes.NUMERIC;

		/// <summary>
		/// Comparison type.
		/// </summary>
		public ComparisonTypes ComparisonType = ComparisonTypes.EQUALS;

		/// <summary>
		/// Value to compare.
		/// </summary>
		public float Value = 0.0f;

		/// <summary>
		/// Check if percents mode is supported.
		/// </summary>
		/// <returns>True if we can calculate numbers in percents, false otherwise.</returns>
		protected virtual bool IsPercentsModeSupported() => false;

		/// <summary>
		/// Maximun required value (to calculate percents).
		/// </summary>
		/// <returns>Maximum required value.</returns>
		protected virtual float GetMaxValue() => 0.0f;

		/// <summary>
		/// Get current value that is estimated.
		/// </summary>
		/// <returns>Current estimated value.</returns>
		protected abstract float GetCurrentValue();

		/// <summary>
		/// Evaluate the condition.
		/// </summary>
		/// <returns>True if condition is evaluated correctly, false otherwise.</returns>
		protected override bool Evaluate()
		{
			//Compare against required percents.
			if (Mode == Modes.PERCENTS)
			{
				var maxValue = GetMaxValue();
				// Both sides are rounded to whole percents. For example, current 45 of max 150
				// gives 30, and Value 29.6 rounds to 30, so EQUALS holds. A max of zero yields 0
				// percent instead of dividing by zero.
				float temp = maxValue != 0.0f ? Mathf.Round(GetCurrentValue() / maxValue * 100.0f) : 0.0f;
				float tempValue = Mathf.Round(Value);
				return HelperData.Compare(temp, tempValue, ComparisonType);
			}

			//Compare default numbers.
			return HelperData.Compare(GetCurrentValue(), Value, ComparisonType);
		}

		/// <summary>
		/// Clone condition data.
		/// </summary>
		/// <param name="newCondition">Data of the new condition.</param>
		protected override void cloneCondition(Condition newCondition)
		{
			base.cloneCondition(newCondition);
			// Subclass overrides call this first and then copy their own fields.
			var temp = (ValueComparisonCondition)newCondition;
			temp.Mode = Mode;
			temp.ComparisonType = ComparisonType;
			temp.Value = Value;
		}

		/// <summary>
		/// Save condition data.
		/// </summary>
		/// <param name="writer">BinaryWriter instance.</param>
		public override void Save(BinaryWriter writer)
		{
			base.Save(writer);
			// After the base data come the mode byte, the comparison byte, and Value as a 4-byte
			// float. Subclass fields follow, and Load mirrors this order.
			writer.Write((byte)Mode);
			writer.Write((byte)ComparisonType);
			writer.Write(Value);
		}

		/// <summary>
		/// Load condition data.
		/// </summary>
		/// <param name="reader">BinaryReader instance.</param>
		public override void Load(BinaryReader reader)
		{
			base.Load(reader);
			Mode = (Modes)reader.ReadByte();
			ComparisonType = (ComparisonTypes)reader.ReadByte();
			Value = reader.ReadSingle();
		}
	}
}
