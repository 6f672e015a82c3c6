using UnityEngine;

/// <summary>
/// Pairs an object's transform with a second transform held as its links.
/// </summary>
public struct SnappableObjectData
{
	public Transform	Trans;
	public Transform	Links;

	public SnappableObjectData(Transform trans, Transform links)
	{
		this.Trans		= trans;
		this.Links		= links;
	}
}
