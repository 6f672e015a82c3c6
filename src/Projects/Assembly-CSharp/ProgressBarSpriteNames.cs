/*
 * Serializable pair of a maximum progress value and the sprite name that goes with it.
 */
using System;

[Serializable]
public class ProgressBarSpriteNames
{
    public int MaxProgress;
    public string SpriteName;

    public ProgressBarSpriteNames(int maxProgress, string spriteName)
    {
        MaxProgress = maxProgress;
        SpriteName = spriteName;
    }
}
