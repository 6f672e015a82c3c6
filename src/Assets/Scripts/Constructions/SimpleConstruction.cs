/*
 * Handles placed constructions that the player can switch once. REPAIR starts a looping sound.
 * DEACTIVATE silences the loop and brings back the visual effect. Start registers each instance in
 * a shared static set and applies its current state. Trigger callbacks arm or clear a countdown
 * deadline while the player stands inside, and Interact runs activate, which clears the
 * activatable flag and reapplies the sound and effect state. Save and Load write and read a
 * versioned binary record in the same field order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;

public class SimpleConstruction : Construction 
{
	/// <summary>
	/// Filled in Start and emptied in OnDestroy; the static count query walks it.
	/// </summary>
	public static HashSet<SimpleConstruction> AllSimpleConstructions = new HashSet<SimpleConstruction> ();

	public enum InteractionTypes : int
	{
		NONE = 0,
		REPAIR = 1,
		DEACTIVATE = 2,
	}

	public AudioClip Sound;
	public GameObject Effect;
	public InteractionTypes InteractionType;
	public float ClockHeightOffset = 1f;

	[NonSerialized]
	[HideInInspector]
	public float ActivationTime;
	[NonSerialized]
	[HideInInspector]
	public bool IsActivated;
	[NonSerialized]
	[HideInInspector]
	public bool HasPlayerInside;
	[NonSerialized]
	[HideInInspector]
	public int LinkedQuestID = -1;

	private AudioSource audioSource;
	private ThreeDimensionalClock clock;

	private bool bLoaded;
	private	bool bCanBeActivated;

	private static byte version = 3;
	private Quaternion defaultEffectLocalRotation = Quaternion.identity;

	private float activationTime = -1f;

	/// <summary>
	/// Counts registered constructions with this item ID. Unless the flag is set, only those with
	/// InteractionType NONE count: two REPAIR and one NONE of item 5 give 1 by default and 3 with
	/// the flag.
	/// </summary>
	public static int GetSimpleConstructionsCount (int itemID, bool bConsiderInteractiveConstructions = false)
	{
		int count = 0;
		foreach (var sc in AllSimpleConstructions) 
		{
			if (!bConsiderInteractiveConstructions && sc.InteractionType != InteractionTypes.NONE)
				continue;
			if (sc.ItemID != itemID)
				continue;
			count++;
		}
		return count;
	}

	/// <summary>
	/// Casts to SimpleConstructionItem, so any other item type throws InvalidCastException.
	/// </summary>
	public override void Initialize (Item item)
	{
		PrefabName = item.PrefabName;
		ItemID = item.ID;

		SimpleConstructionItem docitem = (SimpleConstructionItem)item;
		LinkedQuestID = docitem.LinkedQuestID;
		ActivationTime = docitem.ActivationTime;
	}

	protected override void Awake ()
	{
		base.Awake ();
		audioSource = audio;

		if (Effect != null)
		{
			// Captured before any Effect is destroyed, so a rebuilt effect in
			// processActivationState can get the prefab's local rotation.
			defaultEffectLocalRotation = Effect.transform.localRotation;
		}
	}

	protected override void Start ()
	{
		base.Start ();
		// Load sets bLoaded, so loaded constructions skip special-object registration here.
		if (!bLoaded)
		{
			GameClient.player.RegisterSpecialObject (CachedGameObject, SpecialObjectType.SimpleConstruction);
			bLoaded = true;
		}
		// Applies sound and effect for the current IsActivated, including state restored by Load.
		processActivationState ();

		AllSimpleConstructions.Add (this);
		// Only constructions that are not yet activated and have a positive ActivationTime become
		// activatable. This flag gates trigger arming, IsInteractionPossible and the clock.
		bCanBeActivated = !IsActivated && ActivationTime > 0f;
	}

	public void OnDestroy ()
	{
		AllSimpleConstructions.Remove (this);
		freeClock ();
	}

	private void OnTriggerEnter (Collider col)
	{
		if (!HasPlayerInside && col.gameObject.layer == 11) //player layer
		{
			HasPlayerInside = true;
			if (IsInteractionPossible ())
			{
				// The deadline is now plus ActivationTime: at Time.time 100 with ActivationTime 5
				// it becomes 105.
				activationTime = Time.time + ActivationTime;
			}
		}
	}

	private void OnTriggerStay(Collider col) 
	{
		// The same arming as OnTriggerEnter, which catches a player who is already overlapping
		// when no Enter arrives.
		if (!HasPlayerInside && col.gameObject.layer == 11) //player layer
		{
			HasPlayerInside = true;
			if (IsInteractionPossible ())
			{
				activationTime = Time.time + ActivationTime;
			}
		}
	}

	private void OnTriggerExit (Collider col)
	{
		if (HasPlayerInside && col.gameObject.layer == 11) //player layer
		{
			HasPlayerInside = false;
			if (IsInteractionPossible ())
			{
				// -1 marks no running countdown; Save and Load test for it.
				activationTime = -1f;
			}
		}
	}

	protected override void OnUpdate (float sqrDistanceToPlayer)
	{
		if (bCanBeActivated)
		{
			bool isVisible = false;
			if (isVisible && clock == null)
			{
				clock = HUD.Instance.Register3DClock (CachedTransform.position, ClockHeightOffset, UIColors.Instance.CampFireLabelColor, timeCallback);
			}
			else if (!isVisible && clock != null)
			{
				freeClock ();
			}
			if (isVisible && clock != null)
			{
				clock.Initialize (CachedTransform.position, ClockHeightOffset);
			}
		} 
		else if (clock != null)
		{
			// Once activation is no longer possible, the HUD clock is returned.
			freeClock ();
		}
	}

	protected override void Update ()
	{
		base.Update ();
		if (bCanBeActivated && activationTime != -1f && Time.time >= activationTime)
		{
		}
	}

	public bool IsInteractionPossible ()
	{
		// True when activatable and either no quest is linked (-1) or the linked quest is active
		// for the local player.
		return bCanBeActivated && (LinkedQuestID == -1 || GameClient.player.PlayerData.IsQuestActive (LinkedQuestID));
	}

	public void Interact ()
	{
		activate ();
	}

	/// <summary>
	/// Flags are changed before processActivationState so it sees IsActivated. OnUpdate then frees
	/// the clock, because bCanBeActivated is now false. Last, use of the matching shop item is
	/// reported to the task manager.
	/// </summary>
	private void activate ()
	{
		activationTime = -1f;
		IsActivated = true;
		bCanBeActivated = false;
		processActivationState ();
		OnUpdate (SquareDistanceToPlayer);

		Item item = ShopsManager.S.GetAnyShopItem (ItemID);
		GameClient.player.tasksManager.OnPlayerUsedItem (item);
	}

	private void processActivationState ()
	{
		switch (InteractionType)
		{
		case InteractionTypes.DEACTIVATE :
			if (IsActivated)
			{
				if (audioSource != null && audioSource.isPlaying)
				{
					audioSource.Stop ();
				}
				// The effect was destroyed while inactive. A spare prefab instance supplies a new
				// Effect, which is reparented here before the spare is destroyed, so it survives
				// that Destroy.
				if (Effect == null)
				{
					GameObject go = Resources.Load<GameObject> (PrefabName);
					GameObject instantiated = (GameObject)Instantiate (go);
					SimpleConstruction ss = instantiated.GetComponent<SimpleConstruction> ();
					Effect = ss.Effect;
					Transform effectTrans = Effect.transform;
					effectTrans.parent = CachedTransform;
					effectTrans.localScale = Vector3.one;
					effectTrans.localPosition = Vector3.zero;
					effectTrans.localRotation = defaultEffectLocalRotation;
					Destroy (instantiated);
				}
			}
			else
			{
				// Inactive DEACTIVATE state: looping sound plays and no effect is shown.
				if (audioSource != null && Sound != null)
				{
					audioSource.clip = Sound;
					audioSource.loop = true;
					audioSource.Play ();
				}
				if (Effect != null)
				{
					Destroy (Effect);
					Effect = null;
				}
			}
			break;
		case InteractionTypes.REPAIR :
			if (IsActivated && audioSource != null && Sound != null)
			{
				audioSource.clip = Sound;
				audioSource.loop = true;
				audioSource.Play ();
			}
			break;
		}
	}
		
	private float timeCallback ()
	{
		// Seconds left until the deadline, e.g. deadline 105 at Time.time 100 gives 5.
		return activationTime - Time.time;
	}
	
	private void freeClock ()
	{
		if (clock != null)
		{
			HUD.Instance.FreeStatic3DClock (clock);
			clock = null;
		}
	}

	/// <summary>
	/// Record: version byte, prefab name, item ID, manual flag, interaction type byte, quest ID,
	/// ActivationTime. Only when ActivationTime &gt; 0 does it add the activated flag and the
	/// remaining seconds. Load must read in this order.
	/// </summary>
	public static void Save (BinaryWriter writer, GameObject go)
	{
		writer.Write (version);

		SimpleConstruction sc = go.GetComponent<SimpleConstruction> ();
		writer.Write (sc.PrefabName);
		writer.Write (sc.ItemID);
		writer.Write (sc.IsPlacedManually);
		writer.Write ((byte)sc.InteractionType);
		writer.Write (sc.LinkedQuestID);
		writer.Write (sc.ActivationTime);
		if (sc.ActivationTime > 0f)
		{
			writer.Write (sc.IsActivated);
			// The deadline is stored relative to now (deadline 130 at Time.time 100 writes 30), or
			// -1 when activated or not counting.
			writer.Write ((!sc.IsActivated && sc.activationTime != -1f) ? sc.activationTime - Time.time : -1f);
		}
	}

	/// <summary>
	/// Reads in Save's order. Older records lack later fields, which keep prefab defaults: version
	/// 0 has no manual flag, below 2 no interaction type, below 3 no quest ID.
	/// </summary>
	public static GameObject Load (BinaryReader reader)
	{
		byte versionLocal = reader.ReadByte ();
		string prefabName = reader.ReadString ();
		GameObject go = Resources.Load<GameObject> (prefabName);
		GameObject instantiated = (GameObject)Instantiate (go);
		SimpleConstruction sc = instantiated.GetComponent<SimpleConstruction> ();
		sc.PrefabName = prefabName;
		sc.ItemID = reader.ReadInt32 ();
		if (versionLocal >= 1)
		{
			sc.IsPlacedManually = reader.ReadBoolean ();
		}
		if (versionLocal >= 2)
		{
			sc.InteractionType = (InteractionTypes)reader.ReadByte ();
		}
		if (versionLocal >= 3)
		{
			sc.LinkedQuestID = reader.ReadInt32 ();
		}
		sc.ActivationTime = reader.ReadSingle ();
		if (sc.ActivationTime > 0f)
		{
			sc.IsActivated = reader.ReadBoolean ();
			sc.activationTime = reader.ReadSingle ();
			if (sc.activationTime != -1f)
			{
				// Converts back to absolute time (30 saved at Time.time 20 gives 50).
				// HasPlayerInside is set because a countdown only runs while the player is inside.
				sc.activationTime += Time.time;
				sc.HasPlayerInside = true;
			}
		}
		sc.ManualConstructionItemID = -1;
		// Stops Start from registering the special object again.
		sc.bLoaded = true;
		return sc.CachedGameObject;
	}
}
