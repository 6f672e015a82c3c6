using UnityEngine;

// Effects of an anomaly on a screw nut inside it; true when the anomaly took the nut
public delegate bool ScrewNutEffects(Transform nut, int id);
