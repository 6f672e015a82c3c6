using System.IO;

namespace Helper
{
	/// <summary>
	/// Condition to get count of quests taken from the specific quest giver.
	/// </summary>
	public class TakenQuestGiverQuestCountCondition : Helper.ValueComparisonConditionWithID
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner helper.</param>
		/// <param name="type">Type of the condition.</param>
		public TakenQuestGiverQuestCountCondition(Helper.HelperConditionsGroup owner, Helper.ConditionTypes type)
			: base(owner, type) { }
		
		/// <summary>
		/// Flag indicating if primary quests should be counted.
		/// </summary>
		public bool AllowPrimaryQuests = false;

		/// <summary>
		/// Get NPC identifiers.
		/// </summary>
		/// <returns>NPC identifiers list.</returns>
		protected override IdentifiersBase GetIdentifiers() => NPCIdentifiers.S;

		/// <summary>
		/// Clone the condition.
		/// </summary>
		/// <param name="newCondition">Data of the new condition.</param>
		protected override void cloneCondition(Helper.Condition newCondition)
		{
			base.cloneCondition(newCondition);
			var temp = (TakenQuestGiverQuestCountCondition)newCondition;
			temp.AllowPrimaryQuests = AllowPrimaryQuests;
		}

		/// <summary>
		/// Save condition data.
		/// </summary>
		/// <param name="writer">BinaryWriter instance.</param>
		public override void Save(BinaryWriter writer)
		{
			base.Save(writer);
			// Written after the ID and comparison fields; Load reads it at the same position.
			writer.Write(AllowPrimaryQuests);
		}

		/// <summary>
		/// Load condition data.
		/// </summary>
		/// <param name="reader">BinaryReader instance.</param>
		public override void Load(BinaryReader reader)
		{
			base.Load(reader);
			AllowPrimaryQuests = reader.ReadBoolean();
		}

		/// <summary>
		/// Get count of quests taken from the specific quest giver.
		/// </summary>
		/// <returns>Count of quests taken from the specific quest giver.</returns>
		protected override float GetCurrentValue()
		{
			var value = 0;
			foreach (var task in GameClient.player.tasksManager.QuestTasks)
			{
				// Primary quests are skipped unless AllowPrimaryQuests is set.
				if (AllowPrimaryQuests == false && task.IsPrimaryQuest == true)
					continue;

				var descriptor = QuestTasksSettings.S.GetQuestDescriptor(task.ID);
				// Tasks without a descriptor are never counted.
				if (descriptor != null)
				{
					// ID -1 counts every non-primary quest. A specific ID counts quests from that
					// giver, including primary ones when they are allowed.
					if (descriptor.QuestGiverID == ID || (ID == -1 && task.IsPrimaryQuest == false))
						value++;
				}
			}

			return value;
		}
	}
}
