/*
 * Renders one log entry: an info icon chosen by message type and a description built for each
 * entry type from localized text and quest data. SetData marks a new entry as viewed once it has
 * been displayed.
 */
using UnityEngine;

public class UILogItem : UIControl
{
	public UISprite			Background;
	public UITexture		DynamicTexture;
	public UILabel			DescriptionLabel;

	/// <summary>
	/// Hiding also disables the collider, so a hidden item takes no clicks.
	/// </summary>
	public override bool Visible
	{
		get { return bVisible; }
		set
		{
			if (bVisible != value)
			{
				bVisible = value;

				Background.Visible			= bVisible;
				DynamicTexture.Visible		= bVisible;
				DescriptionLabel.Visible	= bVisible;
				BoxCollider2D bc			= BoxCollision;
				bc.enabled					= bVisible;

				onVisibilityChange();
			}
		}
	}

	public void SetData(LogEntry entry)
	{
		UI.LoadInfoTexture(DynamicTexture, entry.MessageType);

		// An entry type not listed here leaves the previous text in the label.
		switch (entry.EntryType)
		{
			case LogEntry.EntryTypes.HELPER_MESSAGE : 			
				// Literal backslash-n sequences in the localized text become real line breaks
				// before hot-key data is injected.
				string msg = Locale.Instance.Get(entry.MessageLocalizationKey).Replace("\\n", "\n");
				UI.InjectHotKeysData(ref msg);
				DescriptionLabel.text = msg;
				break;

			case LogEntry.EntryTypes.QUEST_TASK_CONCLUSION : 	
				QuestTaskDescriptor td			= QuestTasksSettings.S.GetQuestDescriptor(entry.ID);
				QuestTaskData tdd				= td.GenerateTask(GameClient.player, false);
				// Only tasks with a highlighted title get the prefix: the title, the localized
				// conclusion prefix, then a blank line before the completion message.
				string conclusionTitlePrefix	= (tdd.HilightedTitle.Length > 0) ? tdd.HilightedTitle + " " + Locale.Instance.Get("UI/QuestTask/ConclusionPrefix") + "\n\n" : string.Empty;
				DescriptionLabel.text			= conclusionTitlePrefix + UI.GetQuestCompletionMessage(entry.ID).Replace("\\n", "\n");
				break;

			case LogEntry.EntryTypes.QUEST_TASK_DELIVERY_MESSAGE : 	
				QuestTaskDescriptor qd				= QuestTasksSettings.S.GetQuestDescriptor(entry.ID);
				QuestTaskData qdd					= qd.GenerateTask(GameClient.player, false);
				string deliveryConclusionTitlePrefix= (qdd.HilightedTitle.Length > 0) ? qdd.HilightedTitle + " " + Locale.Instance.Get("UI/QuestTask/DeliveryPrefix") + "\n\n" : string.Empty;
				DescriptionLabel.text				= deliveryConclusionTitlePrefix + UI.GetQuestDeliveryMessage(entry.ID).Replace("\\n", "\n");
				break;

			case LogEntry.EntryTypes.QUEST_TASK_DESCRIPTION : 	
				QuestTaskDescriptor task	= QuestTasksSettings.S.GetQuestDescriptor(entry.ID);
				QuestTaskData taskData 		= task.GenerateTask(GameClient.player, false);
				string desc					= taskData.Description;

				string completionMessage 	= UI.GetQuestCompletionMessage(entry.ID, string.Empty);
				// When the task has both a highlighted title and a completion message, the
				// localized prefix is inserted after the first line, so "Title\nBody" becomes
				// "Title <prefix>\nBody". A description with no line break stays unchanged.
				if (taskData.HilightedTitle.Length > 0 && completionMessage.Length > 0)
				{
					int descStartIndex	= taskData.Description.IndexOf('\n');
					if (descStartIndex != -1)
					{
						desc			= desc.Substring(0, descStartIndex) + " " + Locale.Instance.Get("UI/QuestTask/DescriptionPrefix") + desc.Substring(descStartIndex, desc.Length - descStartIndex);
					}
				}

				DescriptionLabel.text		= desc;
				break;
		}

		if (entry.IsNew) GameClient.player.PlayerData.MarkLogEntryAsViewed(entry);
	}
	
	protected override void OnDestroy()
	{
		UITexturesManager.Unload(DynamicTexture);
	}
}
