/*
 * Fills a level-up list button from an item or, failing that, a skill: it sets UserData, the Items
 * or Skills icon folder and the icon, and routes clicks to the owner's OnItemClick.
 */
using UnityEngine;

public class LevelUpWindowListConfigurator : UIListItemConfigurator<UICustomButton>
{
	public LevelUpWindow Owner;
	public Item CurrentItem;
	public Skill CurrentSkill;
	
	public override void UpdateData(UICustomButton control, bool bForced)
	{
		base.UpdateData(control, bForced);
		
		if (CurrentItem != null)
		{
			control.UserData = CurrentItem;
		}
		else
		{
			control.UserData = CurrentSkill;
		}
		
		control.DynamicIconSubFolder = (CurrentItem != null ? "Items" : "Skills");
		control.DynamicIcon = (CurrentItem != null ? CurrentItem.IconName : CurrentSkill.IconName);
		
		control.onClickAction = Owner.OnItemClick;
	}
}
