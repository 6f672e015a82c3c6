// Applies an anomaly's effects to a victim at a distance normalized by the anomaly's size (above 1: outside)
public delegate void EffectsRefresher(Anomalies.AnomalyVictimData victim, float normDistance);
