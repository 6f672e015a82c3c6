#if SERVER
using HighriseServer;
using AI;
#endif

using UnityEngine;

public class WaveSpawner : MonoBehaviour
{
    public WavesController WavesController = new WavesController();

    protected void Awake()
    {
        Destroy(gameObject);
    }
}
