using UnityEngine;

/** The rain around the player: its particle systems and its sound, whose volume follows the rain's strength. */
public class RainController : MonoBehaviour
{
	public ParticleSystem[] RainParticleSystems = new ParticleSystem[0];
	public int MaxParticlesLimit = 1000;
	public AudioSource RainSound;

	private float defaultVolume = -1f;

	public void SetRainSoundVolumeFactor(float factor)
	{
		if (RainSound == null)
		{
			return;
		}
		// The first call records the volume set beforehand, so factors scale it rather than
		// compound. Volume 0.8 at factor 0.5 gives 0.4; factor 1 later gives 0.8 again.
		if (defaultVolume < 0f)
		{
			defaultVolume = RainSound.volume;
		}
		RainSound.volume = defaultVolume * factor;
	}
}
