/*
 * After markDuration seconds, lowers the material alpha by one per second, and destroys the parent
 * GameObject as soon as hitMesh is disabled.
 */
using UnityEngine;

public class FadeOutDecals : MonoBehaviour
{
    private float startTime;
    public int markDuration = 10;
    [HideInInspector]
    public MeshRenderer hitMesh;

    void Start()
    {
        startTime = Time.time;
    }

    void Update()
    {
        if (startTime + markDuration < Time.time)
        {
            Color color = renderer.material.color;
            color.a -= 1f * Time.deltaTime;
            renderer.material.color = color;
        }

        if (hitMesh && !hitMesh.enabled) Destroy(transform.parent.transform.gameObject);
    }
}
