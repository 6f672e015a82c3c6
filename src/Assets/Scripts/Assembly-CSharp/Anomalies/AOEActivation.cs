// An anomaly discharges on everything around it
public delegate void AOEActivation();
