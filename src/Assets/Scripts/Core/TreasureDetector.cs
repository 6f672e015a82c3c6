// The treasure detector in the player's hands: while it is out, the HUD looks for treasures, and the item's
// durability (the battery) goes as a Flashlight's does.
public class TreasureDetector : Flashlight
{
	public static new TreasureDetector Instance { get; private set; }

	protected override void OnEnable()
	{
		Instance = this;
		HUD.IsTreasureDetectorAllowed = true;
	}

	protected override void OnDisable()
	{
		if (Instance != this)
			return;
		Instance = null;
		HUD.IsTreasureDetectorAllowed = false;
	}
}
