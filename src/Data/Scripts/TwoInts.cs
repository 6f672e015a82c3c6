// A pair of chunk coordinates.
public class TwoInts
{
	/// <summary>
	/// There is no Equals or GetHashCode override, so equality and hashing go by reference, not by
	/// x and z.
	/// </summary>
	public int x;
	public int z;

	public TwoInts(int x, int z)
	{
		this.x = x;
		this.z = z;
	}
}
