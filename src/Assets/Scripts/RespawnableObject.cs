using System.Collections.Generic;
using UnityEngine;

/** Base of the scene objects that the player's distance switches on and off, and that are disposed and come back (mobs, resources, pickups). */
public class RespawnableObject : CachedMonoBehaviour
{
	public enum Types
	{
		OBJECT,
		MOB
	}

	/** Objects that are not disposed: FPSPlayer activates and deactivates them by distance. */
	public static HashSet<RespawnableObject> ActiveObjectsSet = new HashSet<RespawnableObject>();

	private bool bDisposed;
	private bool bCached;

	public bool IsDisposed
	{
		get { return bDisposed; }
		set
		{
			bDisposed = value;
			if (value)
				ActiveObjectsSet.Remove(this);
			else if (this != null)
				ActiveObjectsSet.Add(this);
		}
	}

	public Transform transformRef { get { return CachedTransform; } }
	public GameObject gameObjectRef { get { return CachedGameObject; } }

	protected virtual void Awake()
	{
		if (!bDisposed)
			ActiveObjectsSet.Add(this);
	}

	protected virtual void OnEnable()
	{
		// Coming back after Dispose: start over as a fresh object
		if (bCached && !bDisposed)
		{
			bCached = false;
			OnRestoredFromCache(null);
			OnResetSettings();
		}
	}

	protected virtual void OnDestroy()
	{
		ActiveObjectsSet.Remove(this);
	}

	/** Takes the object out of the world until something brings it back (IsDisposed = false and activation). */
	public virtual void Dispose()
	{
		if (bDisposed)
			return;
		IsDisposed = true;
		bCached = true;
		OnMovedToCache();
		CachedGameObject.SetActive(false);
	}

	public virtual IRespawnableObjectState OnMovedToCache()
	{
		return null;
	}

	public virtual void OnRestoredFromCache(IRespawnableObjectState state)
	{
	}

	protected virtual void OnResetSettings()
	{
	}

	/** Called when a spawner has placed the object: its placement becomes its default. */
	public virtual void OverrideDefaults()
	{
	}

	public virtual void OnBeforeStateChange(bool bActive)
	{
	}

	public virtual bool CanBeDeactivated()
	{
		return true;
	}

	public virtual Types GetObjectType()
	{
		return Types.OBJECT;
	}

	public virtual bool IsInteractiveEntity()
	{
		return false;
	}

	public virtual bool IsInteractiveEntity(out EntityController.EntityTypes entityType)
	{
		entityType = EntityController.EntityTypes.TREE;
		return false;
	}

	public virtual bool IsInvisibleMob()
	{
		return false;
	}

	/** Returns false when the object has no distant/close versions to swap. */
	public virtual bool SwapLOD(bool active)
	{
		return false;
	}

	public virtual void GetAudioSources(ref BetterList<AudioSource> sourcesList)
	{
		sourcesList.Clear();
		AudioSource[] sources = GetComponentsInChildren<AudioSource>();
		for (int i = 0; i < sources.Length; i++)
			sourcesList.Add(sources[i]);
	}
}
