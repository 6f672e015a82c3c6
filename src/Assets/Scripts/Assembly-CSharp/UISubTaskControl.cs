/*
 * Shows one sub-task as an icon and, on a left click, as a message box. Assigning SubTask picks
 * the sprite phase from the sub-task's type (and, for item bans, the banned item type) and tints
 * the icon when the sub-task has failed. The icon only updates when SubTask is assigned again.
 */
using System;
using UnityEngine;


/// <summary>
/// Defines a UI sub task control.
/// </summary>
public class UISubTaskControl : UIControl
{
	/// <summary>
	/// The declared order gives the integer phase passed to Icon.Phase, starting at 0, so
	/// reordering members changes which frame is shown.
	/// </summary>
	private enum IconStates
	{
		FAST_COMPLETION = 0,
		NO_DIRECT_DAMAGE,
		TAKE_NO_DAMAGE_FROM_BOTS,
		FORBID_MELEE_WEAPON_USAGE,
		FORBID_RANGED_WEAPON_USAGE,
		FORBID_HEALH_KIT_USAGE,
		FORBID_REMEDY_USAGE,
		FORBID_EXPLOSIVE_USAGE,
		FORBID_SIREN_USAGE,
	}
	
	public UISprite Icon = null;		// Specifies the icon sprite.
	
	private SubTaskData subTask = null;	// The sub task.


	/// <summary>
	/// Gets or sets the sub task.
	/// </summary>
	/// <value>The sub task.</value>
	public SubTaskData SubTask
	{
		get
		{
			return subTask;
		}
		
		set
		{
			subTask = value;
			
			// A null sub-task hides the icon and skips the rest, leaving the old phase and color
			// in place.
			Icon.Visible = (subTask != null);
			if(Icon.Visible)
			{
				// A type or banned item type not matched below leaves Phase at its earlier value.
				switch(subTask.Type)
				{
				case SubTaskData.Types.FAST_COMPLETION:
					Icon.Phase = (int)IconStates.FAST_COMPLETION;
					break;
					
				case SubTaskData.Types.NO_DIRECT_DAMAGE:
					Icon.Phase = (int)IconStates.NO_DIRECT_DAMAGE;
					break;
					
				case SubTaskData.Types.NO_DAMAGE_FROM_BOTS:
					Icon.Phase = (int)IconStates.TAKE_NO_DAMAGE_FROM_BOTS;
					break;
					
				case SubTaskData.Types.FORBID_ITEMS_USAGE:
					switch(subTask.ForbiddenItemUsageType)
					{
					case Item.Types.EXPLOSIVE:
						Icon.Phase = (int)IconStates.FORBID_EXPLOSIVE_USAGE;
						break;
						
					case Item.Types.HEALTH_KIT:
						Icon.Phase = (int)IconStates.FORBID_HEALH_KIT_USAGE;
						break;
						
					case Item.Types.REMEDY:
						Icon.Phase = (int)IconStates.FORBID_REMEDY_USAGE;
						break;
						
					case Item.Types.SIREN:
						Icon.Phase = (int)IconStates.FORBID_SIREN_USAGE;
						break;
						
					case Item.Types.WEAPON:
						// If the melee flag is true, the phase is 3 (melee ban); if false, it is 4
						// (ranged ban).
						Icon.Phase = subTask.IsMeleeWeaponUsageForbidden ? (int)IconStates.FORBID_MELEE_WEAPON_USAGE : (int)IconStates.FORBID_RANGED_WEAPON_USAGE;			
						break;
					}
					break;
				}
					
				Icon.color = subTask.State == BaseTaskData.States.FAILED ? UIColors.Instance.FailedSubTaskColor : Color.white;
			}
		}
	}
	
	
	/// <summary>
	/// Raises the click event.
	/// </summary>
	public override void onClick()
	{
		if(UICamera.currentKey != KeyCode.Mouse0)
		{
			return;
		}
		
		if(subTask == null)
		{
			return;
		}
		
		UIMessageBoxSettings settings = new UIMessageBoxSettings();
		settings.Mode = UIMessageBox.Modes.OK;
		settings.Message = subTask.Description;
		
		// For a failed sub-task the text becomes the description, a space, then the localized
		// failure note.
		if(subTask.State == BaseTaskData.States.FAILED)
		{
			settings.Message += " " + Locale.Instance.Get("UI/Tasks/FailedSubTask");
		}
		
		settings.LeftButtonText = Locale.Instance.Get("UI/Global/Ok");
		
		UIMessageBox.Show(settings);
	}
}
