using System.IO;
using UnityEngine;

namespace Helper
{
	/// <summary>
	/// Condition with ID and value comparison.
	/// </summary>
	public abstract class ValueComparisonConditionWithID : ValueComparisonCondition
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner helper.</param>
		/// <param name="type">Type of the condition.</param>
		public ValueComparisonConditionWithID(HelperConditionsGroup owner, ConditionTypes type)
			: base(owner, type) { }

		/// <summary>
		/// Get game data identifiers.
		/// </summary>
		/// <returns>Game data identifiers.</returns>
		protected abstract IdentifiersBase GetIdentifiers();

		/// <summary>
		/// Identifier to compare.
		/// </summary>
		public int ID = HelperData.AnyID;

		/// <summary>
		/// Clone the condition.
		/// </summary>
		/// <param name="newCondition">Data of the new condition.</param>
		protected override void cloneCondition(Condition newCondition)
		{
			base.cloneCondition(newCondition);
			// The default ID of -1 (HelperData.AnyID) stands for any identifier, and subclasses
			// branch on it.
			var temp = (ValueComparisonConditionWithID)newCondition;
			temp.ID = ID;
		}

		/// <summary>
		/// Save condition data.
		/// </summary>
		/// <param name="writer">BinaryWriter instance.</param>
		public override void Save(BinaryWriter writer)
		{
			base.Save(writer);
			// ID is written after the comparison fields and before any subclass fields. Load reads
			// it at the same position.
			writer.Write(ID);
		}

		/// <summary>
		/// Load condition data.
		/// </summary>
		/// <param name="reader">BinaryReader instance.</param>
		public override void Load(BinaryReader reader)
		{
			base.Load(reader);
			ID = reader.ReadInt32();
		}
	}
}
