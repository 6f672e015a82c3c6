using UnityEngine;

/// <summary>
/// Container for additional logic for recipes.
/// </summary>
public class UIIngredientSlotButton : UICheckButton
{
	/// <summary>
	/// Идентификатор ингредиента.
	/// </summary>
	public int ItemID = -1;

	/// <summary>
	/// Awake is always called before any Start functions.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		// The slot is display-only and cannot be clicked.
		this.IsClickable = false;
		this.DynamicIconSubFolder = "Items";
	}

	/// <summary>
	/// Refresh this instance.
	/// </summary>
	public void Refresh()
	{
		Item itemToInfo = null;
		// A negative ItemID means an empty slot, and the icon is cleared. Shops are checked first,
		// then artifact descriptions.
		if (ItemID >= 0)
		{
			itemToInfo = ShopsManager.S.GetAnyShopItem(ItemID);
			if (itemToInfo == null)
			{
				itemToInfo = ArtifactsDescriptions.S.GetItemByID(ItemID);
			}
		}

		// An empty icon name is treated as no icon.
		this.DynamicIcon = itemToInfo == null || itemToInfo.IconName.Length <= 0 ? null : itemToInfo.IconName;
	}

	public override void onDrag(GameObject draggedObject, Vector2 delta)
	{
		if (UICamera.currentKey != KeyCode.Mouse0)
		{
			return;
		}

		if (ItemID < 0)
		{
			return;
		}
	}
}
