/*
 * Holds the widgets for one requirement entry, with an entry type and data ID that callers set.
 * The Visible override switches the texture, separator, labels and collider together.
 */
using UnityEngine;

public class UIRequiredIngredientInfo : UIControl
{
    public UICustomButton ActionButton;
    public UITexture DynamicTexture;
    public UISprite SeparatorIcon;
    public UILabel PrefixLabel;
    public UILabel PostfixLabel;
    public UILabel AdditionalLabel;
	
	public EntryTypes EntryType { get;set; }
	public int DataID { get;set; }

    public override bool Visible
    {
        get
        {
            return bVisible;
        }

        set
        {
            // Acts only on a real change, so onVisibilityChange fires once per toggle and not on
            // repeated assignments.
            if (bVisible != value)
            {
				bVisible = value;
                DynamicTexture.Visible = bVisible;
                SeparatorIcon.Visible = bVisible;
                PrefixLabel.Visible = bVisible;
                PostfixLabel.Visible = bVisible;
                AdditionalLabel.Visible = bVisible;
                BoxCollision.enabled = bVisible;
                onVisibilityChange();
            }
        }
    }

    /// <summary>
    /// Overridden with an empty body, so the base class's Awake setup does not run for this
    /// control.
    /// </summary>
    protected override void Awake()
    {
    }

    protected override void OnDestroy()
    {
        // The texture is unloaded only when the field is assigned.
        if (DynamicTexture != null)
            UITexturesManager.Unload(DynamicTexture);
    }
    
    public enum EntryTypes
	{
		SIMPLE_INGREDIENT,
		RECIPE_INGREDIENT,
		REQUIRED_CONSTRUCTION,
        REQUIRED_CONSTRUCTION_TRIGGER
	}
}
