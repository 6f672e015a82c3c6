/*
 * Every physics step, unless the player's data disables the detector, it looks up the nearest
 * crippling anomaly and the nearest random anomaly around the player. It keeps the smaller of the
 * two values and picks one of three clips by comparing that value with NearbyAnomalyMaxDistance
 * and FarAnomalyMaxDistance. The chosen clip plays on the AudioSource that Awake fetched, and it
 * restarts only when the choice changes.
 */
using UnityEngine;
using Anomalies;

public class AnomalyDetector : CachedMonoBehaviour
{
    public Color NoAnomaliesColor = Color.green;

    public Color FarAnomalyColor = Color.yellow;

    public Color NearbyAnomalyColor = Color.red;

    public float NearbyAnomalyMaxDistance = 5f;

    public float FarAnomalyMaxDistance = 20f;

    public AudioClip NoAnomaliesClip;

    public AudioClip FarAnomalyClip;

    public AudioClip NearbyAnomalyClip;

    private AudioSource audioSource;

    /// <summary>
    /// A negative value means the radius has not been read yet: the first pass of FixedUpdate
    /// copies the player's collider radius here, and later passes reuse it.
    /// </summary>
    private float PlayerCollisionRadius = -1f;

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
    }

    private void FixedUpdate()
    {
        if (!GameClient.player.PlayerData.DisableDetector)
        {
            CripplingAnomaly nearestAnomaly = null;
            float nearestAnomalySqrDistance = CripplingAnomaly.GetNearestAnomalySqrDistance(FPSPlayer.Instance.CachedTransform.position, NearbyAnomalyMaxDistance, true, out nearestAnomaly, true);
            RandomAnomaly randomAnomaly = null;
            float nearestAnomalySqrDistance2 = RandomAnomaly.GetNearestAnomalySqrDistance(FPSPlayer.Instance.CachedTransform.position, NearbyAnomalyMaxDistance, true, out randomAnomaly);
            if (nearestAnomalySqrDistance > nearestAnomalySqrDistance2)
            {
                nearestAnomalySqrDistance = nearestAnomalySqrDistance2;
            }
            if (PlayerCollisionRadius < 0f)
            {
                PlayerCollisionRadius = FPSPlayer.Instance.Collision.radius;
            }
            nearestAnomalySqrDistance -= PlayerCollisionRadius;
            if (nearestAnomalySqrDistance < 0f)
            {
                nearestAnomalySqrDistance = 0f;
            }
            AudioClip audioClip = null;
            // Nearby is tested first. With the default thresholds, a value of 3 selects the nearby
            // clip, 12 the far clip and 25 the no-anomaly clip.
            if (nearestAnomalySqrDistance <= NearbyAnomalyMaxDistance)
            {
                audioClip = NearbyAnomalyClip;
            }
            else if (nearestAnomalySqrDistance <= FarAnomalyMaxDistance)
            {
                audioClip = FarAnomalyClip;
            }
            else
            {
                audioClip = NoAnomaliesClip;
            }
            // An unassigned clip silences the detector. Clearing the source's clip makes the next
            // assigned clip count as a change, so it starts playing.
            if (audioClip == null)
            {
                audioSource.Stop();
                audioSource.clip = null;
                return;
            }
            // Comparing with the current clip keeps the same sound from restarting on every
            // physics step.
            if (audioClip != audioSource.clip)
            {
                audioSource.clip = audioClip;
                audioSource.Play();
            }
        }
    }
}
