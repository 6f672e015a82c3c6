using UnityEngine;

// The flashlight in the player's hands: while it is out, its item's durability (the battery) goes by the second, skipped time included.
// Torchlight and TreasureDetector, spent the same way, derive from it.
public class Flashlight : MonoBehaviour
{
	public static Flashlight Instance { get; private set; }

	protected virtual void OnEnable()
	{
		Instance = this;
	}

	protected virtual void OnDisable()
	{
		if (Instance == this)
			Instance = null;
	}

	private void Update()
	{
		spend(Time.deltaTime);
	}

	public void OnTimeSkipped(float realSeconds)
	{
		spend(realSeconds);
	}

	private void spend(float seconds)
	{
		WeaponItem item = GameClient.player.InventorySlots.GetWeapon(GameClient.player.InventorySlots.GetWeaponIndex());
		if (item != null && item.SpecialEffectDurabilityCost > 0f)
			item.LowerDurability(item.SpecialEffectDurabilityCost * seconds);
	}
}
