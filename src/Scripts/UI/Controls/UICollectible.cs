/*
 * A clickable item slot that shows an icon or dynamic texture and a label for an Item. A left
 * click runs the OnClick callback. When an item is set, it also collects that item's recipes,
 * stores the one chosen as optimal on ItemInfoWindow and opens the item information window.
 * Visibility changes are pushed to the child widgets and to the 2D box collider.
 */
using System;
using UnityEngine;

public class UICollectible : UIControl
{
	public UISprite Icon;
	public UITexture DynamicTexture;
	public UILabel Label;
	public System.Action OnClick;
	
	public Item CurrentItem;

	/// <summary>
	/// Shared by all instances and cleared before each lookup, so recipes from an earlier click do
	/// not carry into the next selection.
	/// </summary>
	private static BetterList<RecipeData> recipesList = new BetterList<RecipeData>();

	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="UICollectible"/> is visible.
	/// </summary>
	/// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
	public override bool Visible
	{
		get
		{
			return bVisible;
		}

		set
		{
			// Acts only on a real change, so onVisibilityChange and OnBecameInvisible fire once
			// per transition.
			if (bVisible != value)
			{
				bVisible = value;
				
				if (Icon != null)
				{
	                Icon.Visible = bVisible;
				}
                
                if (DynamicTexture != null)
                {
                    DynamicTexture.Visible = bVisible;
                }
                
                Label.Visible = bVisible;
				
				BoxCollider2D boxCollision = BoxCollision;
				boxCollision.enabled = bVisible;

				onVisibilityChange();
			}
		}
	}

	public int ActualDepth
	{
		set
		{
			DynamicTexture.depth = value;
			Label.depth = value;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		
		// Overrides the true set by UIControl.Awake, which therefore has to run first.
		IsClickable = false;
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (DynamicTexture != null)
        {
	        UITexturesManager.Unload(DynamicTexture);
        }
    }

	public override void onClick()
	{
		if (UICamera.currentKey != KeyCode.Mouse0)
		{
			return;
		}

		if (OnClick != null)
		{
			OnClick();
		}

		if (CurrentItem != null)
		{
			recipesList.Clear();
			RecipesManager.S.FindRecipes(CurrentItem.ID, null, ref recipesList);
			ItemInfoWindow.CurrentItemRecipe = RecipesManager.S.SelectOptimalRecipe(ref recipesList);
			UI.ShowItemInformationWindow(CurrentItem);
		}
	}
}
