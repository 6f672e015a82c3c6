/*
 * Destroys its own GameObject once the effect is over. Awake caches the particle systems and the
 * Animation on this GameObject, and every LateUpdate destroys the GameObject once no system is
 * alive and no animation plays; with neither present, it goes on the first LateUpdate.
 */
using UnityEngine;

public class EffectController : CachedMonoBehaviour
{
    /// <summary>
    /// Sets looping on every cached system, so Awake must have run first.
    /// </summary>
    public bool Loop { set { for (int i = 0; i < ParticleSystems.Length; ++i) ParticleSystems[i].loop = value; } }

    public ParticleSystem[] ParticleSystems { get; private set; }
    public Animation Anima { get; private set; }

    public void Stop()
    {
        for (int i = 0; i < ParticleSystems.Length; ++i)
            ParticleSystems[i].Stop();

        if (Anima != null && Anima.clip != null)
            Anima.Stop();
    }

    void Awake()
    {
        ParticleSystems = GetComponents<ParticleSystem>();
        Anima = GetComponent<Animation>();
    }

    void LateUpdate()
    {
        bool shouldDestroy = true;
        for (int i = 0; i < ParticleSystems.Length; ++i)
        {
            if (ParticleSystems[i].IsAlive())
            {
                shouldDestroy = false;
                break;
            }
        }
        if (Anima != null && Anima.isPlaying)
        {
            shouldDestroy = false;
        }
        if (shouldDestroy)
        {
            Destroy(CachedGameObject);
        }
    }
}
