/*
 * Holds inspector-set size, height limits, iteration count and collision flag for a spawn area.
 * InitSpawner copies them, with the transform's position and name, into a BaseSpawnZoneServer.
 * Subclasses override NewSelf to supply a derived server object.
 */
using UnityEngine;

public class BaseSpawnZone : CachedMonoBehaviour
{
	#region fields
	private const float _Height = 2f;
	
	public bool MaxHeightIsOffset;
	public float Width = 10f;
	public float Depth = 10f;
	public float Height = BaseSpawnZone._Height;
	public int SpawnIterationsCount = 3;
	public float MaxHeight = 20f;
	public float HeightMargin = 0.1f;
	public Color GizmoColor = Color.cyan;
	public bool ConsiderCollision = true;
	#endregion

	#region methods
	/// <summary>
	/// Factory hook: InitSpawner fills whatever object this returns, so an override only has to
	/// construct its own server type.
	/// </summary>
	protected virtual BaseSpawnZoneServer NewSelf()
	{
		return new BaseSpawnZoneServer();
	}
	
	public virtual BaseSpawnZoneServer InitSpawner()
	{
		BaseSpawnZoneServer res = NewSelf ();
		res.Width = Width;
		res.Depth = Depth;
		res.Height = Height;
		res.SpawnIterationsCount = SpawnIterationsCount;
		res.MaxHeight = MaxHeight;
		res.MaxHeightIsOffset = MaxHeightIsOffset;
		res.HeightMargin = HeightMargin;
		res.ConsiderCollision = ConsiderCollision;
		res.position = CachedTransform.position;
		res.name = CachedTransform.name;
		return res;
	}
	
	protected virtual void Awake()
	{
		// Destroy(this) removes just this component, not its GameObject; Unity carries out the
		// removal at the end of the current frame.
		Destroy (this);
	}
	#endregion
}
