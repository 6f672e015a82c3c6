/*
 * A world-space button placed beside a host. While AllowLookAt is set, it is turned every frame to
 * the mouse-look camera's rotation, so it faces the same way as the player's view.
 */
using UnityEngine;
using System;

public class ThreeDimensionalButton : CachedMonoBehaviour
{
    public UICustomButton Button;

    [NonSerialized]
    [HideInInspector]
    public HUD.ThreeDimensionalButtonTypes Type;

    public float OffsetVectorLength = 2.0f;

    public bool AllowLookAt = true;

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
                Button.Visible = bVisible;
            }
        }
    }

    public void Initialize(Vector3 hostPosition, float yOffset)
    {
        // Example: host (0,0,0), yOffset 3, player (4,1,3). The host's y becomes the player's, so
        // the offset is horizontal: (4,0,3) normalized times 2 is (1.6,0,1.2), and the button
        // lands at (1.6,3,1.2).
        Vector3 point = hostPosition;
        point.y += yOffset;
        hostPosition.y = FPSPlayer.Instance.CachedTransform.position.y;

        CachedTransform.position = point + (FPSPlayer.Instance.CachedTransform.position - hostPosition).normalized * OffsetVectorLength;
    }

    private void Update()
    {
        if (AllowLookAt)
        {
            CachedTransform.rotation = Quaternion.Euler(FPSPlayer.Instance.FPSWalkerComponent.SmoothMouseLookComponent.CachedTransform.eulerAngles);
        }
    }
}
