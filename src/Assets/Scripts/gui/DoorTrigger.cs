/*
 * Hides ObjectToHide while a Players-layer collider is inside this trigger and shows it again on
 * exit; the Stay handler re-hides it each physics step.
 */
using UnityEngine;

public class DoorTrigger : MonoBehaviour 
{
	public GameObject ObjectToHide;
	
	void OnTriggerEnter(Collider col)
	{
		if(col.gameObject.layer == (int)Layer.Players && ObjectToHide != null)
		{
			ObjectToHide.SetActive(false);
		}
	}
	
	void OnTriggerStay(Collider col)
	{
		if(col.gameObject.layer == (int)Layer.Players && ObjectToHide != null)
		{
			ObjectToHide.SetActive(false);
		}
	}
	
	void OnTriggerExit(Collider col)
	{
		if(col.gameObject.layer == (int)Layer.Players && ObjectToHide != null)
		{
			ObjectToHide.SetActive(true);
		}
	}
}
