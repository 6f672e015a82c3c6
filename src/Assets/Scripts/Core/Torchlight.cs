using UnityEngine;

// The torch in the player's hands: while it is out, its item's durability (the fire) goes by the second, skipped time included.
public class Torchlight : MonoBehaviour
{
	public static Torchlight Instance { get; private set; }

	private void OnEnable()
	{
		Instance = this;
	}

	private void OnDisable()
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
