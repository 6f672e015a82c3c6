using UnityEngine;

namespace Helper
{
	/// <summary>
	/// Class holding helper's data.
	/// </summary>
	public static class HelperData
	{
		/// <summary>
		/// Common constant to handle games objects by category.
		/// </summary>
		public const int AnyID = -1;

		/// <summary>
		/// Constant to show categortized combo boxes in editor.
		/// </summary>
		public const string AnyIDValue = "- ANY -";
		
		/// <summary>
		/// String to name comparison types in editor.
		/// </summary>
		public static string[] ComparisonTypesStrings = new string[] { "<", "<=", "=", ">", ">=" };

		/// <summary>
		/// Comparison method to compare two bool values.
		/// </summary>
		/// <param name="bFirstResult">First value.</param>
		/// <param name="bSecondResult">Second value</param>
		/// <param name="operation">Operation to use.</param>
		/// <returns>Result of comparison.</returns>
		public static bool Compare(bool bFirstResult, bool bSecondResult, Operations operation)
		{
            // An operation other than AND, OR or XOR matches no case and yields false.
            bool condition = false;

			switch (operation)
			{
				case Operations.AND: condition = (bFirstResult && bSecondResult); break;
				case Operations.OR: condition = (bFirstResult || bSecondResult); break;
				case Operations.XOR: condition = (bFirstResult ^ bSecondResult); break;
			}

			return condition;
		}
		
		/// <summary>
		/// Comparison method to compare two float values.
		/// </summary>
		/// <param name="firstValue">First value.</param>
		/// <param name="secondValue">Second value</param>
		/// <param name="comparisonType">If firstValue should be less, more, etc. to secondValue.</param>
		/// <returns>Result of comparison.</returns>
		public static bool Compare(float firstValue, float secondValue, ComparisonTypes comparisonType)
		{
			bool condition = false;

			// Floats are compared exactly, so EQUALS fails for values that differ only by
			// rounding, such as a computed 2.9999998 against 3. A comparison type outside the five
			// cases yields false.
			switch (comparisonType)
			{
				case ComparisonTypes.EQUALS: condition = (firstValue == secondValue); break;
				case ComparisonTypes.LESS: condition = (firstValue < secondValue); break;
				case ComparisonTypes.LESS_OR_EQUAL: condition = (firstValue <= secondValue); break;
				case ComparisonTypes.MORE: condition = (firstValue > secondValue); break;
				case ComparisonTypes.MORE_OR_EQUAL: condition = (firstValue >= secondValue); break;
			}

			return condition;
		}
	}
}
