using System.IO;

namespace Helper
{
	/// <summary>
	/// Condition class to handle task completion condition.
	/// </summary>
	public class TaskCompletionCondition : Helper.ValueComparisonCondition
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner helper.</param>
		/// <param name="type">Type of the condition.</param>
		public TaskCompletionCondition(Helper.HelperConditionsGroup owner, Helper.ConditionTypes type)
			: base(owner, type) { }

		/// <summary>
		/// Type of the task.
		/// </summary>
		public TaskTypes TaskType;
		
		/// <summary>
		/// Name of the location.
		/// </summary>
		public string LocationName = string.Empty;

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
			// The location is resolved by name and cached once found. If the name is not found,
			// locationID stays -1, the lookup repeats next time, and -1 is passed on to
			// GetTasksCount.
			if (locationID == -1)
			{
				var data = LocationsManager.S.FindLocationData(LocationName);
				if (data != null)
					locationID = data.ID;
			}

			return base.Evaluate();
		}

		/// <summary>
		/// Get count of completed tasks by player for the specific location.
		/// </summary>
		/// <returns>Count of completed tasks.</returns>
		protected override float GetCurrentValue() => GameClient.player.tasksManager.GetTasksCount(TaskType, locationID, BaseTaskData.States.COMPLETED);

		/// <summary>
		/// Clone the condition.
		/// </summary>
		/// <param name="newCondition">Data of the new condition.</param>
		protected override void cloneCondition(Helper.Condition newCondition)
		{
			base.cloneCondition(newCondition);
			// locationID is not copied, so the clone resolves it from LocationName.
			var temp = (TaskCompletionCondition)newCondition;
			temp.LocationName = LocationName;
			temp.TaskType = TaskType;
		}

		/// <summary>
		/// Save condition data.
		/// </summary>
		/// <param name="writer">BinaryWriter instance.</param>
		public override void Save(BinaryWriter writer)
		{
			base.Save(writer);
			// Order after the base data is location name, then task type byte. Load reads in the
			// same order.
			writer.Write(LocationName);
			writer.Write((byte)TaskType);
		}

		/// <summary>
		/// Load condition data.
		/// </summary>
		/// <param name="reader">BinaryReader instance.</param>
		public override void Load(BinaryReader reader)
		{
			base.Load(reader);
			LocationName = reader.ReadString();
			TaskType = (TaskTypes)reader.ReadByte();
		}
	}
}
