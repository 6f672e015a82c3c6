using UnityEngine;


/// <summary>
/// Defines a UI throwable button.
/// </summary>
public class UIThrowableButton : UICustomButton
{
	// The current item.
	private Item currentItem = null;


	/// <summary>
	/// Gets or sets the current item.
	/// </summary>
	/// <value>The item.</value>
	public Item CurrentItem
	{
		get
		{
			return currentItem;
		}
		
		set
		{	
			if(currentItem != value)
			{
				currentItem = value;

				// A cleared item removes the icon name.
				DynamicIcon = currentItem != null ? currentItem.IconName : null;
				// While the button is hidden, its normal texture is kept hidden after the icon
				// changes.
				if(!Visible)
				{
					GetTexture(UITexture.States.NORMAL).Visible = false;
				}
				
				Refresh();
			}
		}
	}
	
	
	/// <summary>
	/// Refreshs this instance.
	/// </summary>
	public void Refresh()
	{
		if(currentItem == null)
		{
			Text = string.Empty;
		}
		else
		{
			// Shows this item's own Amount, not an inventory total.
			Text = currentItem.Amount.ToString();
		}
	}
	
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		
		Text = string.Empty;
		
		DynamicIconSubFolder = "Items";
	}
}
