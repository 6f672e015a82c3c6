/*
 * Inspector-editable audio clip entry with a play delay and a selection weight that defaults to 1.
 */
using System;
using UnityEngine;

[Serializable]
public class ClipWithWeight
{
    public AudioClip Clip;
    public float playDelay;
    public float weight = 1;
}
