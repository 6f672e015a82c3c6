using UnityEngine;

/** Crippling anomaly that wanders inside the box its spawn zone gives it. */
public class MovingAnomaly : CripplingAnomaly
{
	public float Speed = 1f;

	[System.NonSerialized]
	public Vector3 Center, LowBounds, HighBounds;

	private Vector3 destination;
	private bool bHasBounds;

	/** Takes new bounds into account: the next destination lies inside them. */
	public void ReCenter()
	{
		bHasBounds = true;
		destination = randomPoint();
	}

	public void RandomizePosition()
	{
		CachedTransform.position = randomPoint();
	}

	private Vector3 randomPoint()
	{
		return new Vector3(Random.Range(LowBounds.x, HighBounds.x), Random.Range(LowBounds.y, HighBounds.y), Random.Range(LowBounds.z, HighBounds.z));
	}

	protected override void Update()
	{
		base.Update();
		if (!bHasBounds)
			return;
		Vector3 delta = destination - CachedTransform.position;
		float step = Speed * Time.deltaTime;
		if (delta.sqrMagnitude <= step * step)
		{
			CachedTransform.position = destination;
			destination = randomPoint();
		}
		else
		{
			CachedTransform.position += delta.normalized * step;
		}
	}
}
