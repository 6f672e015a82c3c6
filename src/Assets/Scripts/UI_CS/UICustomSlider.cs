/*
 * Maps a 0..1 factor to the horizontal position of a draggable SliderButton across Background, and
 * optionally fills Bar to match. Clicks and drags read the cursor, convert it into the slider's
 * local space, and assign FactorValue. That clamps the value and repositions the button through
 * SetFactorValue, which raises OnValueChanged. Positioning is skipped until Awake has run
 * initialize.
 */
using UnityEngine;

public class UICustomSlider : UIControl
{
    public UISprite Background;
    public UISprite Bar;
    public UILabel TitleLabel;
    public UILabel MinValueLabel;
    public UILabel MaxValueLabel;
    public UICustomButton SliderButton;
    /// <summary>
    /// Extra width added to the button collider's width, reducing the travel range and shifting
    /// where the button centre starts.
    /// </summary>
    public float SliderWidthDelta;
    public System.Action<UICustomSlider> OnValueChanged = null;
    [SerializeField, HideInInspector]
    private float factorValue = 1.0f;
    /// <summary>
    /// Horizontal offset added to the cursor before conversion, for callers whose cursor reading is
    /// shifted.
    /// </summary>
    private float additionalDragDelta = 0.0f;
    private bool bInitialized = false;
    public float FactorValue
    {
        get
        {
            return this.factorValue;
        }

        // Clamps to 0..1 before storing. Before initialization the value is stored but only
        // applied when Awake runs initialize.
        set
        {
            this.factorValue = Mathf.Clamp01(value);
            this.SetFactorValue(this.factorValue);
        }
    }

    public override bool Visible
    {
        get
        {
            return bVisible;
        }

        set
        {
            if (bVisible != value)
            {
                bVisible = value;

                // Background and SliderButton are used without null checks, so both must be
                // assigned. The other parts are optional.
                Background.Visible = bVisible;
                SliderButton.Visible = bVisible;

                if (Bar != null)
                {
                    Bar.Visible = bVisible;
                }

                if (TitleLabel != null)
                {
                    TitleLabel.Visible = bVisible;
                }

                if (MinValueLabel != null)
                {
                    MinValueLabel.Visible = bVisible;
                }

                if (MaxValueLabel != null)
                {
                    MaxValueLabel.Visible = bVisible;
                }

                onVisibilityChange();
            }
        }
    }
    public void SetAdditionalDragDelta(float delta)
    {
        this.additionalDragDelta = delta;
    }

    protected override void Awake()
    {
        base.Awake();
        if (!bInitialized)
        {
            initialize();
        }
    }

    /// <summary>
    /// Registers this slider as SliderButton's drag-and-drop listener, then places the button for
    /// the serialized factor.
    /// </summary>
    private void initialize()
    {
        SliderButton.DragAndDropEventsListener = this;
        this.bInitialized = true;
        this.SetFactorValue(this.factorValue);
    }

    /// <summary>
    /// Button centre x = round(bgX + (btnW + delta) / 2 + f * (bgW - btnW - delta)), e.g. bgX 0,
    /// btnW 20, delta 0, bgW 220 gives 10 at f 0, 110 at f 0.5 and 210 at f 1.
    /// </summary>
    private void SetFactorValue(float factor)
    {
        if (!bInitialized)
        {
            return;
        }

        float x = Mathf.Round(Background.cachedTransform.localPosition.x + (SliderButton.BoxCollision.size.x + SliderWidthDelta) * 0.5f + Mathf.Clamp01(factor) * (Background.width - SliderButton.BoxCollision.size.x - SliderWidthDelta));
        UI.RepositionX(SliderButton, x, true);
        if (Bar != null)
        {
            float realX = x;
            // When Background sits left of the origin, its offset is added back so the fill ratio
            // is measured from Background's left edge.
            if (Background.cachedTransform.localPosition.x < 0.0f)
            {
                realX += -Background.cachedTransform.localPosition.x;
            }
            Bar.fillAmount = realX / Background.width;
        }

        // Fires on every positioning, including initialization and each drag step, even if the
        // factor did not change.
        if (OnValueChanged != null)
        {
            OnValueChanged(this);
        }
    }

    /// <summary>
    /// A left click jumps the button to the cursor by reusing the drag path.
    /// </summary>
    public override void onClick()
    {
        if (UICamera.currentKey != KeyCode.Mouse0)
        {
            return;
        }

        this.onDrag(null, Vector2.zero);
    }

    public override void onDrag(GameObject draggedObject, Vector2 delta)
    {
        if (UICamera.currentKey != KeyCode.Mouse0)
        {
            return;
        }

        Vector2 cursorPos = UI.GetCursorPosition();
        cursorPos.x += additionalDragDelta;
        // Subtracts the x offsets of this transform and its parents up to, but not including, the
        // first one with a UIAnchor, bringing the cursor into the same space as Background's local
        // position.
        for (Transform item = transform; item != null; item = item.parent)
        {
            if (((UIAnchor)item.GetComponent<UIAnchor>()) != null)
            {
                break;
            }
            else
            {
                cursorPos.x -= item.localPosition.x;
            }
        }
        // Inverts the positioning formula so the cursor lands on the button centre, e.g. cursor
        // 110 with the sizes above gives x 120 and factor (120 - 0 - 20) / 200 = 0.5.
        float x = cursorPos.x + (SliderButton.BoxCollision.size.x + SliderWidthDelta) * 0.5f;
        this.FactorValue = (x - Background.cachedTransform.localPosition.x - SliderButton.BoxCollision.size.x - SliderWidthDelta) / (Background.width - SliderButton.BoxCollision.size.x - SliderWidthDelta);
    }
}
