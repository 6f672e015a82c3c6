/*
 * An artifact lying in the world, tied by ArtId to its description, that PickUpItem tries to move
 * into the player's inventory.
 */
using UnityEngine;

public class ArtifactPickup : PickupObject
{
	/// <summary>
	/// -1 until SetItemData copies an item's ID; GetItemData looks the artifact up by it.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	public int ArtId = -1;

	public AudioClip fullSound;

	public override Item GetItemData()
	{
		return ArtifactsDescriptions.S.GetItemByID(ArtId);
	}

	public override void SetItemData(Item item)
	{
		ArtId = item.ID;
	}

	// The picked artifact comes into the inventory, and the HUD's message offers to install it (HUD.onNightMessageButtonClick)
	public override void PickUpItem()
	{
		Item artifact = GameClient.player.PickupArtifact(ArtId, delegate(ItemsStorage.AdditionStatus status)
		{
			// With no room, the pickup stays and the message shows; otherwise Dispose removes it.
			if (status == ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE)
			{
				if (fullSound)
				{
					AudioSource.PlayClipAtPoint(fullSound, CachedTransform.position, 0.75f);
				}
				ShowNotEnoughSpaceMessage(GetItemData());
			}
			else
			{
				if (FPSPlayer.Instance != null)
				{
					FPSPlayer.Instance.PlayItemPickupSound(CachedTransform.position);
				}
				Dispose();
			}
		});
		if (artifact != null && HUD.Instance != null)
		{
			HUD.Instance.RegisterItemMessage(artifact);
		}
	}
}
