using System.IO;
using Anomalies;

namespace Helper
{
	/// <summary>
	/// Class implementing RandomAnomaly entering condition.
	/// </summary>
	public class RandomAnomalyEnterCondition : Helper.Condition
	{
		/// <summary>
		/// ID of the RandomAnomaly object.
		/// </summary>
		public int RandomAnomalyID;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner helper.</param>
		/// <param name="type">Type of the condition.</param>
		public RandomAnomalyEnterCondition(Helper.HelperConditionsGroup owner, Helper.ConditionTypes type)
			: base(owner, type) { }

		/// <summary>
		/// Evaluate the condition.
		/// </summary>
		/// <returns>True if any of linked RandomAnomalies was entered, false otherwise.</returns>
		protected override bool Evaluate()
		{
			// True while at least one anomaly with this ID counts as entered. This condition has
			// no Value or comparison to apply.
			return RandomAnomaly.GetEnteredAnomaliesCount(RandomAnomalyID) > 0;
		}

		/// <summary>
		/// Clone the condition.
		/// </summary>
		/// <param name="newCondition">Data for the new condition.</param>
		protected override void cloneCondition(Helper.Condition newCondition)
		{
			base.cloneCondition(newCondition);
			var temp = (RandomAnomalyEnterCondition)newCondition;
			temp.RandomAnomalyID = RandomAnomalyID;
		}

		/// <summary>
		/// Save condition data.
		/// </summary>
		/// <param name="writer">BinaryWriter instance.</param>
		public override void Save(BinaryWriter writer)
		{
			base.Save(writer);
			// Written after the base fields; Load reads it at the same position.
			writer.Write(RandomAnomalyID);
		}

		/// <summary>
		/// Load condition data.
		/// </summary>
		/// <param name="reader">BinaryReader instance.</param>
		public override void Load(BinaryReader reader)
		{
			base.Load(reader);
			RandomAnomalyID = reader.ReadInt32();
		}
	}
}
