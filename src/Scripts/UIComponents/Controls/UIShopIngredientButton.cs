/*
 * Shows a stack of shop items as a check button. Refresh sums amount and weight over ItemsStack
 * and takes the icon, title and info text from the first item. The Visible override switches every
 * label, both inner buttons and the collider together. Awake localizes the inner button texts,
 * wires their click handlers, sets the icon subfolder and marks the button itself as not
 * clickable.
 */
using UnityEngine;

public class UIShopIngredientButton : UICheckButton
{
    public UILabel AmountLabel;
    public UILabel InfoLabel;
    public UILabel TitleLabel;
    public UILabel WeightLabel;
    public UICustomButton ActionButton;
    public UICustomButton InfoButton;

    public BetterList<Item> ItemsStack;

    public ShopWindow Owner;

    public bool DisableDragAndDrop;

    public override bool Visible
    {
        get
        {
            return base.Visible;
        }
        set
        {
            if (base.Visible != value)
            {
                base.Visible = value;

                AmountLabel.Visible = value;
                InfoLabel.Visible = value;
                TitleLabel.Visible = value;
                WeightLabel.Visible = value;
                ActionButton.Visible = value;
                InfoButton.Visible = value;

                BoxCollision.enabled = value;

                onVisibilityChange();
            }
        }
    }

    public void Refresh()
    {
        // The first item stands for the whole stack, and an empty stack gives null, which leads to
        // empty texts below.
        Item firstItem = ItemsStack.size > 0 ? ItemsStack.buffer[0] : null;

        // An empty IconName clears the icon instead of loading a blank name.
        DynamicIcon = firstItem != null && firstItem.IconName.Length > 0 ? firstItem.IconName : null;

        int count = 0;
        int weight = 0;

        for (int i = 0; i < ItemsStack.size; i++)
        {
            Item item = ItemsStack.buffer[i];
            count += item.Amount;
            weight += item.Weight;
        }

        // Shown only for totals above one: items with amounts 1 and 2 give "x3", and a single item
        // with amount 1 gives nothing.
        AmountLabel.text = count > 1 ? "x" + count : string.Empty;
        InfoLabel.text = firstItem != null ? firstItem.Information : string.Empty;
        // The summed Weight is divided by 1000 and printed with two decimals before the localized
        // kilogram unit: 2500 gives "2.50".
        WeightLabel.text = (weight / 1000.0f).ToString("0.00") + ' ' + Locale.Instance.Get("UI/Characteristics/Kg");

        // The title comes from the item, then from a localized name looked up by its non-negative
        // ID, and is otherwise left empty.
        if (firstItem != null && firstItem.Title.Length > 0)
        {
            TitleLabel.text = firstItem.Title;
        }
        else if (firstItem != null && firstItem.ID >= 0)
        {
            TitleLabel.text = Locale.Instance.Get("ID/" + ItemIdentifiers.S.GetValue(firstItem.ID));
        }
        else
        {
            TitleLabel.text = string.Empty;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        ActionButton.Text = Locale.Instance.Get("UI/Craft/InsertIngredient");
        ActionButton.onClickAction = onActionButtonClick;

        InfoButton.onClickAction = onInfoButtonClick;
        InfoButton.Text = Locale.Instance.Get("UI/Inventory/Info");

        // Icon names from Refresh are resolved in the "Items" subfolder.
        DynamicIconSubFolder = "Items";

        IsClickable = false;
    }

    private void onActionButtonClick(UICustomButton button)
    {
        if (ItemsStack.size > 0)
        {

        }
    }

    private void onInfoButtonClick(UICustomButton button)
    {
        if (ItemsStack.size > 0)
        {
            UI.ShowItemInformationWindow(ItemsStack.buffer[0]);
        }
    }

    public override void onDrag(GameObject draggedObject, Vector2 delta)
    {
        if (UICamera.currentKey != KeyCode.Mouse0)
        {
            return;
        }

        // Dragging needs the left mouse button, drag and drop not disabled, and at least one item.
        if (DisableDragAndDrop || ItemsStack.size == 0)
        {
            return;
        }
    }
}
