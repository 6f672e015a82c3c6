/*
 * A world-space text that faces the player's view each frame and serves two uses. StartAnimation
 * floats it from just above a host by TargetHeight over AnimationDuration while fading it, then
 * reports the end through OnAnimationEnd. With TimeRequestCallback set, it shows a countdown
 * refreshed at most once per second. The interpolator is created in Awake, so StartAnimation needs
 * Awake to have run.
 */
using UnityEngine;
using System;

public class ThreeDimensionalLabel : CachedMonoBehaviour
{
    public Action<ThreeDimensionalLabel> OnAnimationEnd;
    public HUD.TimeRequestDelegate TimeRequestCallback;

    public UILabel Label;

    public bool IsTopMost { get; set; }

    private CustomInterpolator Interpolator;

    public float TargetHeight = 10.0f;
    public float OffsetVectorLength = 2.0f;
    public float AnimationDuration = 2.0f;

    private float yStart;
    private float yEnd;

    private float nextTimeUpdateTime = 0.0f;

    private bool bVisible = true;

    public bool Visible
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
                Label.Visible = bVisible;
            }
        }
    }

    public void Initialize(Vector3 hostPosition, float yOffset)
    {
        Vector3 point = hostPosition;
        point.y += yOffset;
        hostPosition.y = FPSPlayer.Instance.CachedTransform.position.y;

        CachedTransform.position = point + (FPSPlayer.Instance.CachedTransform.position - hostPosition).normalized * OffsetVectorLength;
    }

    public void StartAnimation(Vector3 hostPosition, float hostHeight)
    {
        // Unlike Initialize, the host's y is not flattened, so the direction toward the player
        // keeps its vertical part; Update then overwrites y.
        CachedTransform.position = hostPosition + (FPSPlayer.Instance.CachedTransform.position - hostPosition).normalized * OffsetVectorLength;

        yStart = hostPosition.y + hostHeight;
        yEnd = yStart + TargetHeight;

        Interpolator.Duration = AnimationDuration;
        Interpolator.Start();

        // Calling Update here applies the first position, rotation and alpha immediately instead
        // of on the next frame.
        Update();
    }

    private void Awake()
    {
        Interpolator = new CustomInterpolator(UIAnimationCurves.Instance.ThreeDimensionalTextAnimationCurve, true);
    }
	
	private void Update()
    {
        CachedTransform.rotation = Quaternion.Euler(FPSPlayer.Instance.FPSWalkerComponent.SmoothMouseLookComponent.CachedTransform.eulerAngles);

	    if (Interpolator.IsActive)
        {
	        float yFactor = Interpolator.GetValue();

	        Vector3 position = CachedTransform.position;
	        position.y = yStart + (yEnd - yStart) * yFactor;

	        CachedTransform.position = position;

	        // Alpha runs from 0.5 at the start to 0 at the end; at yFactor 0.5 it is 0.25.
	        Label.alpha = 0.5f - yFactor * 0.5f;

            // Fires only when the interpolator is no longer active right after GetValue in this
            // frame.
            if (!Interpolator.IsActive && OnAnimationEnd != null)
            {
                OnAnimationEnd(this);
            }
        }

        if (TimeRequestCallback != null && Time.time >= nextTimeUpdateTime)
        {
	        UpdateTime();
	        nextTimeUpdateTime = Time.time + 1.0f;
        }
	}

    public void UpdateTime()
    {
        float time = TimeRequestCallback();

        TimeSpan span = TimeSpan.FromSeconds(time);

        // From one hour up, it shows total hours and minutes: 90000 s is 1 day 1 hour, giving
        // hours 25 and minutes 0. Below an hour it shows minutes and seconds, with negatives
        // clamped to 0.
        if (span.Hours > 0 || span.Days > 0)
        {
            Label.text = UI.ConvertTime(span.Hours + 24 * span.Days) + ":" + UI.ConvertTime(span.Minutes);
        }
        else
        {
            Label.text = UI.ConvertTime(span.Minutes >= 0 ? span.Minutes : 0) + ":" + UI.ConvertTime(span.Seconds >= 0 ? span.Seconds : 0);
        }
    }
}
