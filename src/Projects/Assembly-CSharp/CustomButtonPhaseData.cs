/*
 * Holds the look of one custom-button phase as per-state lists (default, pushed, disabled, custom)
 * of sprite names, colors and offsets, each indexed by layer, plus label data. The constructor
 * starts with empty lists. FillState* and ClearState* add to or empty all four state lists at
 * once, so their counts stay equal. Clone builds a copy whose lists can be edited without touching
 * the source. LabelData pairs a UILabel with font aliases and a pressed offset, and clones itself
 * for that copy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class CustomButtonPhaseData : ICloneable
{
    public List<string> DefaultSpriteNames;
    public List<string> PushedSpriteNames;
    public List<string> DisabledSpriteNames;
    public List<string> CustomSpriteNames;

    public List<Color> DefaultStateColors;
    public List<Color> PushedStateColors;
    public List<Color> DisabledStateColors;
    public List<Color> CustomStateColors;

    public List<Vector2> DefaultStateOffsets;
    public List<Vector2> PushedStateOffsets;
    public List<Vector2> DisabledStateOffsets;
    public List<Vector2> CustomStateOffsets;

    public List<LabelData> Labels;

    public CustomButtonPhaseData()
    {
        DefaultSpriteNames = new List<string>(1);
        PushedSpriteNames = new List<string>(1);
        DisabledSpriteNames = new List<string>(1);
        CustomSpriteNames = new List<string>(1);

        DefaultStateColors = new List<Color>(0);
        PushedStateColors = new List<Color>(0);
        DisabledStateColors = new List<Color>(0);
        CustomStateColors = new List<Color>(0);

        DefaultStateOffsets = new List<Vector2>(0);
        PushedStateOffsets = new List<Vector2>(0);
        DisabledStateOffsets = new List<Vector2>(0);
        CustomStateOffsets = new List<Vector2>(0);

        Labels = new List<LabelData>(1);
    }

    public object Clone()
    {
        // The new instance already has its own empty lists, so the copies below fill fresh storage
        // rather than sharing the source lists.
        CustomButtonPhaseData clone = new CustomButtonPhaseData();

        // Strings, Colors and Vector2s are copied element by element. Strings are immutable and
        // the other two are value types, so edits to one copy's lists never show in the other.
        cloneList(ref DefaultSpriteNames, ref clone.DefaultSpriteNames);
        cloneList(ref PushedSpriteNames, ref clone.PushedSpriteNames);
        cloneList(ref DisabledSpriteNames, ref clone.DisabledSpriteNames);
        cloneList(ref CustomSpriteNames, ref clone.CustomSpriteNames);

        cloneList(ref DefaultStateColors, ref clone.DefaultStateColors);
        cloneList(ref PushedStateColors, ref clone.PushedStateColors);
        cloneList(ref DisabledStateColors, ref clone.DisabledStateColors);
        cloneList(ref CustomStateColors, ref clone.CustomStateColors);

        cloneList(ref DefaultStateOffsets, ref clone.DefaultStateOffsets);
        cloneList(ref PushedStateOffsets, ref clone.PushedStateOffsets);
        cloneList(ref DisabledStateOffsets, ref clone.DisabledStateOffsets);
        cloneList(ref CustomStateOffsets, ref clone.CustomStateOffsets);

        // Labels go through LabelData.Clone, so each LabelData is a new object, but the UILabel it
        // points to is shared.
        cloneLabels(ref Labels, ref clone.Labels);

        return clone;
    }

    public void FillStateColors(Color color)
    {
        // Adding to all four lists together keeps one entry per state at each layer index.
        DefaultStateColors.Add(color);
        PushedStateColors.Add(color);
        DisabledStateColors.Add(color);
        CustomStateColors.Add(color);
    }

    public void ClearStateColors()
    {
        DefaultStateColors.Clear();
        PushedStateColors.Clear();
        DisabledStateColors.Clear();
        CustomStateColors.Clear();
    }

    public void FillStateOffsets(Vector2 offset)
    {
        DefaultStateOffsets.Add(offset);
        PushedStateOffsets.Add(offset);
        DisabledStateOffsets.Add(offset);
        CustomStateOffsets.Add(offset);
    }

    public void ClearStateOffsets()
    {
        DefaultStateOffsets.Clear();
        PushedStateOffsets.Clear();
        DisabledStateOffsets.Clear();
        CustomStateOffsets.Clear();
    }

    private void cloneLabels(ref List<LabelData> source, ref List<LabelData> destination)
    {
        for (int i = 0; i < source.Count; ++i)
        {
            LabelData labelData = (LabelData)source[i].Clone();
            destination.Add(labelData);
        }
    }

    private void cloneList<T>(ref List<T> source, ref List<T> destination)
    {
        // Clears first, so any entries already in the destination are replaced rather than
        // appended to.
        destination.Clear();

        for (int i = 0; i < source.Count; ++i)
        {
            destination.Add(source[i]);
        }
    }
}

[Serializable]
public class LabelData : ICloneable
{
    public UILabel label;
    public UIFontAlias[] Aliases;
	public Vector2 PressedStateOffset = Vector2.zero;

    public LabelData()
    {
        // Five slots; Clone copies the source's entries by index into the new object's five-slot
        // array.
        Aliases = new UIFontAlias[5];
    }

    public object Clone()
    {
        LabelData labelData = new LabelData();
        labelData.label = label;
		labelData.PressedStateOffset = PressedStateOffset;
        for (int p = 0; p < Aliases.Length; ++p)
            labelData.Aliases[p] = Aliases[p];

        return labelData;
    }
}
