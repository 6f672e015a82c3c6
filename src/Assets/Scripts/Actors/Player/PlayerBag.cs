using System.Collections.Generic;
using UnityEngine;

/** The bag holding the inventory the player lost: walking into it gives the items back and completes its RECOVER_INVENTORY task. */
public class PlayerBag : CachedMonoBehaviour
{
	[System.NonSerialized]
	public DroppedItemsStorage DroppedInventory;
	/** Time (realtimeSinceStartup) at which the bag disappears. */
	[System.NonSerialized]
	public float LiquidationTime;

	private void Update()
	{
		if (LiquidationTime > 0f && Time.realtimeSinceStartup >= LiquidationTime)
		{
			Destroy(CachedGameObject);
		}
	}

	private void OnTriggerEnter(Collider col)
	{
		if ((col.gameObject.layer != 11 && col.gameObject.tag != "Player") || DroppedInventory == null)
		{
			return;
		}
		Player player = GameClient.player;
		UI.StartItemsAggregation();
		while (DroppedInventory.ItemsCount > 0)
		{
			Item item = DroppedInventory[0];
			int amount = item.Amount;
			// The item moves into the inventory (and leaves the bag) as its amount is taken
			ItemsStorage.AdditionStatus status = player.Inventory.AddItem(item);
			if (status == ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE)
			{
				PickupObject.ShowNotEnoughSpaceMessage(item);
				break;
			}
			UI.RegisterAggregatedItem(item.ID, status == ItemsStorage.AdditionStatus.ADDED ? amount : amount - item.Amount);
			if (status == ItemsStorage.AdditionStatus.ADDED_PARTIALLY)
			{
				break;
			}
		}
		UI.FinishItemsAggregationAndShowPopupMessages(UI.AggregationMessages.PICKUP);
		FPSPlayer.Instance.OnPickedDroppedItems();
		if (DroppedInventory.ItemsCount > 0)
		{
			return;
		}

		List<TaskData> tasks = new List<TaskData>();
		player.tasksManager.GetTasks(TaskTypes.RECOVER_INVENTORY, BaseTaskData.States.ACTIVE, player.LoadedLocationID, ref tasks);
		for (int i = 0; i < tasks.Count; i++)
		{
			if (tasks[i].UserIndex == DroppedInventory.ServerID)
			{
				tasks[i].State = BaseTaskData.States.COMPLETED;
			}
		}
		Destroy(CachedGameObject);
	}
}
