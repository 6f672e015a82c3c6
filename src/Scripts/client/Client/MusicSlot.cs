/*
 * Defines an hour range with weighted clip choices; sumWeight starts at -1 and is neither
 * serialized nor shown in the inspector.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MusicSlot
{
    public int hourFrom;
    public int hourTo = 23;

    [NonSerialized, HideInInspector]
    public float sumWeight = -1;
    public List<ClipWithWeight> PossibleClips = new List<ClipWithWeight>();
}
