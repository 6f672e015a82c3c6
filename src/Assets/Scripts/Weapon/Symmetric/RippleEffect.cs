/*
 * Expands a ripple's scale while fading its material alpha, and destroys the object once alpha
 * drops below zero.
 */
using UnityEngine;

public class RippleEffect : MonoBehaviour
{
	private float fade = 1f;
	private Vector3 scaleness = Vector3.one * 0.01f;
	public bool slow = false;
	public bool small = false;

	void Start()
    {
		if (small) fade = 0.5f;
    }

    // Update is called once per frame
    void Update()
    {
		// Scale grows and alpha fades at one third per second, or half that when slow. A small
		// ripple starts at half alpha, so it lasts about 1.5 s instead of 3.
		float add = Time.deltaTime / 3;
		float mult = 1;
		if (slow) mult = 0.5f;
		scaleness.x += add * mult;
		scaleness.y += add * mult;
		scaleness.z += add * mult;
		transform.localScale = scaleness;
		
		
		fade -= add * mult;
		renderer.material.color = new Color(1f, 1f, 1f, fade);
		
		if(fade < 0)
			GameObject.Destroy(gameObject);
    }
}
