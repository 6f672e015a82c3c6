/*
 * Wraps an openable quest item in a world pickup. On pickup it passes the item's amount to
 * onItemPickup, then plays the pickup sound and removes itself, unless storage reports not enough
 * space.
 */
using UnityEngine;
using Object = UnityEngine.Object;
[AddComponentMenu("Scripts/Pickups/Openable Quest Item Pickup")]
public class OpenableQuestItemPickup : PickupObject
{
	[SerializeField][HideInInspector]
	private OpenableQuestItem ItemDescriptor = ItemsFactory.CreateItem<OpenableQuestItem>();
	protected override void Awake()
	{
		base.Awake();
		// These values are forced in Awake, overriding whatever was serialized on the descriptor.
		ItemDescriptor.Type = Item.Types.OPENABLE_QUEST_ITEM;
		ItemDescriptor.AlwaysStacks = true;
	}

	public override Item GetItemData()
	{
		return ItemDescriptor;
	}

	public override void SetItemData(Item item)
	{
		ItemDescriptor = (OpenableQuestItem)item;
	}

	public override void PickUpItem()
	{
		// Any status other than NOT_ENOUGH_SPACE counts as success, so the pickup stays in the
		// world only when the inventory is full.
		if (onItemPickup(ItemDescriptor.Amount) != ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE)
		{
			if (FPSPlayer.Instance != null)
			{
				FPSPlayer.Instance.PlayItemPickupSound(CachedTransform.position);
			}
			Dispose();
		}
	}
}
