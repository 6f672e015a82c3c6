using System.IO;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Helper
{
	/// <summary>
	/// Class to handle conditions.
	/// </summary>
	public class HelperConditionsGroup : CachedMonoBehaviour
	{
		/// <summary>
		/// Group owner.
		/// </summary>
		public HelperGroup Owner = null;
		
		/// <summary>
		/// Operation in the group.
		/// </summary>
		public Operations Operation;

		/// <summary>
		/// Conditions list.
		/// </summary>
		public List<Condition> ConditionsList = new List<Condition>();

		/// <summary>
		/// Condition data version.
		/// </summary>
		private byte version = 0;

		/// <summary>
		/// Constructor.
		/// </summary>
		public HelperConditionsGroup() {}

		/// <summary>
		/// Get result of conditions evaluation in the group.
		/// </summary>
		/// <returns>True if group conditions evaluates to true; false otherwise.</returns>
		public bool GetEvaluationResult()
		{
			//Get result for the first condition in the table
			bool firstResult = ConditionsList.Count > 0 && ConditionsList[0].GetEvaluationResult();

			//If this is the single condition in the table, that that's all
			if (ConditionsList.Count < 2)
				return firstResult;

			//Now calculate results for all other conditions and combine each with the accumulated result, then
			//Go to the next condition
			var secondResult = false;
			// Results fold left to right, so A, B, C gives ((A op B) op C). With XOR the group is
			// true only when an odd number of conditions are true. Every condition is evaluated,
			// with no short-circuiting.
			for (var i = 1; i < ConditionsList.Count; i++)
			{
				secondResult = ConditionsList[i].GetEvaluationResult();

				firstResult = HelperData.Compare(firstResult, secondResult, Operation);
			}

			//We are done, return the combined result
			return firstResult;
		}

		/// <summary>
		/// Write condition group data.
		/// </summary>
		/// <param name="writer">BinaryWriter instance.</param>
		public void Save(BinaryWriter writer)
		{
			// Layout is: version byte, operation byte, Int32 count, then for each condition an
			// Int32 type followed by that condition's own data. Load reads the same fields in the
			// same order, so the two methods must change together.
			writer.Write(version);
			writer.Write((byte)Operation);

			writer.Write(ConditionsList.Count);
			for (var i = 0; i < ConditionsList.Count; i++)
			{
				var condition = ConditionsList[i];
				writer.Write((int)condition.Type);
				condition.Save(writer);
			}
		}

		/// <summary>
		/// Load group conditions data.
		/// </summary>
		/// <param name="reader">BinaryReader instance.</param>
		public void Load(BinaryReader reader)
		{
			// Clearing first makes a load replace the current conditions instead of appending to
			// them.
			ConditionsList.Clear();
			var ver = reader.ReadByte();
			Operation = (Operations)reader.ReadByte();
			var count = reader.ReadInt32();
			for (var i = 0; i < count; i++)
			{
				// The type read here picks the class through ConditionsFactory. That class's Load
				// must consume exactly the bytes its Save wrote, or every later condition is
				// misread.
				var type = (ConditionTypes)reader.ReadInt32();
				var newCondition = ConditionsFactory.CreateCondition(this, type);
				newCondition.Load(reader);
				ConditionsList.Add(newCondition);
			}
		}
	}
}
