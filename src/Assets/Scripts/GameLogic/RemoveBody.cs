using UnityEngine;

/** On a dead body left by a mob: removes it once it has lain for bodyStayTime seconds (while enabled). */
public class RemoveBody : MonoBehaviour
{
	public float bodyStayTime = 15.0f;

	private void Update()
	{
		bodyStayTime -= Time.deltaTime;
		if (bodyStayTime <= 0f)
		{
			Destroy(gameObject);
		}
	}
}
