/*
 * A check button that keeps a checked flag on top of UICustomButton. A left click toggles it, and
 * checked buttons draw with the custom state's sprites, colors and offsets and keep the label
 * offset. With GroupCheckButtons set, the siblings under one parent act as a radio group through a
 * shared CheckButtonsGroup. Every change of IsChecked ends in onCheckedStateChanged, which raises
 * onCheckAction. ExecuteInEditMode makes its Unity callbacks run in the editor as well.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
public class UICheckButton : UICustomButton
{
    public enum Phases { Normal }

    public bool GroupCheckButtons;

    public UISprite PressedState;

    public CheckButtonsGroup ButtonsGroup;

    private bool bChecked;

    public Action<UICheckButton> onCheckAction;

    public bool IsUncheckingAllowed = true;

    public virtual bool IsChecked
    {
        get
        {
            return bChecked;
        }
        set
        {
            // Disabled buttons ignore set attempts, and setting the current value does nothing, so
            // callbacks run only on real changes.
            if (IsDisabled)
            {
                return;
            }

            if (bChecked == value)
            {
                return;
            }
            
            bChecked = value;
            synchronizeState();

            if (GroupCheckButtons)
            {
                if (ButtonsGroup == null)
                {
                    // The group component lives on the parent and is created on first use.
                    CheckButtonsGroup.GetOrCreate(this);
                }

                if (bChecked)
                {
                    // Unchecking the previous button runs its setter, which clears
                    // CurrentCheckedButton because the slot pointed to that button; this button
                    // then takes the slot.
                    if (ButtonsGroup.CurrentCheckedButton != null)
                    {
                        ButtonsGroup.CurrentCheckedButton.IsChecked = false;
                    }

                    ButtonsGroup.CurrentCheckedButton = this;
                }
                else if (ButtonsGroup.CurrentCheckedButton == this)
                {
                    ButtonsGroup.CurrentCheckedButton = null;
                }
            }
            else if (ButtonsGroup != null)
            {
                // A button taken out of grouping drops its group, which is destroyed once no
                // sibling uses it.
                CheckButtonsGroup.Remove(this);
            }

            onCheckedStateChanged();
        }
    }

    protected override int CurrentStateIndex
    {
        get
        {
            // Index 3 is the checked state; otherwise the base state applies.
            return IsChecked ? 3 : base.CurrentStateIndex;
        }
    }

    public override void onClick()
    {
        // Non-left clicks never toggle; a right click only raises onRightClickAction on a
        // clickable, enabled button.
        if (UICamera.currentKey != KeyCode.Mouse0)
        {
            if (onRightClickAction != null && UICamera.currentKey == KeyCode.Mouse1 && IsClickable && !IsDisabled)
            {
                onRightClickAction(this);
            }

            return;
        }

        base.onClick();

        if (IsClickable && !IsDisabled)
        {
            // When unchecking is not allowed, a click on a checked button changes nothing and
            // onClickAction is not raised.
            if (!IsChecked || IsUncheckingAllowed)
            {
                IsChecked = !IsChecked;

                if (onClickAction != null)
                {
                    onClickAction(this);
                }
            }
        }
        else if (IsClickable && IsDisabled && onDisabledClickAction != null)
        {
            onDisabledClickAction(this);
        }
    }

    protected override bool isLabelOffsetNeeded()
    {
        return base.isLabelOffsetNeeded() || IsChecked;
    }

    protected virtual void onCheckedStateChanged()
    {
        if (onCheckAction != null)
        {
            onCheckAction(this);
        }
    }

    protected override void onSpriteNameUpdate(UISprite sprite, int layer)
    {
        // The checked look applies to every layer except the PressedState sprite while pressed,
        // which falls through to the base look.
        if (!IsDisabled && IsChecked && (sprite != PressedState || !IsPressed))
        {
            if (curPhaseData == null)
                curPhaseData = phasesList[curPhase];

            sprite.spriteName = curPhaseData.CustomSpriteNames[layer];
            sprite.MakePixelPerfect();
            if (bChangeAlphaWhenHilighted)
                sprite.alpha = bHilighted ? 0.5f : 1.0f;
            // CustomStateColors needs an entry for each layer when UseStateColors is set; offsets,
            // by contrast, are only added for layers within CustomStateOffsets.
            if (UseStateColors)
            {
                Color col = curPhaseData.CustomStateColors[layer];
                sprite.SetColor(col.r, col.g, col.b, sprite.alpha);
            }
            if (UseStateOffsets && layer < curPhaseData.CustomStateOffsets.Count)
            {
                Vector2 defaultOffset = spritesOffsetsList[layer];
                Vector2 offset = curPhaseData.CustomStateOffsets[layer];
                // The custom offset is added to the layer's default offset from
                // spritesOffsetsList: a default of (10,0) plus a custom (0,-2) gives (10,-2).
                UI.RepositionXY(sprite, defaultOffset.x + offset.x, defaultOffset.y + offset.y);
            }
        }
        else
        {
            base.onSpriteNameUpdate(sprite, layer);
        }
    }

    protected override void onTextureNameUpdate(UITexture texture, int layer)
    {
        if (!IsDisabled && IsChecked)
        {
            if (curPhaseData == null)
                curPhaseData = phasesList[curPhase];

            // For texture layers, the custom sprite name is loaded as a dynamic texture.
            SetDynamicTexture(texture, curPhaseData.CustomSpriteNames[layer]);
            if (UseStateColors)
            {
                Color col = curPhaseData.CustomStateColors[layer];
                texture.SetColor(col.r, col.g, col.b, texture.alpha);
            }
            if (UseStateOffsets && layer < curPhaseData.CustomStateOffsets.Count)
            {
                Vector2 defaultOffset = spritesOffsetsList[layer];
                Vector2 offset = curPhaseData.CustomStateOffsets[layer];
                UI.RepositionXY(texture, defaultOffset.x + offset.x, defaultOffset.y + offset.y);
            }
        }
        else
        {
            base.onTextureNameUpdate(texture, layer);
        }
    }
}
