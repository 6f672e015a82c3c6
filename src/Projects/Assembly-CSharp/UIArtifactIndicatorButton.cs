/*
 * A button that pulses an artifact icon. Configure sets the icon and a pulse duration from the
 * artifact's reaction state. LateUpdate flips direction each time the interpolator ends, so the
 * background and icon alpha rise and fall in turn until StopAnimation clears the artifact.
 */
using UnityEngine;

public class UIArtifactIndicatorButton : UICustomButton
{
    public float MinAnimationDuration = 0.1f;
    public float MaxAnimationDuration = 1.0f;

    private UISprite background;
    private UITexture dynamicTexture;

    private Item artifact;

    public Item Artifact
    {
        get { return artifact; }
    }

    private CustomInterpolator interpolator;

    private bool bFade = true;

    public void Configure(ArtifactItem artifactItem)
    {
        artifact = artifactItem;

        DynamicIcon = artifact.IconName;

        // Example: with the defaults 0.1 and 1.0 and a reaction state of 0.5, each half-pulse
        // lasts 0.55 s.
        interpolator.Duration = MinAnimationDuration + (MaxAnimationDuration - MinAnimationDuration) * artifactItem.CurrentReactionState;

        if (!interpolator.IsActive)
        {
            interpolator.Start();
        }
    }

    public void StopAnimation()
    {
        bFade = true;
        artifact = null;
        interpolator.Stop();
    }

    protected override void Awake()
    {
        base.Awake();

        background = GetSprite(0);
        dynamicTexture = GetTexture(0);

        DynamicIconSubFolder = "Items";

        interpolator = new CustomInterpolator(UIAnimationCurves.Instance.UIArtifactIndicationCurve, true);
    }

    private void LateUpdate()
    {
        if (artifact != null)
        {
            if (!interpolator.IsActive)
            {
                bFade = !bFade;
                interpolator.Start();
            }

            // While bFade is set the value is inverted, and bFade starts true for the first run.
            float factor = interpolator.GetValue();

            if (bFade)
            {
                factor = 1.0f - factor;
            }

            background.alpha = factor;
            dynamicTexture.alpha = factor;
        }
    }
}
