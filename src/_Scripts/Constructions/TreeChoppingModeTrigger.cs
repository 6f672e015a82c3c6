/*
 * Sits under a TreeController. While that tree has HP left, a layer 11 collider entering switches
 * the player to the axe in the farming-tool slot, and the previous weapon is reselected on exit or
 * Reset.
 */
using UnityEngine;

public class TreeChoppingModeTrigger : CachedMonoBehaviour
{
    private TreeController owner;

    private bool bTriggered;

    /// <summary>
    /// -1 means no weapon is remembered.
    /// </summary>
    private int previouslySelectedWeaponIndex = -1;

    public void Reset()
    {
        if (bTriggered)
        {
            restoreSelectedWeapon();
            bTriggered = false;
        }
    }

    private void Awake()
    {
        owner = CachedTransform.parent.GetComponent<TreeController>();
    }

    private void OnTriggerEnter(Collider collision)
    {
        if (!bTriggered && owner.HP > 0f && collision.gameObject.layer == 11)
        {
            WeaponItem farmingToolForEquip = (WeaponItem)GameClient.player.InventorySlots.GetItemForSlot(Item.EquipmentTypes.FARMING_TOOLS);
            // Nothing happens without an axe in that slot.
            if (farmingToolForEquip == null || farmingToolForEquip.WeaponType != WeaponItem.Types.AXE)
            {
                return;
            }

            previouslySelectedWeaponIndex = FPSPlayer.Instance.weaponObj.GetComponent<PlayerWeapons>().currentWeapon;
            FPSPlayer.Instance.SwitchWeapon(farmingToolForEquip, true);

            bTriggered = true;
        }
    }

    private void OnTriggerExit(Collider collision)
    {
        if (bTriggered && owner.HP > 0f && collision.gameObject.layer == 11)
        {
            restoreSelectedWeapon();
            bTriggered = false;
        }
    }

    private void restoreSelectedWeapon()
    {
        // Skips reselecting when the remembered weapon is already current, and clears the index so
        // the restore happens once.
        if (previouslySelectedWeaponIndex != -1)
        {
            PlayerWeapons pw = FPSPlayer.Instance.weaponObj.GetComponent<PlayerWeapons>();
            if (pw.currentWeapon != previouslySelectedWeaponIndex)
            {
                pw.StartCoroutine(pw.SelectWeapon(previouslySelectedWeaponIndex, false, null));
            }

            previouslySelectedWeaponIndex = -1;
        }
    }
}
