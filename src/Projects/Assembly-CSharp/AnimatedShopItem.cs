/*
 * Shows a purchased shop item rising and fading. The Set methods fill or hide the price widgets,
 * StartAnimation takes the start and end heights and starts a curve-driven interpolator, and
 * Update moves the object between them each frame while fading DynamicTexture. When the
 * interpolator ends, StopAnimation hides all three widgets and unloads the dynamic texture.
 * OnDestroy calls it too, so the texture is released with the object.
 */
using UnityEngine;

public class AnimatedShopItem : CachedMonoBehaviour
{
    private const int СrystalsPhase = 2;
    private const int GoldTokensPhase = 3;
    private const int SkillPointsPhase = 4;

    public UISprite CurrencyIcon;
    public UILabel CurrencyLabel;
    public UITexture DynamicTexture;

    private CustomInterpolator interpolator;

    private bool bAnimating;

    private float yStart;
    private float yEnd;

    public void SetCurrency(Item.CurrencyTypes currencyType, long price)
    {
        // A zero or negative price hides both the icon and the label and leaves the old label text
        // in place.
        CurrencyIcon.Visible = price > 0;
        CurrencyLabel.Visible = price > 0;

        if (CurrencyIcon.Visible)
        {
            CurrencyIcon.Phase = (int)currencyType;
            CurrencyLabel.text = price.ToString();
        }
    }

    public void SetVirtualCurrencyCost(IAPContainer.CurrencyTypes currencyType, int cost)
    {
        CurrencyIcon.Visible = cost > 0;
        CurrencyLabel.Visible = cost > 0;

        if (CurrencyIcon.Visible)
        {
            // IAP currencies map to fixed icon phases; a value outside the three cases keeps the
            // previous phase.
            switch (currencyType)
            {
                case IAPContainer.CurrencyTypes.CRYSTALS:
                    CurrencyIcon.Phase = СrystalsPhase;
                    break;

                case IAPContainer.CurrencyTypes.GOLD_TOKENS:
                    CurrencyIcon.Phase = GoldTokensPhase;
                    break;

                case IAPContainer.CurrencyTypes.SKILL_POINTS:
                    CurrencyIcon.Phase = SkillPointsPhase;
                    break;
            }

            CurrencyLabel.text = cost.ToString();
        }
    }

    public void StartAnimation(float yStart, float yEnd, float yOffset)
    {
        this.yStart = yStart;
        this.yEnd = yEnd;

        if (interpolator == null)
        {
            interpolator = new CustomInterpolator(UIAnimationCurves.Instance.ShopPurchaseAnimationCurve, true);
        }

        // The base duration is stretched by the extra distance: base 1 s, yStart 0, yEnd 100 and
        // yOffset 50 give 1 × (1 + 0.5) = 1.5 s. yEnd must differ from yStart.
        interpolator.Duration = GameSettings.S.UIShopPurchaseAnimationDuration * (1.0f + yOffset / (yEnd - yStart));
        interpolator.Start();

        bAnimating = true;
    }

    public void StopAnimation()
    {
        if (interpolator != null)
        {
            interpolator.Stop();
        }

        CurrencyIcon.Visible = false;
        CurrencyLabel.Visible = false;
        DynamicTexture.Visible = false;
        UITexturesManager.Unload(DynamicTexture);

        bAnimating = false;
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
            float d = interpolator.GetValue();
            Useful.RepositionY(CachedTransform, yStart + (yEnd - yStart) * d);
            DynamicTexture.alpha = 1.0f - d;
        }
        else if (bAnimating)
        {
            StopAnimation();
        }
    }
}
