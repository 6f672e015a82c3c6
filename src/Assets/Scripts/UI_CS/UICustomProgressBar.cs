/*
 * Draws a value between a minimum and a maximum as a sprite whose width scales with the fill
 * factor, with optional value, separator and maximum labels. SetProgress is the entry point. When
 * the value grows, the main Bar keeps its old width while AnimatedBar is driven by the
 * interpolator toward the new value, and LateUpdate commits the value to Bar when the animation
 * ends. When the value shrinks, Bar is updated at once and AnimatedBar animates from the old value
 * down. Awake captures the width limits and must run before SetProgress has any effect.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class UICustomProgressBar : UIControl
{
    public UISprite Background;
    public UISprite Bar;
    public UISprite AnimatedBar;
    public UILabel ValueLabel;
    public UILabel SeparatorLabel;
    public UILabel MaxValueLabel;
    public bool ChangeModeOnClick = true;
    public System.Action onValueChange;
    [SerializeField]
    private List<ProgressBarSpriteNames> spriteNamesList = new List<ProgressBarSpriteNames>(1);
    [SerializeField]
    private float value = 1.0f;
    [SerializeField]
    private float maxValue = 1.0f;
    [SerializeField]
    private float minValue = 0.0f;
    /// <summary>
    /// Created in Awake only when AnimatedBar is assigned, so code that touches it must guard on
    /// AnimatedBar or null.
    /// </summary>
    private CustomInterpolator interpolator;
    /// <summary>
    /// Width limits for setBarWidth, taken from Bar in Awake and ScaleContents; maxWidth can also
    /// be overridden by ForceMaxWidth.
    /// </summary>
    private float minWidth;
    private float maxWidth;
    /// <summary>
    /// Set at the end of Awake; until then SetProgress returns without doing anything.
    /// </summary>
    private bool bInitialized = false;
    private bool bUsePercentsMode = false;
    public string MaxValuePrefix { get; set; }

    public bool DisableLabelsUpdate { get; set; }
    public float Value
    {
        get
        {
            return this.value;
        }
    }

    public float MinValue
    {
        get
        {
            return this.minValue;
        }
    }

    public float MaxValue
    {
        get
        {
            return this.maxValue;
        }
    }

    public bool UsePercentsMode
    {
        get
        {
            return bUsePercentsMode;
        }

        // Labels are rebuilt only on a real change, so assigning the same mode twice does no work.
        set
        {
            if (bUsePercentsMode != value)
            {
                bUsePercentsMode = value;
                updateLabels();
            }
        }
    }

    public bool IsAnimating
    {
        get
        {
            return this.interpolator != null && this.interpolator.IsActive;
        }

        // Only false has an effect: it hides AnimatedBar and stops the interpolator without
        // committing the target value. Assigning true does nothing.
        set
        {
            if (!value)
            {
                if (AnimatedBar != null)
                {
                    AnimatedBar.Visible = false;
                }

                if (this.interpolator != null)
                {
                    this.interpolator.Stop();
                }
            }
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
                if (Bar != null)
                {
                    Bar.Visible = bVisible;
                }

                if (AnimatedBar != null)
                {
                    // Hiding stops any running animation first. As a result, showing the control
                    // again reveals AnimatedBar only if an animation is still active.
                    if (!bVisible)
                    {
                        this.IsAnimating = false;
                    }
                    AnimatedBar.Visible = bVisible && this.IsAnimating;
                }

                if (Background != null)
                {
                    Background.Visible = bVisible;
                }

                if (ValueLabel != null)
                {
                    ValueLabel.Visible = bVisible;
                }

                if (SeparatorLabel != null)
                {
                    SeparatorLabel.Visible = bVisible;
                }

                if (MaxValueLabel != null)
                {
                    MaxValueLabel.Visible = bVisible;
                }

                onVisibilityChange();
            }
        }
    }

    public System.Action OnAnimationEnd;

    /// <summary>
    /// The widths are read from Bar as authored, before any value is applied. The forced
    /// SetProgress then applies the serialized value even though it equals the stored fields.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        if (Bar != null)
        {
            this.minWidth = Bar.minWidth;
            this.maxWidth = Bar.width;
        }

        if (AnimatedBar != null)
        {
            AnimatedBar.Visible = false;
            this.interpolator = new CustomInterpolator(UIAnimationCurves.Instance.UIProgressBarCurve, true);
        }

        this.bInitialized = true;
        this.SetProgress(this.value, this.minValue, this.maxValue, true);
    }

    /// <summary>
    /// Advances the growth or shrink animation each frame by resizing AnimatedBar to the
    /// interpolated value, using the current min and max.
    /// </summary>
    private void LateUpdate()
    {
        if (AnimatedBar != null && this.interpolator != null && this.interpolator.IsActive)
        {
            float factor = this.getFactorValue(this.interpolator.GetValue(0.0f), this.minValue, this.maxValue);
            this.setBarWidth(AnimatedBar, factor);
            // IsActive is read again after sampling, so the frame on which the interpolator
            // finishes still sizes AnimatedBar before it is hidden.
            if (!this.interpolator.IsActive)
            {
                AnimatedBar.Visible = false;
                // Only a growing animation commits here, because a shrinking one already set Bar
                // in SetProgress. OnAnimationEnd fires in both cases.
                if (this.interpolator.TargetValue > this.interpolator.StartValue)
                {
                    this.setActualProgress(this.interpolator.TargetValue);
                }

                if (this.OnAnimationEnd != null)
                {
                    OnAnimationEnd();
                }
            }
        }
    }

    /// <summary>
    /// Only a left-mouse click toggles between absolute and percentage labels.
    /// </summary>
    public override void onClick()
    {
        if (UICamera.currentKey != KeyCode.Mouse0)
        {
            return;
        }

        if (ChangeModeOnClick)
        {
            this.UsePercentsMode = !this.UsePercentsMode;
        }
    }

    /// <summary>
    /// Overrides the full-bar width used by setBarWidth. A later ScaleContents resets it from
    /// Bar.width.
    /// </summary>
    public void ForceMaxWidth(float width)
    {
        this.maxWidth = width;
    }

    /// <summary>
    /// Scales Bar itself and re-reads both width limits, but does not re-apply the current value;
    /// the new limits take effect on the next width update. Bar must be assigned.
    /// </summary>
    public void ScaleContents(float scaleFactor)
    {
        Bar.width = Mathf.RoundToInt(Bar.width * scaleFactor);
        Bar.height = Mathf.RoundToInt(Bar.height * scaleFactor);
        this.minWidth = Bar.minWidth;
        this.maxWidth = Bar.width;
    }

    /// <summary>
    /// Returns how many pixels the bar would gain, e.g. width 200 with factor 1.5 gives round(300 -
    /// 200) = 100.
    /// </summary>
    public float GetScaleWidthDelta(float widthScaleFactor)
    {
        float currentWidth = Bar.width;
        return Mathf.Round(currentWidth * widthScaleFactor - currentWidth);
    }

    public float GetScaleHeightDelta(float heightScaleFactor)
    {
        float currentHeight = Bar.height;
        return Mathf.Round(currentHeight * heightScaleFactor - currentHeight);
    }

    /// <summary>
    /// Stores the new range and either applies the value now or starts the growth animation. It is
    /// skipped when nothing changed unless bForce is set. onValueChange fires on every call that
    /// gets past the first check.
    /// </summary>
    public void SetProgress(float progress, float min = 0f, float max = 1f, bool bForce = false)
    {
        if (!this.bInitialized ||
            (!bForce && this.value == progress && this.minValue == min && this.maxValue == max))
        {
            return;
        }

        bool bNeedAnimation = true;
        // If an animation is running, its current displayed value, not the stored value, is the
        // point the new animation must continue from.
        float startPoint = this.IsAnimating ? this.interpolator.GetValue(0.0f) : this.value;
        // The bar appears to grow when the new value is above that point; the commit is then
        // deferred to the end of the animation. Without AnimatedBar this is false, so the value is
        // always applied immediately.
        bool bBarAppear = bNeedAnimation && this.AnimatedBar != null && startPoint < progress;
        float previousValue = this.value;
        this.minValue = min;
        this.maxValue = max;
        if (!bBarAppear)
        {
            this.setActualProgress(progress);
        }

        if (this.AnimatedBar != null && bNeedAnimation)//enable animation
        {
            // Continuing from the in-flight value avoids a visible jump when SetProgress is called
            // mid-animation.
            this.interpolator.StartValue = this.interpolator.IsActive ? this.interpolator.GetValue(0.0f) : previousValue;
            this.interpolator.TargetValue = progress;
            this.interpolator.Start();
            this.AnimatedBar.Visible = true;
            // Called directly so AnimatedBar gets its width on this frame rather than showing its
            // old width until the next LateUpdate.
            this.LateUpdate();
        }

        if (this.onValueChange != null)
        {
            this.onValueChange();
        }
    }

    /// <summary>
    /// Commits a value: stores it, refreshes the labels, and resizes Bar and picks its sprite from
    /// the factor within the current min..max.
    /// </summary>
    private void setActualProgress(float progress)
    {
        this.value = progress;
        float factor = this.getFactorValue(progress, this.minValue, this.maxValue);
        updateLabels();
        if (Bar != null)
        {
            this.setBarWidth(Bar, factor);
            // For example, factor 0.25 gives 25, which selects the first entry with MaxProgress of
            // 25 or more.
            float currentProgress = factor * 100.0f;
            for (int i = 0; i < spriteNamesList.Count; i++)
            {
                var spriteNames = spriteNamesList[i];
                if (currentProgress <= spriteNames.MaxProgress)
                {
                    Bar.spriteName = spriteNames.SpriteName;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// A zero-width range yields 0, avoiding a division by zero. Otherwise the result is clamped to
    /// 0..1, e.g. progress 30 in 0..120 gives 0.25, and 150 gives 1.
    /// </summary>
    private float getFactorValue(float progress, float min, float max)
    {
        return max - min == 0.0f ? 0.0f : Mathf.Clamp((progress - min)/(max - min), 0.0f, 1.0f);
    }

    private void setBarWidth(UISprite bar, float factorValue)
    {
        // A zero factor hides the bar entirely at width 0. Any other factor is at least minWidth,
        // e.g. maxWidth 200 and factor 0.01 give 2, which is raised to a minWidth of 10.
        bar.width = factorValue == 0.0f ? 0 : Mathf.RoundToInt(Mathf.Max(this.minWidth, Mathf.Round(this.maxWidth * factorValue)));
    }

    /// <summary>
    /// Same first-match scan as in setActualProgress, but on a given percentage, returning null
    /// when no entry matches.
    /// </summary>
    private string getBarSpriteName(float progress)
    {
        for (int i = 0; i < spriteNamesList.Count; i++)
        {
            var spriteNames = spriteNamesList[i];
            if (progress <= spriteNames.MaxProgress)
            {
                return spriteNames.SpriteName;
            }
        }

        return null;
    }

    /// <summary>
    /// In percentage mode only SeparatorLabel shows a number and MaxValueLabel shows just the
    /// prefix. Otherwise the labels read value, "/" and maximum.
    /// </summary>
    private void updateLabels()
    {
        if (this.DisableLabelsUpdate)
        {
            return;
        }

        if(ValueLabel!=null)
        {
            ValueLabel.text = this.UsePercentsMode ? string.Empty : UI.BuildProgressBarValue(this.value);
        }

        if(SeparatorLabel != null)
        {
            // The percentage is value over maxValue, ignoring minValue, e.g. value 45 and max 60
            // show "75 %".
            SeparatorLabel.text = this.UsePercentsMode ? (Mathf.RoundToInt(this.value / this.maxValue * 100.0f).ToString() + " %") : "/";
        }

        if (MaxValueLabel != null)
        {
            MaxValueLabel.text = this.MaxValuePrefix + (this.UsePercentsMode ? string.Empty : UI.BuildProgressBarValue(this.maxValue));
        }
    }
}
