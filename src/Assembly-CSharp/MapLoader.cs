/*
 * Loads the scene named by MapName when a layer-11 collider enters the trigger.
 */
using UnityEngine;

public class MapLoader : MonoBehaviour
{
    public string MapName = string.Empty;

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.layer == 11)
        {
            GameClient.S.LoadScene(MapName, false);
        }
    }
}
