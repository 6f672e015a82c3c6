using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The weapons holder (a child of the main camera). weaponOrder holds the bare hands first, then one WeaponBehavior for
/// each weapon in the player's weapon slots, made from the prefab Weapons/[WeaponItem.WeaponPrefabName] (a bare object
/// when there is none); only the current weapon (currentWeapon, an index of weaponOrder) is active.
/// </summary>
public class PlayerWeapons : CachedMonoBehaviour
{
	// Seconds between putting a weapon away and taking out the next one.
	public float SwitchTime = 0.3f;

	[HideInInspector] public WeaponBehavior[] weaponOrder;
	[HideInInspector] public int currentWeapon;

	public static bool ThrowableAutoAim { get { return GlobalPlayerData.S.Settings.AllowThrowablesAutoAim; } }

	private void Awake()
	{
		GameObject hands = new GameObject("Unarmed");
		hands.transform.SetParent(CachedTransform, false);
		WeaponBehavior unarmed = hands.AddComponent<WeaponBehavior>();
		unarmed.unarmed = true;
		// The bare hands are always at index 0. SynchronizeWeapons and ResetWeapons keep them and
		// never destroy them.
		weaponOrder = new WeaponBehavior[] { unarmed };
	}

	private void Start()
	{
		InventorySlots slots = GameClient.player.InventorySlots;
		// SynchronizeWeapons(false) leaves the bare hands in hand. The switch then takes out the
		// slot's weapon.
		SynchronizeWeapons(false);
		FPSPlayer.Instance.SwitchWeapon(slots.GetWeapon(slots.GetWeaponIndex()));
	}

	/// <summary>
	/// Puts the current weapon away and takes out the one at the index of weaponOrder (after SwitchTime, unless instant).
	/// </summary>
	public IEnumerator SelectWeapon(int index, bool bInstant = false, Action onSelected = null)
	{
		WeaponBehavior previous = weaponOrder[currentWeapon];
		// An index past the end falls back to the bare hands.
		currentWeapon = index < weaponOrder.Length ? index : 0;
		if (previous != weaponOrder[currentWeapon])
		{
			previous.CachedGameObject.SetActive(false);
			if (!bInstant)
			{
				// No weapon is active while this wait lasts.
				yield return new WaitForSeconds(SwitchTime);
			}
		}

		weaponOrder[currentWeapon].CachedGameObject.SetActive(true);
		if (onSelected != null)
		{
			onSelected();
		}
	}

	/// <summary>
	/// Makes weaponOrder match the weapons in the player's slots.
	/// </summary>
	/// <param name="bKeepSelection">Keeps the current weapon in hand if it is still there (else the bare hands).</param>
	public void SynchronizeWeapons(bool bKeepSelection)
	{
		// Taken before weaponOrder is rebuilt, so the selection can be found again.
		WeaponBehavior selected = weaponOrder[currentWeapon];
		InventorySlots slots = GameClient.player.InventorySlots;
		List<WeaponBehavior> order = new List<WeaponBehavior>() { weaponOrder[0] };
		for (int i = 0; i < slots.WeaponsCount; ++i)
		{
			WeaponItem item = slots.GetWeapon(i);
			if (item != null)
			{
				// An item already held reuses its WeaponBehavior, keeping its state, such as
				// bulletsLeft.
				WeaponBehavior weapon = Array.Find(weaponOrder, w => w.WeaponItem == item);
				order.Add(weapon != null ? weapon : createWeapon(item));
			}
		}

		// Starts at 1 so the bare hands are kept.
		for (int i = 1; i < weaponOrder.Length; ++i)
		{
			if (!order.Contains(weaponOrder[i]))
			{
				Destroy(weaponOrder[i].CachedGameObject);
			}
		}

		weaponOrder = order.ToArray();
		// The bare hands are the default when the selection is not kept or its weapon is gone.
		currentWeapon = 0;
		for (int i = 0; i < weaponOrder.Length; ++i)
		{
			weaponOrder[i].weaponNumber = i;
			if (bKeepSelection && weaponOrder[i] == selected)
			{
				currentWeapon = i;
			}
		}
		for (int i = 0; i < weaponOrder.Length; ++i)
		{
			weaponOrder[i].CachedGameObject.SetActive(i == currentWeapon);
		}
	}

	/// <summary>
	/// Drops every weapon but the bare hands, which it takes.
	/// </summary>
	public void ResetWeapons()
	{
		for (int i = 1; i < weaponOrder.Length; ++i)
		{
			Destroy(weaponOrder[i].CachedGameObject);
		}

		weaponOrder = new WeaponBehavior[] { weaponOrder[0] };
		currentWeapon = 0;
		weaponOrder[0].CachedGameObject.SetActive(true);
	}

	private WeaponBehavior createWeapon(WeaponItem item)
	{
		GameObject prefab = Resources.Load<GameObject>("Weapons/" + item.WeaponPrefabName);
		GameObject weaponObject = prefab != null ? (GameObject)Instantiate(prefab) : new GameObject(item.WeaponPrefabName);
		// Kept inactive until selected. WeaponBehavior.OnEnable reads WeaponItem, which is set
		// below, and runs again on activation.
		weaponObject.SetActive(false);
		weaponObject.transform.SetParent(CachedTransform, false);

		WeaponBehavior weapon = weaponObject.GetComponent<WeaponBehavior>();
		if (weapon == null)
		{
			weapon = weaponObject.AddComponent<WeaponBehavior>();
		}
		weapon.WeaponItem = item;
		return weapon;
	}
}
