/*
 * Forwards trigger enter and exit events from this child collider to the
 * AnomalyCollisionController on its parent, and destroys itself in Start if the parent has none.
 */
using UnityEngine;

namespace Anomalies
{
	public class SimpliestCollisionTransfer : CachedMonoBehaviour
	{
		private AnomalyCollisionController	myColCon;
		// Use this for initialization
		public void Start ()
		{
			myColCon = transform.parent.GetComponent<AnomalyCollisionController>();
			if ( myColCon == null )
			{
				Debug.LogError ("Collisions can not be transfered. Deleting");
				Destroy (gameObject);
			}
		}
		public void OnTriggerEnter(Collider col)
		{
			myColCon.OnTriggerEnter (col);
		}
		public void OnTriggerExit(Collider col)
		{
			myColCon.OnTriggerExit (col);
		}
	}
}
