/*
 * A row showing a characteristic's name and value, with an optional old value, arrow and
 * separator.
 */
using UnityEngine;
using System;

public class UICharacteristic : UIControl
{
    public UILabel NameLabel;
    public UILabel ValueLabel;
    public UILabel OldValueLabel;
    public UISprite ArrowIcon;
    public UISprite SeparatorIcon;

    [NonSerialized]
    [HideInInspector]
    public float DefaultValueLabelXPosition;

    public override bool Visible
    {
        get
        {
            return bVisible;
        }
        set
        {
            // Only a real change updates the widgets; the three optional widgets are null-checked.
            if (bVisible != value)
            {
                bVisible = value;

                NameLabel.Visible = bVisible;
                ValueLabel.Visible = bVisible;

                if (OldValueLabel != null)
                {
                    OldValueLabel.Visible = bVisible;
                }

                if (ArrowIcon != null)
                {
                    ArrowIcon.Visible = bVisible;
                }

                if (SeparatorIcon != null)
                {
                    SeparatorIcon.Visible = bVisible;
                }

                // The collider is enabled only while the row is visible, so hit tests through it
                // stop while the row is hidden.
                BoxCollider2D col = BoxCollision;
                col.enabled = bVisible;

                onVisibilityChange();
            }
        }
    }

	public void Initialize()
    {
        // Clears all three texts and hides the arrow and separator. Unlike Visible, this needs
        // OldValueLabel, ArrowIcon and SeparatorIcon to be assigned.
        NameLabel.text = string.Empty;
        OldValueLabel.text = string.Empty;
        ValueLabel.text = string.Empty;
        ArrowIcon.Visible = false;
        SeparatorIcon.Visible = false;
    }

    protected override void Awake()
    {
        // Records the value label's local x at load; the field is NonSerialized, so it is
        // recomputed each time rather than saved.
        DefaultValueLabelXPosition = ValueLabel.cachedTransform.localPosition.x;
    }

    protected override void OnDestroy() {}
}
