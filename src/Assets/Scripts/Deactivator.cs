/*
 * On Awake, disables the whole object when Useful.IsJunkDevice returns true. Otherwise it turns
 * off shadow casting and receiving on the mesh renderers found under the object.
 */
using UnityEngine;

public class Deactivator : MonoBehaviour 
{
    void Awake()
    {
        if (Useful.IsJunkDevice())
        {
            gameObject.SetActive(false);
            return;
        }

        MeshRenderer[] rends = GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < rends.Length; ++i)
        {
            rends[i].castShadows = false;
            rends[i].receiveShadows = false;
        }
    }
}
