/*
 * Wraps a packed item carrying a droplist ID in a world pickup. When the inventory reports not
 * enough space, it plays fullSound at 0.75 volume. Otherwise it plays the pickup sound and
 * disposes itself if removeOnUse is set.
 */
using UnityEngine;
using Object = UnityEngine.Object;
[AddComponentMenu("Scripts/Pickups/Packed Pickup")]
public class PackedPickup : PickupObject
{
	[SerializeField][HideInInspector]
	public PackedItem ItemDescriptor = ItemsFactory.CreateItem<PackedItem>();
	public bool removeOnUse = true;
	public int DroplistID = -1;
	public AudioClip fullSound;

	protected override void Awake()
	{
		base.Awake();
		ItemDescriptor.Type = Item.Types.PACKED;
		ItemDescriptor.AlwaysStacks = false;
		// The component's DroplistID is copied in Awake, so an item assigned later through
		// SetItemData keeps its own DroplistID.
		ItemDescriptor.DroplistID = DroplistID;
	}

	public override Item GetItemData()
	{
		return ItemDescriptor;
	}

	public override void SetItemData(Item item)
	{
		ItemDescriptor = (PackedItem)item;
	}

	public override void PickUpItem()
	{
		ItemsStorage.AdditionStatus status = onItemPickup(ItemDescriptor.Amount);
		if (status == ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE)
		{
			// With no fullSound assigned, a full inventory is silent and the pickup stays.
			if (fullSound)
			{
				AudioSource.PlayClipAtPoint(fullSound, CachedTransform.position, 0.75f);
			}
		}
		else
		{
			if (FPSPlayer.Instance != null)
			{
				FPSPlayer.Instance.PlayItemPickupSound(CachedTransform.position);
			}
			if (removeOnUse)
			{
				Dispose();
			}
		}
	}
}
