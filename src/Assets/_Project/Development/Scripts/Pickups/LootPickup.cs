/*
 * A loot container that the player opens by walking into its trigger. On the first entry it asks
 * the game client to generate a chest from DropListID, optionally scoped to SpawnZoneID. The chest
 * is then either emptied straight into the player's inventory or shown in ChestWindow. When the
 * window cannot open yet, a flag lets OnTriggerStay retry. Once the chest is empty,
 * LiquidationTime is set TTLAfterPickup seconds ahead, and Update disposes the pickup when that
 * time or the TTL deadline passes, closing any open chest window first.
 */
using UnityEngine;
using System;
using Object = UnityEngine.Object;
[AddComponentMenu("Scripts/Pickups/Loot Pickup")]
public class LootPickup : PickupObject
{
	/// <summary>
	/// A value of 0 means no TTL deadline; otherwise it is a realtimeSinceStartup deadline.
	/// </summary>
	private float destructionTime = 0f;

	public bool PreventDeactivation = false;

	[NonSerialized]
	public int? SpawnZoneID = null;

	private bool bOpenChestWindow = false;

	/// <summary>
	/// Infinity disables timed destruction; Awake and IgnoreTTL both turn it into a destructionTime
	/// of 0.
	/// </summary>
	public float TTL = float.PositiveInfinity;

	public float TTLAfterPickup = 2.0f;

	[HideInInspector][SerializeField]
	public int DropListID = -1;

	/// <summary>
	/// Stays 0 until the chest is emptied; a non-zero value is the real time at which Update
	/// disposes the pickup.
	/// </summary>
	public float LiquidationTime
	{
		get;
		set;
	}

	public ItemsStorage Chest
	{
		get;
		set;
	}

	public override ObjectType ObjType
	{
		get
		{
			return ObjectType.DROPLIST;
		}
	}

	public bool IgnoreTTL
	{
		set
		{
			// True clears the deadline; false restarts it from now, e.g. a TTL of 30 at real time
			// 100 gives a deadline of 130.
			destructionTime = ( value || TTL == float.PositiveInfinity ) ? 0f : (Time.realtimeSinceStartup + TTL);
		}
	}

	public override Item GetItemData()
	{
		return null;
	}

	public override void SetItemData(Item item)
	{
	}

	public override bool CanBeDeactivated()
	{
		return !PreventDeactivation;
	}

	protected void OpenChestWindow()
	{
		// Automatic pickup skips the window. The loop always takes item 0 and ends only as items
		// leave Chest, so each PickUpItem call must remove that item.
		if (Chest != null && GlobalPlayerData.S.Settings.AutomaticLootPickup)
		{
			 UI.StartItemsAggregation();
			while (Chest.ItemsCount > 0)
			{
				Item item  = Chest[0];
				// The amount is read before the item is handed to the player, so the popup and the
				// pickup callback both see the original count.
				int amount = item.Amount;
            	UI.RegisterAggregatedItem(item.ID, amount);
				GameClient.player.PickUpItem(item, Chest.ServerID);
				FPSPlayer.Instance.OnItemPickup(item, amount, false);
			}
			UI.FinishItemsAggregationAndShowPopupMessages(UI.AggregationMessages.PICKUP);
			Chest = null;
			LiquidationTime = Time.realtimeSinceStartup + TTLAfterPickup;
			return;
		}
		else if (Chest == null || Chest.ItemsCount == 0)
		{
			// A missing or empty chest shows a 1.5-second popup and schedules removal immediately.
			HUD.Instance.ShowPopupMessage(Locale.Instance.Get("UI/EmptyChest"), 1.5f, UIColors.Instance.EmptyChestMessageColor);
			Chest = null;
			LiquidationTime = Time.realtimeSinceStartup + TTLAfterPickup;
			return;
		}
		ChestWindow.Chest = Chest;
		// OnClosed is shared through ChestWindow; removal is scheduled only if the player closes
		// the window with the chest empty.
		ChestWindow.OnClosed = delegate
		{
			if (Chest != null && Chest.ItemsCount == 0)
			{
				Chest = null;
				LiquidationTime = Time.realtimeSinceStartup + TTLAfterPickup;
			}
		};
		UIWindowsManager.OpenWindow<ChestWindow>();
	}

	public bool CanContainItem(int id)
	{
		return DropListsManager.S.CheckIfContains(DropListID, id);
	}

	public override void PickUpItem()
	{
		if (FPSPlayer.Instance != null)
		{
			FPSPlayer.Instance.PlayItemPickupSound(CachedTransform.position);
		}
		// A DropListID of -1 means there is no drop list to generate from. A chest is only
		// requested while none is held; the result arrives through the callback, which then opens
		// it.
		if (Chest == null && DropListID != -1)
		{
			if (SpawnZoneID != null)
			{
				GameClient.player.GenerateChest(DropListID, (int)SpawnZoneID, delegate(ItemsStorage chest){
					Chest = chest;
					OpenChestWindow();
				});
			}
			else
			{
				GameClient.player.GenerateChest(DropListID, delegate(ItemsStorage chest){
					Chest = chest;
					OpenChestWindow();
				});
			}
		}
		else if (Chest != null)
		{
			OpenChestWindow();
		}
	}

	private bool canChestWindowBeOpened()
	{
		if (GlobalPlayerData.S.Settings.AutomaticLootPickup)
		{
			return true;
		}
		// The window opens only when no other chest window is open, no window is animating, none
		// of the listed controllers exists and the player is not in battle mode.
		return (UIWindowsManager.GetOpenedWindow<ChestWindow>() == null) && !UIWindowsManager.IsAnimating && (QTEController.Instance == null) && (CraftController.Instance == null) && (PlaceholderPlacementController.Instance == null) && (IngameMenuController.Instance == null) && !FPSPlayer.Instance.IsInBattleMode;
	}

	private void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.layer == 11)
		{
			if (canChestWindowBeOpened())
			{
				PickUpItem();
			}
			else
			{
				// The entry is remembered so that OnTriggerStay can open the chest once the
				// blocking UI clears, as long as the player stays inside.
				bOpenChestWindow = true;
			}
		}
	}

	private void OnTriggerStay(Collider col)
	{
		if (bOpenChestWindow && (col.gameObject.layer == 11) && canChestWindowBeOpened())
		{
			bOpenChestWindow = false;
			PickUpItem();
		}
	}

	private void OnTriggerExit(Collider col)
	{
		if (col.gameObject.layer == 11)
		{
			bOpenChestWindow = false;
            ChestWindow chestWindow = UIWindowsManager.GetOpenedWindow<ChestWindow>();
            if (chestWindow != null)
            {
				// Replaces any earlier OnClosed callback; unlike the one set when the window
				// opens, this one keeps Chest assigned.
				ChestWindow.OnClosed = delegate
				{
					if (Chest != null && Chest.ItemsCount == 0)
					{
						LiquidationTime = Time.realtimeSinceStartup + TTLAfterPickup;
					}
				};
                // A window still animating cannot close now, so the close is requested for later.
                if (UIWindowsManager.IsAnimating)
                {
                	ChestWindow.RequestClosure = true;
                }
                else
                {
                    chestWindow.Close();
                }
            }
		}
	}

	protected override void Awake()
	{
		base.Awake();
		respawnTime = -1f;
		destructionTime = TTL == float.PositiveInfinity ? 0f : (Time.realtimeSinceStartup + TTL);
	}

	protected override void Update()
	{
		// Either deadline disposes the pickup; a value of 0 means that deadline is not set.
		if (( LiquidationTime != 0 && Time.realtimeSinceStartup >= LiquidationTime ) || ( destructionTime != 0 && Time.realtimeSinceStartup >= destructionTime ))
		{
			ChestWindow chestWindow = UIWindowsManager.GetOpenedWindow<ChestWindow>();
			if (chestWindow != null)
			{
				// The callback is cleared first so that closing the window does nothing further
				// for a pickup that is being disposed.
				ChestWindow.OnClosed = null;
				if (UIWindowsManager.IsAnimating)
				{
					ChestWindow.RequestClosure = true;
				}
				else
				{
					chestWindow.Close();
				}
			}
			Dispose();
		}
		if (Time.realtimeSinceStartup >= nextDistanceUpdateTime && !FPSPlayer.Instance.IsDead)
		{
			Vector3 ourPosition = CachedTransform.position;
			// Height differences within half the player collider's height are ignored. For
			// example, with a height of 2 and a gap of 0.8 (at most 1), only the horizontal
			// distance counts.
			if (Mathf.Abs(FPSPlayer.Instance.CachedTransform.position.y - ourPosition.y) <= FPSPlayer.Instance.Collision.bounds.size.y * 0.5f)
			{
				ourPosition.y = FPSPlayer.Instance.CachedTransform.position.y;
			}
			sqrDistanceToPlayer = (ourPosition - FPSPlayer.Instance.CachedTransform.position).sqrMagnitude;
			// The distance is refreshed at most once per DistanceUpdateDelay seconds, not every
			// frame.
			nextDistanceUpdateTime = Time.realtimeSinceStartup + DistanceUpdateDelay;
		}
	}
}
