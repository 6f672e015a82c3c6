using System.Collections;
using System.Collections.Generic;
using Debuffs;
using UnityEngine;

/// <summary>
/// One weapon in the player's hands (its WeaponItem; none for the bare hands) while it is the current one of
/// PlayerWeapons: fires with the Fire hot key, reloads with the Reload hot key (or FPSPlayer's Fire and Reload flags),
/// casts the fishing rod, swings melee weapons and shoots at what a ray from the camera meets. Monsters, trees (with an
/// axe) and plants take the damage, monsters hear the shots; the rounds come from the player's ammo items, one for each
/// shot, and each attack wears the weapon, which may jam or blunt once worn out.
/// </summary>
public class WeaponBehavior : CachedMonoBehaviour
{
	// The weapon is put away (crafting, building, throwing, dying): it can't be used.
	public static bool HideWeapon;

	public bool unarmed;
	public bool showAimingCrosshair = true;
	// Seconds a reload takes.
	public float reloadLastTime = 1.5f;

	[System.NonSerialized] public WeaponItem WeaponItem;
	[HideInInspector] public int weaponNumber;
	[HideInInspector] public int bulletsPerClip;
	[HideInInspector] public int bulletsToReload;
	[HideInInspector] public int bulletsLeft;
	[HideInInspector] public float meleeSwingDelay;
	/// <summary>
	/// -100 makes the reload test in Update false from the start. With 1.5 s, the reload ends at
	/// -98.5.
	/// </summary>
	[HideInInspector] public float reloadLastStartTime = -100.0f;

	// All layers but "Ignore Raycast" and the player's.
	private const int HitMask = ~((1 << 2) | (1 << 11));

	private float nextAttackTime;

	/// <summary>
	/// The bare hands count as melee.
	/// </summary>
	private bool IsMelee { get { return WeaponItem == null || WeaponItem.IsMeleeWeapon(WeaponItem.WeaponType); } }

	/// <summary>
	/// The player's first item of the ammo the weapon takes.
	/// </summary>
	public Item Ammo
	{
		get
		{
			if (WeaponItem == null) { return null; }

			// SupportedAmmoIDs sets the priority: the first ID the player holds any items of wins.
			for (int i = 0; i < WeaponItem.SupportedAmmoIDs.Count; ++i)
			{
				List<Item> items = GameClient.player.Inventory.GetItemsByID(WeaponItem.SupportedAmmoIDs[i]);
				if (items != null && items.Count > 0) { return items[0]; }
			}
			return null;
		}
	}

	private void OnEnable()
	{
		// Recomputed each time the weapon is taken out. IsMelee covers a null WeaponItem, so it is
		// never read here when null.
		bulletsPerClip = IsMelee ? 0 : WeaponItem.ActualMagazineSize;
		bulletsToReload = bulletsPerClip;
		meleeSwingDelay = IsMelee && WeaponItem != null ? Mathf.Max(WeaponItem.MeleeSwingDelay, 0.0f) : 0.0f;
		// A smaller clip drops the extra loaded rounds. They are only a count, because each shot
		// takes its round from the inventory.
		bulletsLeft = Mathf.Min(bulletsLeft, bulletsPerClip);
	}

	private void OnDisable()
	{
		// Deactivation stops the reload coroutine. This clears its timer and the ironsights flag,
		// which the coroutine can no longer clear.
		reloadLastStartTime = -100.0f;
		if (FPSPlayer.Instance != null)
		{
			FPSPlayer.Instance.GetComponent<Ironsights>().reloading = false;
		}
	}

	private void Update()
	{
		FPSPlayer player = FPSPlayer.Instance;
		if (HideWeapon || player.IsDead || player.AreWeaponsBlocked || player.QTEMode || FPSPlayer.IsObserverMode ||
		    UI.IsInputBlocked || !UIWindowsManager.IsStackEmpty)
		{
			return;
		}

		HotKeySettingsData keys = GlobalPlayerData.S.HotKeySettings;
		bool bReloading = Time.time < reloadLastStartTime + reloadLastTime;
		// Reload wins over fire in the same frame, and a reload in progress blocks both.
		if (!bReloading && (player.Reload || Input.GetKeyDown(keys.Reload.Code)))
		{
			// Reload is a one-shot flag. Fire is not cleared here, so it acts as a held trigger.
			player.Reload = false;
			startReload();
		}
		else if (!bReloading && Time.time >= nextAttackTime && (player.Fire || Input.GetKey(keys.Fire.Code)))
		{
			attack(player);
		}
	}

	/// <summary>
	/// The view jumps up by the weapon's recoil.
	/// </summary>
	public void WeaponKick()
	{
		SmoothMouseLook look = FPSPlayer.Instance.FPSWalkerComponent.SmoothMouseLookComponent;
		float recoil = WeaponItem != null ? WeaponItem.ActualRecoilFactor : GameSettings.S.DefaultWeaponRecoil.CurValue;
		// Positive rotationY is up. The yaw jumps by up to half the recoil either way: recoil 2
		// gives -1 to 1.
		look.rotationY += recoil;
		look.rotationX += Random.Range(-recoil, recoil) * 0.5f;
	}

	private void startReload()
	{
		int rounds = getAvailableRounds();
		// Fewer rounds than loaded trims the clip at once, with no reload time. Equal rounds do
		// nothing.
		if (rounds < bulletsLeft)
		{
			bulletsLeft = rounds;
		}
		else if (rounds > bulletsLeft)
		{
			StartCoroutine(reload());
		}
	}

	private IEnumerator reload()
	{
		Ironsights ironsights = FPSPlayer.Instance.GetComponent<Ironsights>();
		reloadLastStartTime = Time.time;
		ironsights.reloading = true;
		yield return new WaitForSeconds(reloadLastTime);

		ironsights.reloading = false;
		// Counted again after the wait, so ammo changes during the reload count.
		bulletsLeft = getAvailableRounds();
		refreshHUD();
	}

	// The rounds that a full clip can take from the player's ammo.
	private int getAvailableRounds()
	{
		Item ammo = Ammo;
		// A 30-round clip with 12 rounds in the inventory gives 12.
		return ammo != null ? Mathf.Min(bulletsPerClip, GameClient.player.Inventory.GetTotalAmount(ammo.ID)) : 0;
	}

	private void attack(FPSPlayer player)
	{
		if (WeaponItem != null && WeaponItem.WeaponType == WeaponItem.Types.FISHING_ROD)
		{
			// The rod casts, or hooks the biting fish, once for each press.
			if (Input.GetKeyDown(GlobalPlayerData.S.HotKeySettings.Fire.Code) || player.Fire)
			{
				// Cleared so that one flag makes one cast.
				player.Fire = false;
				FishingRod rod = GetComponent<FishingRod>();
				bool bCasted;
				if (rod != null) { rod.CastRod(out bCasted); }
			}
			return;
		}

		bool bMelee = IsMelee;
		Item ammo = Ammo;
		// An empty clip or no ammo turns the attack into a reload, and nextAttackTime is not
		// moved.
		if (!bMelee && (bulletsLeft <= 0 || ammo == null))
		{
			startReload();
			return;
		}

		float fireRate = WeaponItem != null ? WeaponItem.ActualFireRate : GameSettings.S.DefaultWeaponFireRate.CurValue;
		// A melee weapon waits at least its swing time. Fire rate 0.5 with swing time 0.8 gives
		// 0.8 s.
		nextAttackTime = Time.time + Mathf.Max(fireRate, bMelee && WeaponItem != null ? WeaponItem.MeleeSwingTime : 0.0f);

		float damage;
		float range;
		if (WeaponItem != null)
		{
			GameClient.player.tasksManager.OnPlayerAttacked(WeaponItem);
			damage = Random.Range(WeaponItem.BaseMinDamage, WeaponItem.BaseMaxDamage) * WeaponItem.DamageModifier;
			range = WeaponItem.ActualRange;
		}
		else
		{
			damage = Random.Range(GameSettings.S.DefaultWeaponMinDamage.CurValue, GameSettings.S.DefaultWeaponMaxDamage.CurValue);
			range = GameSettings.S.DefaultWeaponRange.CurValue;
		}

		if (!bMelee)
		{
			// The round, the noise and the kick come before the jam check, so a jammed shot still
			// spends them. WeaponItem is non-null here because the weapon is not melee.
			bulletsLeft--;
			ammo.Amount--;
			AI.OnHeardSound(new HeardSoundData(WeaponItem.ActualShotSoundRange, player.CachedTransform.position,
			                                   WeaponItem.ActualShotSoundMemoryTime, WeaponItem.ActualShotSoundAgressionPoints, true));
			WeaponKick();
			refreshHUD();
		}

		// A worn-out weapon jams (firearms) or glances off (melee) now and then.
		bool bFailed = false;
		if (WeaponItem != null && WeaponItem.IsBroken)
		{
			float threshold = (bMelee ? GameSettings.S.MeleeWeaponsDullingDurabilityThreshold : GameSettings.S.RangedWeaponsJammingDurabilityThreshold) / 100.0f;
			AnimationCurve curve = bMelee ? player.DullingProbabilityCurve : player.JammingProbabilityCurve;
			// Threshold 20 becomes 0.2. Durability 0.05 reads the curve at 1 - 0.05/0.2 = 0.75. A
			// threshold of zero or less reads it at 1.
			bFailed = Random.value < curve.Evaluate(threshold > 0.0f ? 1.0f - WeaponItem.Durability / threshold : 1.0f);
		}

		if (!bFailed)
		{
			StartCoroutine(strike(damage, range, bMelee));
		}
		else if (WeaponItem != null)
		{
			// A failed attack still wears the weapon.
			wear();
		}
	}

	private IEnumerator strike(float damage, float range, bool bMelee)
	{
		// Firearms have a delay of 0, so a shot lands in the frame it is fired.
		if (meleeSwingDelay > 0.0f)
		{
			yield return new WaitForSeconds(meleeSwingDelay);
		}

		// The ray is taken after the delay, so aiming during the swing counts.
		Transform view = FPSPlayer.Instance.mainCamTransform;
		RaycastHit hit;
		if (raycast(view.position, view.forward, range, out hit))
		{
			CharacterDamage mob = hit.collider.GetComponentInParent<CharacterDamage>();
			TreeController tree = hit.collider.GetComponentInParent<TreeController>();
			FarmingController plant = hit.collider.GetComponentInParent<FarmingController>();
			// A monster takes the hit ahead of a tree or plant on the same collider's parents.
			if (mob != null)
			{
				// A hit at or above the mob's position plus MinDistanceToHead is a head shot.
				if (hit.point.y >= mob.CachedTransform.position.y + mob.MinDistanceToHead)
				{
					damage *= WeaponItem != null ? WeaponItem.HeadShotMultiplier : GameSettings.S.DefaultWeaponHeadShotMultiplier.CurValue;
				}
				mob.ApplyDamage(damage, view.forward, FPSPlayer.Instance.CachedTransform, DamageType.PHYSICAL, 0.0f, true);
				GameClient.player.tasksManager.OnPlayerInjuredBot();
			}
			else if (tree != null && bMelee && WeaponItem != null && WeaponItem.WeaponType == WeaponItem.Types.AXE)
			{
				tree.OnHit();
				tree.ApplyDamage(damage, view.forward);
			}
			else if (plant != null && bMelee)
			{
				plant.OnHit();
				plant.ApplyDamage(damage);
			}
		}

		if (WeaponItem != null)
		{
			wear();
		}
	}

	private void wear()
	{
		// DurabilityPerAttack 2 with multiplier 2 takes 0.01 off the durability.
		WeaponItem.LowerDurability(WeaponItem.DurabilityPerAttack / 100.0f / GameClient.player.PlayerData.WeaponDurabMultiplier);
	}

	// The nearest solid collider on the ray.
	private static bool raycast(Vector3 origin, Vector3 direction, float range, out RaycastHit nearest)
	{
		nearest = new RaycastHit();
		bool bFound = false;
		// RaycastAll returns hits in no set order, hence the search for the nearest. Triggers are
		// skipped.
		foreach (RaycastHit hit in Physics.RaycastAll(origin, direction, range, HitMask))
		{
			if (!hit.collider.isTrigger && (!bFound || hit.distance < nearest.distance))
			{
				nearest = hit;
				bFound = true;
			}
		}
		return bFound;
	}

	private static void refreshHUD()
	{
		if (HUD.Instance != null)
		{
			HUD.Instance.FireButton.UpdateAmmo();
			HUD.Instance.WeaponButtons[0].UpdateAmmo();
		}
	}
}
