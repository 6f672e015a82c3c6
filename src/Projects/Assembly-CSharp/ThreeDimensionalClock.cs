/*
 * A world-space clock that copies the mouse-look camera's rotation each frame and, when
 * TimeRequestCallback is set, refreshes from it in Update. UpdateTime writes the callback's
 * seconds as text. It turns the Overlay hand by an angle taken from DayController.S.curMinutes and
 * fills the overlay by the callback time over the day length. With no DayController the fill is
 * zero.
 */
using UnityEngine;
using System;

public class ThreeDimensionalClock : CachedMonoBehaviour
{
    public Action<ThreeDimensionalLabel> OnAnimationEnd;
    public HUD.TimeRequestDelegate TimeRequestCallback;

    public UITexture Background;
    public UISprite Overlay;
    public UILabel TimeLabel;

    public float TargetHeight = 10.0f;
    public float OffsetVectorLength = 2.0f;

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
                Background.Visible = bVisible;
                Overlay.Visible = bVisible;
                TimeLabel.Visible = bVisible;
            }
        }
    }

    public void Initialize(Vector3 hostPosition, float yOffset)
    {
        // Same placement as the other 3D widgets: lifted by yOffset and pushed OffsetVectorLength
        // units horizontally from the host toward the player.
        Vector3 point = hostPosition;
        point.y += yOffset;
        hostPosition.y = FPSPlayer.Instance.CachedTransform.position.y;

        CachedTransform.position = point + (FPSPlayer.Instance.CachedTransform.position - hostPosition).normalized * OffsetVectorLength;
    }

    private void Update()
    {
        CachedTransform.rotation = Quaternion.Euler(FPSPlayer.Instance.FPSWalkerComponent.SmoothMouseLookComponent.CachedTransform.eulerAngles);

        if (TimeRequestCallback != null && Time.time >= nextTimeUpdateTime)
        {
            UpdateTime();
            nextTimeUpdateTime = Time.time;
        }
    }

    public void UpdateTime()
    {
        // TimeRequestCallback must be set before calling this directly; Update only calls it when
        // the callback exists.
        float time = TimeRequestCallback();

        TimeLabel.text = DayController.RSecondsToString(time);

        if (DayController.S != null)
        {
            float minutes = DayController.S.curMinutes;
            float angle = 0.0f;

            if (minutes >= 0.0f)
            {
                TimeSpan span = TimeSpan.FromSeconds(minutes);
                angle = span.Minutes * 60.0f + span.Seconds;
            }

            float totalSeconds = 24.0f * 60.0f;

            // The angle over 1440 is clamped to 0..1 before scaling to degrees, and the Z rotation
            // is negated.
            float rotationAngle = Mathf.Clamp01(angle / totalSeconds) * 360.0f;

            Useful.SetRotationZ(Overlay.cachedTransform, -rotationAngle);

            Overlay.fillAmount = time / DayController.S.DayLength;
        }
        else
        {
            Overlay.fillAmount = 0.0f;
        }
    }
}
