using UnityEngine;

/// <summary>
/// A slot of the laboratory's transmutation: it holds the item put on it (the item stays where it is, nothing is equipped)
/// and shows its icon; dragging the item out of it takes it off again.
/// </summary>
public class UITransmuteSlotButton : UICheckButton
{
	private Item currentItem = null;
	private string emptySlotIconName = string.Empty;

	/// <summary>
	/// The type of the items the slot takes.
	/// </summary>
	public Item.Types ItemType { get; private set; }

	public Item CurrentItem
	{
		get
		{
			return currentItem;
		}

		set
		{
			currentItem = value;
			UserData = currentItem;
			DynamicIcon = currentItem != null ? currentItem.IconName : emptySlotIconName;
		}
	}

	protected override void Awake()
	{
		base.Awake();

		DynamicIconSubFolder = "Items";
	}

	public void Initialize(Item.Types itemType, string emptyIconName)
	{
		ItemType = itemType;
		emptySlotIconName = emptyIconName;
		CurrentItem = currentItem;
	}

	public override void onDrag(GameObject draggedObject, Vector2 delta)
	{
		if (UICamera.currentKey != KeyCode.Mouse0 || currentItem == null)
		{
			return;
		}

		UIWindowsManager.GetOpenedWindow<LaboratoryWindow>().ProcessDragging(this, currentItem, delta, LaboratoryWindow.DNDMode.REMOVE_ITEM);
	}
}
