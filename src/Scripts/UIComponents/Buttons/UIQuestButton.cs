/*
 * Shows a quest task as a button whose background sprite and box collider widen to fit the printed
 * title. Awake records the starting sprite and collider widths, and both the CurrentQuest setter
 * and BackgroundWidth measure growth from them, so Awake must run before either is used.
 */
using UnityEngine;

public class UIQuestButton : UICustomButton 
{
	private QuestTaskData currentQuest;
	private UISprite background;
	private UILabel label;
	
	private float defaultCollisionWidth;
	private int defaultBackgroundSpriteWidth;
	
	public QuestTaskData CurrentQuest
	{
		get
		{
			return currentQuest;
		}
		
		set
		{
			if (value == currentQuest)
				return;
			
			currentQuest = value;
			if (currentQuest != null)
			{
				string subfolder = string.Empty;
				DynamicIcon = UI.GetTaskIcon(currentQuest.Type, currentQuest.TargetID, out DynamicIconSubFolder, out subfolder);
				Text = currentQuest.IsPrimaryQuest ? currentQuest.HilightedTitle : currentQuest.Title;
				// The label's printed width is added to the background and twice that to the
				// collider: a 50 px title, default background 40 and collider 100 give 90 and 200.
				int deltaWidth = Mathf.RoundToInt(label.printedSize.x);
				background.width = defaultBackgroundSpriteWidth + deltaWidth;
				UI.ResizeBoxColliderX(BoxCollision, defaultCollisionWidth + (deltaWidth << 1));
				changeDefaultBoxColliderWidth(defaultCollisionWidth + (deltaWidth << 1));
			}
			else
			{
				DynamicIcon = null;
			}
			// Keeps the first texture hidden while the button itself is hidden.
			if (Visible == false)
				GetTexture(0).Visible = false;
		}
	}
	
	public int BackgroundWidth
	{
		get
		{
			return background.width;
		}
		
		set
		{
			background.width = value;
			// Same doubling as the quest setter: widening the background from 40 to 90 adds 100 to
			// the collider.
			UI.ResizeBoxColliderX(BoxCollision, defaultCollisionWidth + (value - defaultBackgroundSpriteWidth) * 2);
			changeDefaultBoxColliderWidth(defaultCollisionWidth + (value - defaultBackgroundSpriteWidth) * 2);
		}
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		background = GetSprite(0);
		label = GetLabel(0);
		
		defaultBackgroundSpriteWidth = background.width;
		defaultCollisionWidth = BoxCollision.size.x;
	}
}
