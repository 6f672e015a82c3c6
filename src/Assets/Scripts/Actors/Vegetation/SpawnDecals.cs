/*
 * On start, thins out the child decals, scatters them within 5 units on X and Z and turns them
 * randomly, then hands the survivors to the World object's DecalsController and detaches them.
 */
using UnityEngine;

// Спавнит декали на реальную землю. Повесить на салон
public class SpawnDecals : MonoBehaviour
{
    // рандомно дистанс 5

	public int probability = 100;

	void Start()
	{
		Decal[] components = GetComponentsInChildren<Decal>();

		DecalsController decalsStore = GameObject.Find("World").GetComponent<DecalsController>();

		if (!decalsStore) { return; }

		foreach (Decal decal in components)
		{
			// Random.value is at most 1, so probability 100 keeps every decal, while 30 keeps
			// about 30% of them.
			if (Random.value * 100 > probability)
			{
				DestroyImmediate(decal.gameObject);

				continue;
			}
			
			decal.gameObject.transform.position += new Vector3(Random.Range(-5f, 5f), 0f, Random.Range(-5f, 5f));

			Vector3 currentRotation = decal.gameObject.transform.eulerAngles;

			currentRotation.y = Random.Range(0f, 360f);

			decal.gameObject.transform.eulerAngles = currentRotation;

			decalsStore.AddDecal(decal.gameObject);
			
			decal.gameObject.transform.parent = null;
		}
	}
}
