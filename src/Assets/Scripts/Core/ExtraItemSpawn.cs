// An item that the next loot of a spawn zone must hold
public class ExtraItemSpawn
{
	/// <summary>
	/// The IDs start at -1 and Amount at zero until set.
	/// </summary>
	public int ZoneID = -1;
	public int ItemID = -1;
	public int Amount;
}
