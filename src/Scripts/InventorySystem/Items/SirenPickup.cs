/*
 * Stays an ordinary pickup until Activate sets its activation time. From then on it cannot be
 * picked up, and Update waits out the delay, loops its AudioSource and notifies the AI every
 * AINotificationPeriod seconds. It destroys itself once TTL seconds have passed after activation.
 */
using UnityEngine;

/** A siren put down by the player: after its delay it calls the monsters around until its time runs out. */
public class SirenPickup : PickupObject
{
	[SerializeField]
	[HideInInspector]
	private SirenItem ItemDescriptor = ItemsFactory.CreateItem<SirenItem>();

	public AudioClip fullSound;

	private float activationTime;
	private float liquidationTime;
	private float nextNotificationTime;
	private AudioSource audioSource;

	protected override void Awake()
	{
		base.Awake();
		ItemDescriptor.Type = Item.Types.SIREN;
		audioSource = GetComponent<AudioSource>();
	}

	public override Item GetItemData()
	{
		return ItemDescriptor;
	}

	public override void SetItemData(Item item)
	{
		ItemDescriptor = (SirenItem)item;
	}

	public void Activate(float delay)
	{
		respawnTime = -1f;
		activationTime = Time.time + delay;
		// Example: activated at time 100 with delay 5 and TTL 60, the siren starts at 105 and is
		// destroyed at 165.
		liquidationTime = activationTime + ItemDescriptor.TTL;
		nextNotificationTime = activationTime;
	}

	public override void PickUpItem()
	{
		// A positive activationTime marks a siren that was already activated, so it can no longer
		// be taken back.
		if (activationTime > 0f)
		{
			return;
		}
		ItemsStorage.AdditionStatus status = onItemPickup(ItemDescriptor.Amount);
		if (status == ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE)
		{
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
			Dispose();
		}
	}

	protected override void Update()
	{
		base.Update();
		if (activationTime <= 0f || Time.time < activationTime)
		{
			return;
		}
		if (Time.time >= liquidationTime)
		{
			Destroy(CachedGameObject);
			return;
		}
		if (audioSource != null && !audioSource.isPlaying)
		{
			audioSource.loop = true;
			audioSource.Play();
		}
		if (Time.time >= nextNotificationTime)
		{
			// The first notice goes out as soon as the delay ends, since nextNotificationTime
			// starts equal to activationTime.
			AI.OnHeardSound(new HeardSoundData(ItemDescriptor.SoundRange, CachedTransform.position, ItemDescriptor.SoundMemoryTime, ItemDescriptor.AgressionPoints, true));
			nextNotificationTime = Time.time + ItemDescriptor.AINotificationPeriod;
		}
	}
}
