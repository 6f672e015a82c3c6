/*
 * Flashlight behaviour that toggles a Light with a key, plays an on or off sound, and starts or
 * stops two optional particle systems. While the light is on and battery use is enabled, the
 * charge drains every frame. Light intensity scales with the remaining charge. At zero charge the
 * light is forced off. Recharge adds charge and switches the light back on.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class GkFlashlight : MonoBehaviour {
	public AudioClip onSound;
	public AudioClip offSound;
	public KeyCode onOffKey=KeyCode.F;
	public ParticleSystem lightDust;
	public ParticleSystem otherParticles;
	bool on=true; 
	public bool useBattery=true;
	/// <summary>
	/// Number of seconds a full 100 percent charge lasts. A value of zero or less also disables the
	/// toggle key in Update.
	/// </summary>
	public float dechargeRate=300;
	public float batteryPercentage=100;
	public float maxBattery=100;
	Light lightSource;
	public float MaxLightIntensity=1.5f;
	float timer;

	/// <summary>
	/// Recharging turns the light on and plays the on sound, but does not restart the particles.
	/// The added amount is not clamped here; the next Update clamps it to maxBattery.
	/// </summary>
	public void  Recharge (float amount) {
		if (!on) {
            on = true;
			audio.PlayOneShot(onSound);
		}
		batteryPercentage += amount;
	}
	
	/// <summary>
	/// The Light is looked up on this GameObject, and Update uses it every frame without a null
	/// check. RequireComponent only guarantees the AudioSource that the audio shortcut plays
	/// through.
	/// </summary>
	void  Awake () {
		lightSource = GetComponent<Light>();
	}
		
	void  Update () {
		timer += Time.deltaTime;
		// The timer debounces the key: a toggle needs at least 0.2 seconds since the last toggle
		// or forced shutdown.
		if (Input.GetKeyDown(onOffKey) && timer>=0.2f && dechargeRate > 0) {
            on = !on;
            if (on) {
                audio.PlayOneShot(onSound);
                if (lightDust) {
                    lightDust.Play();
                }
                if (otherParticles) {
                    otherParticles.Play();
                }
                on = true;
            }
            else {
                audio.PlayOneShot(offSound);
                if (lightDust)
                {
                    lightDust.Stop();
                }
                if (otherParticles) {
                    otherParticles.Stop();
                }
                on = false;
            }
			timer = 0;
		}
		
		if (on) {
			lightSource.enabled = true;
			if (useBattery == true) {
				// Drain per second is 100 divided by dechargeRate. With the default 300, that is
				// about 0.333 per second, so 100 percent lasts 300 seconds.
				batteryPercentage -= Time.deltaTime*(100/dechargeRate);
                
			}
		}
		else {
			lightSource.enabled = false;
		}
		
		// Clamping runs every frame, whether the light is on or off. It keeps the charge within 0
		// to maxBattery and makes the exact-zero test below reachable.
		batteryPercentage = Mathf.Clamp(batteryPercentage,0,maxBattery);

        if (useBattery) {
			// The off sound plays only if the light was still on, so repeated frames at zero stay
			// silent. Intensity is restored to the maximum while the light is disabled.
			if (batteryPercentage == 0) {
                if (on) {
                    audio.PlayOneShot(offSound);
                }
                on = false;
				timer = 0;
				if (lightDust)
					lightDust.Stop();
				if (otherParticles != null)
					otherParticles.Stop();
				lightSource.intensity = MaxLightIntensity;
				lightSource.enabled = false;
			}
			else {
				// Intensity is proportional to the charge. For example, at 50 percent with the
				// default 1.5, intensity is 0.75.
				lightSource.intensity = (MaxLightIntensity*(batteryPercentage/100));
			}
		}
	}
}
