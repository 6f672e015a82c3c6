using System.IO;

namespace Helper
{
	/// <summary>
	/// Condition class to handle tasks count condition.
	/// </summary>
	public class TasksCountCondition : Helper.ValueComparisonCondition
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner helper.</param>
		/// <param name="type">Type of the condition.</param>
		public TasksCountCondition(Helper.HelperConditionsGroup owner, Helper.ConditionTypes type)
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
			// An empty name skips the lookup and keeps locationID at -1. A non-empty name that
			// cannot be found fails the condition, and the lookup is tried again on the next
			// evaluation.
			if(locationID == -1 && LocationName.Length > 0)
			{
				var data = LocationsManager.S.FindLocationData(LocationName);
				if (data != null)
					locationID = data.ID;
				else
					return false;
			}

			return base.Evaluate();
		}

		/// <summary>
		/// Get tasks count for the specific task type and location.
		/// </summary>
		/// <returns>Task count for the specific task type and location.</returns>
		protected override float GetCurrentValue() => GameClient.player.tasksManager.GetTasksCount(TaskType, locationID);
		
		/// <summary>
		/// Clone the condition.
		/// </summary>
		/// <param name="newCondition">Data for the new condition.</param>
		protected override void cloneCondition(Helper.Condition newCondition)
		{
			base.cloneCondition(newCondition);
			// locationID is not copied, so the clone resolves it from LocationName.
			var temp = (TasksCountCondition)newCondition;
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
