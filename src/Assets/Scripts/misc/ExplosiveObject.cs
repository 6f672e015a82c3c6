using UnityEngine;

/** Blows up when damage takes its hit points: its MineExplosion goes off. */
public class ExplosiveObject : MonoBehaviour
{
	public float hitPoints = 50f;

	private MineExplosion explosion;

	private void Awake()
	{
		explosion = GetComponent<MineExplosion>();
		if (explosion != null)
		{
			explosion.DisableAlign = true;
			explosion.enabled = false;
		}
	}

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
		if (explosion != null)
		{
			explosion.enabled = true;
		}
		else
		{
			Destroy(gameObject);
		}
	}
}
