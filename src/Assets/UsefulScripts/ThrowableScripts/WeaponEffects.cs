using UnityEngine;

/** Impact effects of the player's weapons: an effect at the hit point, chosen by what was hit. */
public class WeaponEffects : MonoBehaviour
{
	public GameObject DefaultImpactEffect;
	public GameObject WaterImpactEffect;

	public void ImpactEffects(RaycastHit hit)
	{
		GameObject prefab = hit.collider.gameObject.layer == 4 ? WaterImpactEffect : DefaultImpactEffect;
		if (prefab == null)
		{
			return;
		}
		GameObject effect = (GameObject)Instantiate(prefab, hit.point, Quaternion.FromToRotation(Vector3.up, hit.normal));
		effect.transform.parent = G.S.GetObjectParent(effect);
	}
}
