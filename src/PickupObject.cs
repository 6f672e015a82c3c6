/*
 * Every pickup adds itself to a shared static list in Awake and leaves it in OnDestroy, and the
 * radar and ID queries scan that list. Each pickup's Update measures its distance to the player at
 * most once per DistanceUpdateDelay. With auto-loot on and the player close enough, Update calls
 * TryToPickItem. TryToPickItem opens an aggregation window for the current frame, so every
 * subclass PickUpItem that reaches onItemPickup adds to one grouped popup, shown at the end of the
 * frame. Dispose hands a pickup with a non-negative respawnTime to a Respawner added on G.S.
 */
using System.Collections;
using UnityEngine;

/** Base of the items lying in the world that the player picks up. */
public abstract class PickupObject : RespawnableObject
{
	/// <summary>
	/// Entries stay from Awake to OnDestroy, so the list can hold inactive or disposed pickups, and
	/// each query filters them itself.
	/// </summary>
	private static BetterList<PickupObject> allPickups = new BetterList<PickupObject>();
	// Pickups picked up in the same frame show their messages together
	private static bool bAggregating;
	/// <summary>
	/// Real time before which ShowNotEnoughSpaceMessage stays silent, so a full inventory does not
	/// show a popup for every attempt.
	/// </summary>
	private static float nextNotEnoughSpaceMessageTime;

	/** Seconds before a picked up object comes back (negative: never). */
	public float respawnTime = -1f;
	public float MinPickupDistance = 1.5f;
	/// <summary>
	/// Seconds between two distance measurements in Update.
	/// </summary>
	public float DistanceUpdateDelay = 0.1f;

	[System.NonSerialized]
	public float nextDistanceUpdateTime;
	[System.NonSerialized]
	public float sqrDistanceToPlayer = float.MaxValue;

	public virtual ObjectType ObjType
	{
		get { return default(ObjectType); }
	}

	public abstract Item GetItemData();

	public abstract void SetItemData(Item item);

	public abstract void PickUpItem();

	public static void GetRadarPickups(float sqrDistance, float divider, Quaternion rot, bool showDisabled, ref BetterList<Vector2> rv)
	{
		// The list is cleared first, so a call made with no player returns an empty list.
		rv.Clear();
		if (FPSPlayer.Instance == null)
			return;
		Vector3 position = FPSPlayer.Instance.CachedTransform.position;
		for (int i = 0; i < allPickups.size; i++)
		{
			PickupObject pickup = allPickups.buffer[i];
			if (!showDisabled && (pickup.IsDisposed || !pickup.CachedGameObject.activeSelf))
				continue;
			Vector3 offset = pickup.CachedTransform.position - position;
			// Height is dropped, so only the ground-plane distance is compared: a pickup 3 to the
			// side and 4 ahead is 5 away at any height.
			offset.y = 0f;
			if (offset.sqrMagnitude > sqrDistance)
				continue;
			// The offset is rotated into the caller's frame, then x and z are scaled down by
			// divider: offset (3,0,4) with identity rot and divider 10 gives (0.3,0.4).
			offset = rot * offset;
			rv.Add(new Vector2(offset.x / divider, offset.z / divider));
		}
	}

	public static BetterList<Transform> GetAllObjectsByID(int id)
	{
		BetterList<Transform> result = new BetterList<Transform>();
		for (int i = 0; i < allPickups.size; i++)
		{
			PickupObject pickup = allPickups.buffer[i];
			Item item = pickup.GetItemData();
			if (!pickup.IsDisposed && item != null && item.ID == id)
				result.Add(pickup.CachedTransform);
		}
		return result;
	}

	public static void ResetAggregationData()
	{
		bAggregating = false;
		nextNotEnoughSpaceMessageTime = 0f;
		UI.StartItemsAggregation();
	}

	public static void ShowNotEnoughSpaceMessage(Item item)
	{
		// Without a HUD, or while the cooldown runs, nothing is shown, and the cooldown restarts
		// only when a message actually appears.
		if (HUD.Instance == null || Time.realtimeSinceStartup < nextNotEnoughSpaceMessageTime)
			return;
		nextNotEnoughSpaceMessageTime = Time.realtimeSinceStartup + GameSettings.S.PickupObjectsNotEnoughSpaceMessageCooldownPeriod;
		HUD.Instance.ShowPopupMessage(Locale.Instance.Get("UI/NotEnoughSpace"), 1.5f, UIColors.Instance.ExpiredItemMessageColor, "Items", item.IconName);
	}

	private static IEnumerator finishAggregation()
	{
		// Waiting for the end of the frame lets every pickup taken in this frame register before
		// the grouped popup is shown.
		yield return new WaitForEndOfFrame();
		if (bAggregating)
		{
			bAggregating = false;
			UI.FinishItemsAggregationAndShowPopupMessages(UI.AggregationMessages.PICKUP);
		}
	}

	public void TryToPickItem()
	{
		if (IsDisposed)
			return;
		// Only the first pickup in a frame starts the aggregation and schedules finishAggregation;
		// later pickups in the same frame only register their amounts.
		if (!bAggregating && FPSPlayer.Instance != null)
		{
			bAggregating = true;
			UI.StartItemsAggregation();
			FPSPlayer.Instance.StartCoroutine(finishAggregation());
		}
		PickUpItem();
	}

	/** Puts amount of this pickup's item into the inventory and reports it. */
	protected ItemsStorage.AdditionStatus onItemPickup(int amount)
	{
		Item item = GetItemData().Clone();
		item.Amount = amount;
		ItemsStorage.AdditionStatus status = GameClient.player.Inventory.AddItem(item);
		if (status == ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE)
		{
			ShowNotEnoughSpaceMessage(item);
			return status;
		}
		// When not everything was added, item.Amount is taken as what AddItem left over: with
		// amount 10 and 4 left, 6 are reported.
		int added = status == ItemsStorage.AdditionStatus.ADDED ? amount : amount - item.Amount;
		// Inside an aggregation window the count joins the grouped popup; outside one, a popup
		// shows at once.
		if (bAggregating)
			UI.RegisterAggregatedItem(item.ID, added);
		else
			UI.ShowPickedItemPopupMessage(item.ID, added);
		if (FPSPlayer.Instance != null)
			FPSPlayer.Instance.OnItemPickup(item, added, false);
		return status;
	}

	public override void Dispose()
	{
		base.Dispose();
		// A negative respawnTime means the object never comes back. Otherwise G.S hosts a
		// Respawner that gets the real time at which to bring this object back.
		if (respawnTime >= 0f && G.S != null)
		{
			Respawner respawner = G.S.gameObject.AddComponent<Respawner>();
			respawner.RespawnObject = this;
			respawner.RespawnTime = Time.realtimeSinceStartup + respawnTime;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		allPickups.Add(this);
	}

	protected virtual void Start()
	{
		nextDistanceUpdateTime = Time.realtimeSinceStartup;
	}

	protected virtual void Update()
	{
		FPSPlayer player = FPSPlayer.Instance;
		if (player == null || player.IsDead || Time.realtimeSinceStartup < nextDistanceUpdateTime)
			return;
		Vector3 position = CachedTransform.position;
		Vector3 playerPosition = player.CachedTransform.position;
		// If the heights differ by no more than half the player's collider height, the gap is
		// ignored. With a collider 2 high, a gap of 0.8 is ignored and a gap of 1.2 is kept.
		if (Mathf.Abs(playerPosition.y - position.y) <= player.Collision.bounds.size.y * 0.5f)
			position.y = playerPosition.y;
		sqrDistanceToPlayer = (position - playerPosition).sqrMagnitude;
		nextDistanceUpdateTime = Time.realtimeSinceStartup + DistanceUpdateDelay;
		// Both sides are squared: with MinPickupDistance 1.5, the pickup is taken at
		// sqrDistanceToPlayer 2.25 or less.
		if (GlobalPlayerData.S.Settings.AutoLootPickup && sqrDistanceToPlayer <= MinPickupDistance * MinPickupDistance)
			TryToPickItem();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		allPickups.Remove(this);
	}
}
