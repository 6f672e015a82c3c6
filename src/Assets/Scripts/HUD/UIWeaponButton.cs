using UnityEngine;

/// <summary>
/// A weapon button of the HUD (the current weapon, the fire button, the weapons list): the weapon's icon, tinted when the
/// weapon is broken, and, with ShowBulletsCount, the rounds in the clip and the rest of the player's ammo for it.
/// </summary>
public class UIWeaponButton : UICustomButton
{
	public bool ShowBulletsCount;

	private WeaponItem currentWeapon = null;
	private bool bBroken;

	public WeaponItem CurrentWeapon
	{
		get
		{
			return currentWeapon;
		}

		set
		{
			currentWeapon = value;
			DynamicIcon = currentWeapon != null ? currentWeapon.IconName : null;
		}
	}

	public bool IsBroken
	{
		get
		{
			return bBroken;
		}

		set
		{
			bBroken = value;

			UITexture texture = GetTexture(UITexture.States.NORMAL);
			if (texture != null)
			{
				texture.color = bBroken ? UIColors.Instance.BrokenItemColor : Color.white;
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();

		DynamicIconSubFolder = "Items";
	}

	public void UpdateAmmo()
	{
		WeaponBehavior weapon = null;
		if (ShowBulletsCount && currentWeapon != null && !WeaponItem.IsMeleeWeapon(currentWeapon.WeaponType) && FPSPlayer.Instance != null)
		{
			weapon = FPSPlayer.Instance.FindWeapon(currentWeapon);
		}

		Item ammo = weapon != null ? weapon.Ammo : null;
		int reserve = ammo != null ? GameClient.player.Inventory.GetTotalAmount(ammo.ID) - weapon.bulletsLeft : 0;
		Text = weapon != null ? weapon.bulletsLeft + "/" + Mathf.Max(reserve, 0) : string.Empty;
	}
}
