using UnityEngine;

// A screw nut (or another thrown object with its property ID) entered an anomaly
public delegate void OnScrewNut(Collider col, int id);
