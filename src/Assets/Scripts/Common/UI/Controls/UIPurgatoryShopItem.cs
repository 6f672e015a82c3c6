/*
 * Displays one purgatory shop offer (an item, a recipe's result or a set) with its amount,
 * skill-point cost and a buy button. Assigning Data resolves the item, loads its icon and greys
 * the entry out when the player cannot afford it. Clicking opens an info window, and the buy
 * button hands the offer to UIPurgatory.
 */
using UnityEngine;
using System;

public class UIPurgatoryShopItem : UIControl
{
	private enum PurchaseStates
	{
		DEFAULT,
		NOT_ENOUGH_SKILL_POINTS,
	}

	public UISprite							Background;
	public UITexture						DynamicTexture;
	public UILabel							AmountLabel;
	public UILabel							CostLabel;
	public Transform						AnimationStartPoint;
	public UICustomButton					PurchaseButton;

	private DayShopData data;
	private Item currentItem;

	public override bool Visible
	{
		get { return bVisible; }
		set
		{
			if (bVisible != value)
			{
				bVisible = value;

				Background.Visible		= bVisible;
				DynamicTexture.Visible	= bVisible;
				AmountLabel.Visible		= bVisible;
				CostLabel.Visible		= bVisible;
				PurchaseButton.Visible	= bVisible;
				BoxCollider2D bc		= BoxCollision;
				bc.enabled				= bVisible;

				onVisibilityChange();
			}
		}
	}

	public DayShopData Data
	{
		get { return data; }
		// There is no change check, so reassigning the same data re-evaluates affordability
		// against the current skill points.
		set
		{
			data			= value;
			switch (data.Type)
			{
				case DayShopData.EntityTypes.ITEM :
					// Looks the item up in the shops first and falls back to the artifact
					// descriptions; a recipe resolves to the item it produces.
					currentItem	= ShopsManager.S.GetAnyShopItem(data.EntityID);
					if (currentItem == null) currentItem	= ArtifactsDescriptions.S.GetItemByID(data.EntityID);
				break;

				case DayShopData.EntityTypes.RECIPE : 
					RecipeData recipe	= RecipesManager.S[data.EntityID];
					currentItem			= ShopsManager.S.GetAnyShopItem(recipe.ResultingItemID);
					if (currentItem == null) currentItem	= ArtifactsDescriptions.S.GetItemByID(recipe.ResultingItemID);
				break;
			}

			string iconName = string.Empty;
			if (data.Type == DayShopData.EntityTypes.SET) iconName = data.SetIconName;
			else if (currentItem != null) iconName	= currentItem.IconName;
			if (iconName.Length > 0)
			{
				UI.LoadDynamicTexture(DynamicTexture, "/Items/" + iconName);
			}
			else
			{
				UITexturesManager.Unload(DynamicTexture);
			}
			// The amount is shown, for example as "x3", only when it is above 1.
			AmountLabel.text		= (data.Amount > 1) ? ("x" + data.Amount) : string.Empty;
			CostLabel.text			= data.CostInSkillPoints.ToString();
			// Affordable when cost is at most the skill points. A cost of 5 with 3 points gives
			// phase NOT_ENOUGH_SKILL_POINTS, a disabled button, a grey icon and half-alpha labels.
			bool purchasable		= (data.CostInSkillPoints <= GlobalPlayerData.S.SkillPoints);

			int phase				= (int)(purchasable ? PurchaseStates.DEFAULT : PurchaseStates.NOT_ENOUGH_SKILL_POINTS);
			Background.Phase		= phase;
			PurchaseButton.Phase	= phase;

			PurchaseButton.IsDisabled	= !purchasable;

			DynamicTexture.color			= purchasable ? Color.white : Color.grey;
			Color color						= AmountLabel.color;
			color.a							= purchasable ? 1.0f : 0.5f;
			AmountLabel.color				= color;
			color							= CostLabel.color;
			color.a							= purchasable ? 1.0f : 0.5f;
			CostLabel.color					= color;
		}
	}

	public override void onClick()
	{
		// Only left-button clicks open info; a set opens its own window, and other types need a
		// resolved item.
		if (UICamera.currentKey != KeyCode.Mouse0) return;
		
		if (data.Type == DayShopData.EntityTypes.SET)
		{
			SetInfoWindow.Show(data, null);
		}
		else if (currentItem != null)
		{
			UI.ShowItemInformationWindow(currentItem);
		}
	}

	protected override void Awake()
	{
		base.Awake();

		PurchaseButton.Text					= Locale.Instance.Get("UI/Services/Buy");
		PurchaseButton.onClickAction		= delegate (UICustomButton button)
		{
			UIPurgatory.Instance.PurchaseItem(this, data);
		};
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		UITexturesManager.Unload(DynamicTexture);
	}
}
