/*
 * A world-space progress display that faces the mouse-look camera's direction every frame. When
 * ProgressRequestCallback is set, it polls it at most once per second to refresh the label text
 * and the bar fill.
 */
using UnityEngine;

public class ThreeDimensionalProgress : CachedMonoBehaviour
{
    public HUD.ProgressDataRequestDelegate ProgressRequestCallback;

    public UICustomProgressBar ProgressBar;
    public UILabel ProgressLabel;

    public float OffsetVectorLength = 2.0f;

    private float nextProgressUpdateTime = 0.0f;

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
                ProgressBar.Visible = bVisible;
                ProgressLabel.Visible = bVisible;
            }
        }
    }

    /// <summary>
    /// Placed at the host lifted by yOffset, then OffsetVectorLength units horizontally toward the
    /// player, because the host's y is replaced with the player's before the direction is taken.
    /// </summary>
    public void Initialize(Vector3 hostPosition, float yOffset)
    {
        Vector3 point = hostPosition;
        point.y += yOffset;
        hostPosition.y = FPSPlayer.Instance.CachedTransform.position.y;

        CachedTransform.position = point + (FPSPlayer.Instance.CachedTransform.position - hostPosition).normalized * OffsetVectorLength;
    }

    private void Update()
    {
        CachedTransform.rotation = Quaternion.Euler(FPSPlayer.Instance.FPSWalkerComponent.SmoothMouseLookComponent.CachedTransform.eulerAngles);

        if (ProgressRequestCallback != null && Time.time >= nextProgressUpdateTime)
        {
            UpdateProgress();
            nextProgressUpdateTime = Time.time + 1.0f;
        }
    }

    public void UpdateProgress()
    {
        // Needs a non-null callback when called directly.
        HUD.ProgressData progressData = ProgressRequestCallback();
        ProgressLabel.text = progressData.ProgressString;
        ProgressBar.SetProgress(progressData.ProgressFactor);
    }
}
