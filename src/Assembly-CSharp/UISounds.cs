/*
 * Holds the UI audio clips assigned on a prefab asset and exposes them through a static Instance
 * that is loaded on first use.
 */
using UnityEngine;

public class UISounds : MonoBehaviour
{
	public AudioClip ButtonClick;
	public AudioClip ButtonHilight;

	public AudioClip WindowOpening;
	public AudioClip NotificationSound;

	public AudioClip EnteredCorrectCode;
	public AudioClip EnteredIncorrectCode;

	public AudioClip CodeLockedDoorOpeningSound;
	public AudioClip DefaultDoorOpeningSound;
	public AudioClip QuestDoorOpeningSound;
	public AudioClip HouseTrapDoorSound;
	public AudioClip CodeLockedLootBoxOpeningSound;
	public AudioClip LockedLootBoxOpeningSound;
	public AudioClip LootBoxOpeningSound;

	public AudioClip UsedConsumableSound;
	public AudioClip UsedCraftShorcutSound;

	public AudioClip DaySurvivedSound;
	public AudioClip DayEndSound;

	public AudioClip PlayerPanicSound;
	public AudioClip PlayerResurrectionSound;
	public AudioClip FishingRodCasting;
	public AudioClip FishingBite;

	static UISounds instance = null;
	
	public static UISounds Instance
	{
		get
		{
			// Loaded from Resources on first access and cached; if the load returns null, instance
			// stays null and the next access tries again.
			if (instance == null)
			{
				instance = Resources.Load<UISounds>("UI/Global/Sounds");
			}
			
			return instance;
		}
	}
}
