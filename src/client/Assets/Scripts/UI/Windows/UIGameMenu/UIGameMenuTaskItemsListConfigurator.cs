/*
 * Passes one data source to a task list item, chosen in a fixed order: global task, then quest
 * task, then adventure, then adventure requirement. Only the first non-null one reaches the
 * control, so with both a quest task and an adventure set, only the quest task is shown. With none
 * set, the item shows an empty placeholder.
 */
using UnityEngine;

public class UIGameMenuTaskItemsListConfigurator : UIListItemConfigurator<UIMenuTaskItem>
{
  public GlobalTaskData CurrentGlobalTask;
  public QuestTaskData CurrentQuestTask;

  public MapDescription CurrentAdventure;
  public AdventureRequirement CurrentAdventureRequirement;

  public override void UpdateData(UIMenuTaskItem control, bool bForced)
  {
    base.UpdateData(control, bForced);
    if (this.CurrentGlobalTask != null)
    {
      control.CurrentGlobalTask = this.CurrentGlobalTask;
    }
    else if (this.CurrentQuestTask != null)
    {
      control.CurrentQuestTask = this.CurrentQuestTask;
    }
    else if (this.CurrentAdventure != null)
    {
      control.CurrentAdventure = this.CurrentAdventure;
    }
    else if (this.CurrentAdventureRequirement != null)
    {
      control.CurrentAdventureRequirement = this.CurrentAdventureRequirement;
    }
    else
    {
      control.ShowFakeEmptyElement();
    }
  }
}
