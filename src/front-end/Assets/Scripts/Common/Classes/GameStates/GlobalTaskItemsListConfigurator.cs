/*
 * Binds a list row to a global task or, if none is set, to a quest task, and shows an empty
 * placeholder when neither is set; Refresh redraws the row only while a control is bound.
 */
using UnityEngine;

public class GlobalTaskItemsListConfigurator : UIListItemConfigurator<UIGlobalTaskItem>
{
    public GlobalTasksWindow Owner;

    public GlobalTaskData CurrentGlobalTask;  
    public QuestTaskData CurrentQuestTask;

    public override void UpdateData(UIGlobalTaskItem control, bool bForced)
    {
        base.UpdateData(control, bForced);

        control.Owner = Owner;

        if (CurrentGlobalTask != null)
        {
            control.CurrentGlobalTask = CurrentGlobalTask;
        }
        else if (CurrentQuestTask != null)
        {
            control.CurrentQuestTask = CurrentQuestTask;
        }
        else
        {
            control.ShowFakeEmptyElement();
        }
    }

    public void Refresh()
    {
        if (CachedControl != null)
        {
            CachedControl.Refresh();
        }
    }
}
