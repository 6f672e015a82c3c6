using System.Collections.Generic;
using UnityEngine;

/** A point of a patrol path: the AI walks from waypointNumber to the next connected one, and back. */
public class AutoWayPoint : MonoBehaviour
{
	public int waypointNumber = 1;
	public List<AutoWayPoint> connected = new List<AutoWayPoint>();
}
