using UnityEngine;

// The treasure detector in the player's hands: while it is out, the HUD looks for treasures and the item's
// durability (the battery) goes by the second, skipped time included.
public class TreasureDetector : MonoBehaviour
{
	public static TreasureDetector Instance { get; private set; }

	private void OnEnable()
	{
		Instance = this;
		HUD.IsTreasureDetectorAllowed = true;
	}

	private void OnDisable()
	{
		if (Instance != this)
			return;
		Instance = null;
		HUD.IsTreasureDetectorAllowed = false;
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
