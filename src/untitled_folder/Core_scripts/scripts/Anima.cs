/*
 * Plays an Animation when the player comes within MinPlayerDistance of the animated object. In
 * collision mode it plays instead when something on layer 11 collides with this object. Both paths
 * check isTriggerActive before startAnimation records the start time, and TriggerRestartPeriod
 * counts from that time before the trigger rearms.
 */
using UnityEngine;

public class AnimationStarterTrigger : CachedMonoBehaviour
{
    public Animation Anima;
    public AnimationClip AnimaClip;
    public WrapMode AnimaWrapMode = WrapMode.Loop;
    public bool UseCollision;
    public float MinPlayerDistance;
    public float DistanceUpdateDelay = 0.5f;
    public float TriggerRestartPeriod;

    private Transform monitoredObject;
    private float sqrMinPlayerDistance;
    private float nextDistanceUpdateTime;
    private float triggerStartTime;

    private void Awake()
    {
        if (Anima == null)
        {
            Anima = GetComponent<Animation>();
        }
        if (Anima != null)
        {
            monitoredObject = Anima.transform;
        }
        // Squared so Update can compare it with sqrMagnitude without taking a square root.
        sqrMinPlayerDistance = MinPlayerDistance * MinPlayerDistance;
    }

    private void Update()
    {
        if (!UseCollision && monitoredObject != null && isTriggerActive() && Time.realtimeSinceStartup >= nextDistanceUpdateTime && !FPSPlayer.Instance.IsDead)
        {
            Vector3 position = monitoredObject.position;
            // When the vertical gap is within half the player's collider height, the heights are
            // aligned so only horizontal distance counts. For a collider 2 units tall, a 0.8 gap
            // is ignored, but a 1.5 gap stays in the distance.
            if (Mathf.Abs(FPSPlayer.Instance.CachedTransform.position.y - position.y) <= FPSPlayer.Instance.Collision.bounds.size.y * 0.5f)
            {
                position.y = FPSPlayer.Instance.CachedTransform.position.y;
            }
            float sqrMagnitude = (position - FPSPlayer.Instance.CachedTransform.position).sqrMagnitude;
            if (sqrMagnitude <= sqrMinPlayerDistance)
            {
                startAnimation();
            }
            nextDistanceUpdateTime = Time.realtimeSinceStartup + DistanceUpdateDelay;
        }
    }

    public void OnCollisionEnter(Collision col)
    {
        if (UseCollision && col.gameObject.layer == 11 && isTriggerActive())
        {
            startAnimation();
        }
    }

    private bool isTriggerActive()
    {
        // A start time of 0 means the animation was never started. Otherwise only a positive
        // period rearms it: a start at 10 s with a period of 5 allows another start from 15 s, and
        // a period of 0 leaves the trigger spent.
        return triggerStartTime == 0f || (TriggerRestartPeriod > 0f && Time.realtimeSinceStartup >= triggerStartTime + TriggerRestartPeriod);
    }

    private void startAnimation()
    {
        if (AnimaClip != null)
        {
            Anima.clip = AnimaClip;
        }
        if (Anima.clip != null)
        {
            Anima.clip.wrapMode = AnimaWrapMode;
        }
        Anima.Play();
        triggerStartTime = Time.realtimeSinceStartup;
    }
}
