using UnityEngine;

/** Breaks when damage takes its hit points: leaves its broken version, if any, and disappears. */
public class BreakableObject : MonoBehaviour
{
	public float hitPoints = 100f;
	public GameObject BrokenObject;

	public void ApplyDamage(float damage)
	{
		if (hitPoints <= 0f)
		{
			return;
		}
		hitPoints -= damage;
		if (hitPoints > 0f)
		{
			return;
		}
		if (BrokenObject != null)
		{
			GameObject broken = (GameObject)Instantiate(BrokenObject, transform.position, transform.rotation);
			broken.transform.parent = G.S.GetObjectParent(broken);
		}
		Destroy(gameObject);
	}
}
