/*
 * Plays a one-shot popup for gained currency. StartAnimation fills the labels, picks the icon
 * phase and starts a curve-driven interpolator. Update then moves the object from its Awake-time
 * local y toward AnimationEndPosition's local y while fading all three widgets. When the
 * interpolator stops, Update calls StopAnimation, which hides everything; OnDestroy does the same.
 * The interpolator is created on the first start and reused afterwards.
 */
using UnityEngine;

public class AnimatedInventoryItem : CachedMonoBehaviour
{
    /// <summary>
    /// Member order is the icon phase: StartAnimation casts the value straight to Icon.Phase, so
    /// reordering the members changes which icon shows.
    /// </summary>
    public enum VirtualCurrencies
    {
        SKILL_POINTS,
        GOLD_TOKENS,
        CRYSTALS
    }

    public UISprite Icon;
    public UILabel PrefixLabel;
    public UILabel PostfixLabel;

    public Transform AnimationEndPosition;

    private CustomInterpolator interpolator;

    private bool bAnimating;

    private float yStart;

    private bool bVisible = true;

    public bool Visible
    {
        get
        {
            return bVisible;
        }
        set
        {
            if (bVisible == value)
            {
                return;
            }

            bVisible = value;

            Icon.Visible = bVisible;
            PrefixLabel.Visible = bVisible;
            PostfixLabel.Visible = bVisible;
        }
    }

    public void StartAnimation(VirtualCurrencies currencyType, string prefix, string postfix)
    {
        // Stopping first resets any run in progress and leaves Visible false, so the later Visible
        // = true always reaches the widgets.
        StopAnimation();

        PrefixLabel.text = prefix;
        PostfixLabel.text = postfix;

        Icon.Phase = (int)currencyType;

        Icon.alpha = 1.0f;
        PrefixLabel.alpha = 1.0f;
        PostfixLabel.alpha = 1.0f;

        if (interpolator == null)
        {
            interpolator = new CustomInterpolator(UIAnimationCurves.Instance.ShopPurchaseAnimationCurve, true);
        }

        interpolator.Duration = GameSettings.S.UIInventoryExchangeAnimationDuration;
        interpolator.Start();

        Visible = true;
        bAnimating = true;
    }

    public void StopAnimation()
    {
        if (interpolator != null)
        {
            interpolator.Stop();
        }

        Visible = false;

        bAnimating = false;
    }

    private void Awake()
    {
        yStart = CachedTransform.localPosition.y;
    }

    private void OnDestroy()
    {
        StopAnimation();
    }

    private void Update()
    {
        if (!bAnimating)
        {
            return;
        }

        if (interpolator.IsActive)
        {
            // With yStart 0, an end position at y 40 and d 0.25, the item sits at y 10 with alpha
            // 0.75.
            float d = interpolator.GetValue();
            Useful.RepositionY(CachedTransform, yStart + (AnimationEndPosition.localPosition.y - yStart) * d);

            float a = 1.0f - d;
            Icon.alpha = a;
            PrefixLabel.alpha = a;
            PostfixLabel.alpha = a;
        }
        else if (bAnimating)
        {
            StopAnimation();
        }
    }
}
