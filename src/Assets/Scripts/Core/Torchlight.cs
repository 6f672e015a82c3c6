// The torch in the player's hands: its item's durability (the fire) goes as a Flashlight's battery does.
public class Torchlight : Flashlight
{
	public static new Torchlight Instance { get; private set; }

	protected override void OnEnable()
	{
		Instance = this;
	}

	protected override void OnDisable()
	{
		if (Instance == this)
			Instance = null;
	}
}
