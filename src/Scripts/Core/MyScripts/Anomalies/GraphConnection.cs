namespace Anomalies
{
	// An edge of an anomaly properties graph, from one vertex (a used property) to another
	public class GraphConnection
	{
		public int firstPropId;
		public int secondPropId;
		public ConnectionType ConType;
		public float weight;
	}
}
