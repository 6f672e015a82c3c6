using System.IO;

namespace Helper
{
	/// <summary>
	/// Condition class to handle quest tasks count condition.
	/// </summary>
	public class QuestTasksCountCondition : Helper.ValueComparisonCondition
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner helper.</param>
		/// <param name="type">Type of the condition.</param>
		public QuestTasksCountCondition(Helper.HelperConditionsGroup owner, Helper.ConditionTypes type)
			: base(owner, type) { }

		/// <summary>
		/// State of quest tasks to estimate.
		/// </summary>
		public BaseTaskData.States State;

		/// <summary>
		/// Name of the location.
		/// </summary>
		public string LocationName = string.Empty;
		
		/// <summary>
		/// ID of the quest task.
		/// </summary>
		public int QuestTaskID = -1;

		/// <summary>
		/// ID of the location.
		/// </summary>
		private int locationID = -1;

		/// <summary>
		/// Evaluate the condition.
		/// </summary>
		/// <returns>True if condition evaluated correctly, false otherwise.</returns>
		protected override bool Evaluate()
		{
			// The location is resolved by name once and then cached. An unknown or empty name
			// leaves locationID at -1, so the lookup repeats on each evaluation and every location
			// matches.
			if (locationID == -1)
			{
				var data = LocationsManager.S.FindLocationData(LocationName);
				if (data != null)
					locationID = data.ID;
			}

			return base.Evaluate();
		}

		/// <summary>
		/// Get count of quest tasks for the provided location and state.
		/// </summary>
		/// <returns>Quest tasks count for the provided location and task state.</returns>
		protected override float GetCurrentValue()
		{
			var value = 0;

			// This shortcut counts 1 for a specific task recorded as completed. If the task is not
			// recorded as completed, the scan of taken tasks below still runs.
			if (QuestTaskID >= 0 && State == BaseTaskData.States.COMPLETED && GameClient.player.PlayerData.IsQuestTaskCompleted(QuestTaskID))
				value++;
			else
			{
				foreach (var task in GameClient.player.tasksManager.QuestTasks)
				{
					if (task.IsTaken == true && task.State == State)
					{
						// QuestTaskID -1 matches any task, and locationID -1 matches any location.
						if (QuestTaskID == -1 || task.ID == QuestTaskID)
						{
							if (locationID == -1 || task.TakenLocationID == locationID)
								value++;
						}
					}
				}
			}

			return value;
		}

		protected override void cloneCondition(Helper.Condition newCondition)
		{
			base.cloneCondition(newCondition);
			// locationID is not copied, so the clone resolves it from LocationName on its first
			// evaluation.
			var temp = (QuestTasksCountCondition)newCondition;
			temp.LocationName = LocationName;
			temp.State = State;
			temp.QuestTaskID = QuestTaskID;
		}

		public override void Save(BinaryWriter writer)
		{
			base.Save(writer);
			// Order after the base data is location name, Int32 task ID, then state byte. Load
			// reads in the same order.
			writer.Write(LocationName);
			writer.Write(QuestTaskID);
			writer.Write((byte)State);
		}

		public override void Load(BinaryReader reader)
		{
			base.Load(reader);
			LocationName = reader.ReadString();
			QuestTaskID = reader.ReadInt32();
			State = (BaseTaskData.States)reader.ReadByte();
		}
	}
}
