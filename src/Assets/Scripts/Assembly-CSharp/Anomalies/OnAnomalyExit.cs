// Someone got out of an anomaly and its exposure stops
public delegate void OnAnomalyExit(Anomalies.AnomalyVictimData victim);
