/*
 * Keeps one HotKeyData per bindable action, each starting with a default KeyCode, and persists
 * only their codes as a versioned binary record. Save writes a version byte and then 35 ints, one
 * per action in a fixed order. Load reads them back in that same order into the existing
 * HotKeyData objects, so the Key strings never change. The constructor gathers 33 of those same
 * instances into ConfigurableKeysList, so codes loaded later show through the list without
 * rebuilding it.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class HotKeySettingsData : ISerializable
{
 	/// <summary>
 	/// Holds the same instances as the fields below, not copies; Escape and PauseGame are the two
 	/// actions not in it.
 	/// </summary>
 	public List<HotKeyData> ConfigurableKeysList;
 
 	/// <summary>
 	/// Save writes this as the first byte; Load uses the stored value to decide whether the
 	/// InteractWithNightMessage code is present.
 	/// </summary>
 	byte version = 1;

	/// <summary>
	/// Each default here stays in effect for any action whose code Load does not read, such as
	/// InteractWithNightMessage when loading version 0 data.
	/// </summary>
	public HotKeyData Cancel = new HotKeyData("Cancel", KeyCode.C);
	public HotKeyData ChangeThrowableWeapon = new HotKeyData("ChangeThrowableWeapon", KeyCode.G);
	public HotKeyData Confirm = new HotKeyData("Confirm", KeyCode.Return);
	public HotKeyData Crouch = new HotKeyData("Crouch", KeyCode.LeftControl);
	public HotKeyData Escape = new HotKeyData("Escape", KeyCode.Escape);
	public HotKeyData Fire = new HotKeyData("Fire", KeyCode.Mouse0);
	public HotKeyData Interact = new HotKeyData("Interact", KeyCode.E);
	public HotKeyData InteractWithNightMessage = new HotKeyData("NightMessageInteraction", KeyCode.U);
	public HotKeyData MoveBack = new HotKeyData("MoveBack", KeyCode.S);
	public HotKeyData MoveForward = new HotKeyData("MoveForward", KeyCode.W);
	public HotKeyData OpenCraftWindow = new HotKeyData("OpenCraftWindow", KeyCode.B);
	public HotKeyData OpenInventoryWindow = new HotKeyData("OpenInventoryWindow", KeyCode.I);
	public HotKeyData OpenLog = new HotKeyData("OpenLog", KeyCode.J);
	public HotKeyData OpenMapWindow = new HotKeyData("OpenMapWindow", KeyCode.M);
	public HotKeyData OpenTasksWindow = new HotKeyData("OpenTasksWindow", KeyCode.Tab);
	public HotKeyData PauseGame = new HotKeyData("PauseGame", KeyCode.P);
	public HotKeyData Reload = new HotKeyData("Reload", KeyCode.R);
	public HotKeyData SelectFarmingToolsSlot = new HotKeyData("SelectFarmingToolsSlot", KeyCode.Alpha3);
	public HotKeyData SelectKnifeWeaponSlot = new HotKeyData("SelectKnifeWeaponSlot", KeyCode.Alpha2);
	public HotKeyData SelectLightWeaponSlot = new HotKeyData("SelectLightWeaponSlot", KeyCode.Alpha4);
	public HotKeyData SelectNextWeapon = new HotKeyData("SelectNextWeapon", KeyCode.LeftBracket);
	public HotKeyData SelectPreviousWeapon = new HotKeyData("SelectPreviousWeapon", KeyCode.RightBracket);
	public HotKeyData SelectUnarmedWeapon = new HotKeyData("SelectUnarmedWeapon", KeyCode.Alpha1);
	public HotKeyData Sprint = new HotKeyData("Sprint", KeyCode.LeftShift);
	public HotKeyData StrafeLeft = new HotKeyData("StrafeLeft", KeyCode.A);
	public HotKeyData StrafeRight = new HotKeyData("StrafeRight", KeyCode.D);
	public HotKeyData UseBeltSlot1 = new HotKeyData("UseBeltSlot1", KeyCode.F1);
	public HotKeyData UseBeltSlot2 = new HotKeyData("UseBeltSlot2", KeyCode.F2);
	public HotKeyData UseBeltSlot3 = new HotKeyData("UseBeltSlot3", KeyCode.F3);
	public HotKeyData UseBeltSlot4 = new HotKeyData("UseBeltSlot4", KeyCode.F4);
	public HotKeyData UseBeltSlot5 = new HotKeyData("UseBeltSlot5", KeyCode.F5);
	public HotKeyData UseBeltSlot6 = new HotKeyData("UseBeltSlot6", KeyCode.F6);
	public HotKeyData UseBeltSlot7 = new HotKeyData("UseBeltSlot7", KeyCode.F7);
	public HotKeyData UseCurrentShortcut = new HotKeyData("UseCurrentShortcut", KeyCode.F);
	public HotKeyData UseThrowableWeapon = new HotKeyData("UseThrowableWeapon", KeyCode.Mouse1);

	/// <summary>
	/// The record is 1 + 35 × 4 = 141 bytes. Every write here has a matching read in Load at the
	/// same position, so inserting, removing or reordering one line shifts every value after it
	/// unless Load changes the same way, with a version check for older data like the one in Load.
	/// </summary>
	public void Save(BinaryWriter writer)
	{
        writer.Write(version);
		// Codes are stored as the int value of the KeyCode enum; the Key string is not stored.
		writer.Write((int)Cancel.Code);
		writer.Write((int)ChangeThrowableWeapon.Code);
		writer.Write((int)Confirm.Code);
		writer.Write((int)Crouch.Code);
		writer.Write((int)Escape.Code);
		writer.Write((int)Fire.Code);
		writer.Write((int)Interact.Code);
        // Version 0 records lack this value, and Load handles that with a version check.
        writer.Write((int)InteractWithNightMessage.Code);
		writer.Write((int)MoveBack.Code);
		writer.Write((int)MoveForward.Code);
		writer.Write((int)OpenCraftWindow.Code);
		writer.Write((int)OpenInventoryWindow.Code);
		writer.Write((int)OpenLog.Code);				
		writer.Write((int)OpenMapWindow.Code);
		writer.Write((int)OpenTasksWindow.Code);
		writer.Write((int)PauseGame.Code);
		writer.Write((int)Reload.Code);
		writer.Write((int)SelectFarmingToolsSlot.Code);
		writer.Write((int)SelectKnifeWeaponSlot.Code);
		writer.Write((int)SelectLightWeaponSlot.Code);
		writer.Write((int)SelectNextWeapon.Code);
		writer.Write((int)SelectPreviousWeapon.Code);
		writer.Write((int)SelectUnarmedWeapon.Code);
		writer.Write((int)Sprint.Code);
		writer.Write((int)StrafeLeft.Code);
		writer.Write((int)StrafeRight.Code);
		writer.Write((int)UseBeltSlot1.Code);
		writer.Write((int)UseBeltSlot2.Code);
		writer.Write((int)UseBeltSlot3.Code);
		writer.Write((int)UseBeltSlot4.Code);
		writer.Write((int)UseBeltSlot5.Code);
		writer.Write((int)UseBeltSlot6.Code);
		writer.Write((int)UseBeltSlot7.Code);
		writer.Write((int)UseCurrentShortcut.Code);
		writer.Write((int)UseThrowableWeapon.Code);
	}

	public void Load (BinaryReader reader)
	{
		// This local holds the stored version and shadows the field; a version 0 record skips the
		// InteractWithNightMessage read.
		byte version = reader.ReadByte();
		// Casting an int back to KeyCode does not check that the value names a defined key.
		Cancel.Code = (KeyCode)reader.ReadInt32();
		ChangeThrowableWeapon.Code = (KeyCode)reader.ReadInt32();
		Confirm.Code = (KeyCode)reader.ReadInt32();
		Crouch.Code = (KeyCode)reader.ReadInt32();
		Escape.Code = (KeyCode)reader.ReadInt32();
		Fire.Code = (KeyCode)reader.ReadInt32();
		Interact.Code = (KeyCode)reader.ReadInt32();
        // Example: a version 0 record holds 34 ints, so without this check every read after
        // Interact would take the next action's value and the last read would consume four bytes
        // beyond the record.
        if (version >= 1)
        {
            InteractWithNightMessage.Code = (KeyCode)reader.ReadInt32();
        }
		MoveBack.Code = (KeyCode)reader.ReadInt32();
		MoveForward.Code = (KeyCode)reader.ReadInt32();
		OpenCraftWindow.Code = (KeyCode)reader.ReadInt32();
		OpenInventoryWindow.Code = (KeyCode)reader.ReadInt32();
		OpenLog.Code = (KeyCode)reader.ReadInt32();
		OpenMapWindow.Code = (KeyCode)reader.ReadInt32();
		OpenTasksWindow.Code = (KeyCode)reader.ReadInt32();
		PauseGame.Code = (KeyCode)reader.ReadInt32();
		Reload.Code = (KeyCode)reader.ReadInt32();
		SelectFarmingToolsSlot.Code = (KeyCode)reader.ReadInt32();
		SelectKnifeWeaponSlot.Code = (KeyCode)reader.ReadInt32();
		SelectLightWeaponSlot.Code = (KeyCode)reader.ReadInt32();
		SelectNextWeapon.Code = (KeyCode)reader.ReadInt32();
		SelectPreviousWeapon.Code = (KeyCode)reader.ReadInt32();
		SelectUnarmedWeapon.Code = (KeyCode)reader.ReadInt32();
		Sprint.Code = (KeyCode)reader.ReadInt32();
		StrafeLeft.Code = (KeyCode)reader.ReadInt32();
		StrafeRight.Code = (KeyCode)reader.ReadInt32();
		UseBeltSlot1.Code = (KeyCode)reader.ReadInt32();
		UseBeltSlot2.Code = (KeyCode)reader.ReadInt32();
		UseBeltSlot3.Code = (KeyCode)reader.ReadInt32();
		UseBeltSlot4.Code = (KeyCode)reader.ReadInt32();
		UseBeltSlot5.Code = (KeyCode)reader.ReadInt32();
		UseBeltSlot6.Code = (KeyCode)reader.ReadInt32();
		UseBeltSlot7.Code = (KeyCode)reader.ReadInt32();
		UseCurrentShortcut.Code = (KeyCode)reader.ReadInt32();
		UseThrowableWeapon.Code = (KeyCode)reader.ReadInt32();
	}

    /// <summary>
    /// Runs after the field initializers, so every HotKeyData referenced here already exists; this
    /// list order is separate from the Save/Load order and can change without affecting stored
    /// data.
    /// </summary>
    public HotKeySettingsData()
    {
		ConfigurableKeysList = new List<HotKeyData>()
		{
			MoveForward, MoveBack, StrafeLeft, StrafeRight, 
			Crouch, Sprint, Fire, Reload, SelectNextWeapon, 
			SelectPreviousWeapon, UseThrowableWeapon, ChangeThrowableWeapon, Interact, InteractWithNightMessage, 
			Cancel, Confirm, UseCurrentShortcut, OpenInventoryWindow, OpenCraftWindow, OpenLog, OpenMapWindow, OpenTasksWindow, 
			UseBeltSlot1, UseBeltSlot2, UseBeltSlot3, UseBeltSlot4, UseBeltSlot5, UseBeltSlot6, UseBeltSlot7, 
			SelectUnarmedWeapon, SelectKnifeWeaponSlot, SelectFarmingToolsSlot, SelectLightWeaponSlot,
		};
    }
}
