/*
 * Deactivates every assigned NPC object at Start, and ActivateObject switches them all back on,
 * skipping empty array slots in both passes.
 */
using UnityEngine;

public class MonsterItemTrap : MonoBehaviour
{
    public GameObject[] npcsToTrigger;

    void Start()
    {
        for (int i = 0; i < npcsToTrigger.Length; ++i)
        {
            if (npcsToTrigger[i])
                npcsToTrigger[i].SetActive(false);
        }
    }

    void ActivateObject()
    {
        for (int i = 0; i < npcsToTrigger.Length; ++i)
        {
            if (npcsToTrigger[i])
                npcsToTrigger[i].SetActive(true);
        }
    }
}
