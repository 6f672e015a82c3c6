/*
 * Lazily stores the component's GameObject and Transform on first access and returns the stored
 * references after that, so subclasses can read CachedGameObject and CachedTransform instead of
 * gameObject and transform.
 */
using UnityEngine;

public class CachedMonoBehaviour : MonoBehaviour
{
    private GameObject cachedGameObject = null;
    private Transform cachedTransform = null;

    public GameObject CachedGameObject
    {
        get
        {
            if (cachedGameObject == null)
            {
                cachedGameObject = gameObject;
            }
            return cachedGameObject;
        }
    }

    public Transform CachedTransform
    {
        get
        {
            if (cachedTransform == null)
            {
                cachedTransform = transform;
            }
            return cachedTransform;
        }
    }
}
