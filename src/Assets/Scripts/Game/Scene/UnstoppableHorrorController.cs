/*
 * A monster that moves toward the player only while it is off camera horizontally and within
 * MaxDistance, and that freezes while seen. Update runs a four-state machine. IDLE waits. MOVING
 * steps toward the player at set intervals and snaps to the ground by raycast. KILLING pins the
 * monster to the player's placeholder and ends the death sequence once the animation and sound
 * finish. DYING removes the monster after its animation. setState starts each state's animation
 * and sound and calls Update at once. A static set tracks live instances for nearest-distance
 * queries.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnstoppableHorrorController :
    CachedMonoBehaviour
{
    /// <summary>
    /// Entries are added in Awake and removed in OnDestroy.
    /// </summary>
    private static HashSet<UnstoppableHorrorController> horrorsSet = new HashSet<UnstoppableHorrorController>();
    /// <summary>
    /// Returns the smallest horizontal squared distance, since fromPosition takes each horror's Y,
    /// or float.MaxValue when no horror qualifies.
    /// </summary>
    public static float GetNearestHorrorSqrDistance(Vector3 fromPosition, bool bOnlyVisible)
    {
        var distance = float.MaxValue;
        foreach (var horror in horrorsSet)
        {
            if (bOnlyVisible && !horror.IsVisibleByPlayer())
            {
                continue;
            }
            var horrorTransform = horror.CachedTransform;
            var actualFromPosition = fromPosition;
            actualFromPosition.y = horrorTransform.position.y;
            var horrorSqrDistance = (actualFromPosition - horrorTransform.position).sqrMagnitude;
            if (horrorSqrDistance < distance)
            {
                distance = horrorSqrDistance;
            }
        }
        return distance;
    }

    /// <summary>
    /// Index 0 plays the idle and movement sounds, and index 1 plays the killing and death sounds;
    /// when left empty, the array is filled from the object's AudioSources.
    /// </summary>
    public AudioSource[] Sources = new AudioSource[0];
    public AudioClip IdleSound;
    public AudioClip MovementSound;
    public AudioClip KillingSound;
    public AudioClip DeathSound;
    public GameObject Horror;
    public string IdleStateName = "Idle";
    public string MovementStateName = "Moving";
    public string KillingStateName = "Killing";
    public string DeathStateName = "Dying";

    public float MinDistance = 10f; // min distance to kill

    public float MaxDistance = 100f; // max distance to activate

    /// <summary>
    /// Fraction of the horror-to-player vector covered in each step. Example: with 0.5, a gap of 40
    /// becomes 20, then 10.
    /// </summary>
    public float MovementDistance = 0.5f; // moving offset

    public float IdlePeriod; // speed of idle sound playing

    public float MovementPeriod; // Steps speed

    /// <summary>
    /// Lifetime in seconds; 0 or less turns it off.
    /// </summary>
    public float TTL;

    private Animator horrorAnimator;
    private Transform horrorTransform;
    private Transform playerTransform;
    private float sqrMinDistance;
    private float sqrMaxDistance;

    /// <summary>
    /// Time of the next sound check or step; setState sets it to now so the first step happens at
    /// once.
    /// </summary>
    private float updateTime;
    private float deathTime;

    private States State;
    private Camera mainCamera;
    private FPSPlayer fpsPlayer;
    private bool bKilled;

    private void Awake()
    {
        if (Sources.Length == 0)
        {
            Sources = GetComponents<AudioSource>();
        }
        if (Horror != null)
        {
            horrorAnimator = Horror.GetComponent<Animator>();
            horrorTransform = Horror.transform;
        }
        sqrMinDistance = MinDistance * MinDistance;
        sqrMaxDistance = MaxDistance * MaxDistance;
        horrorsSet.Add(this);
    }

    private void Start()
    {
        this.fpsPlayer = FPSPlayer.Instance;
        playerTransform = fpsPlayer.CachedTransform;
        mainCamera = fpsPlayer.mainCamera;
        if (TTL > 0f)
            deathTime = Time.time + TTL;
    }

    private void Update()
    {
        // Despite the name, the vector keeps its vertical part, so sqrDist and the step are fully
        // 3D.
        var diff2D = CachedTransform.position - playerTransform.position;
        var sqrDist = diff2D.sqrMagnitude;
        var isVisible = IsVisibleByPlayer();
        // In observer mode the horror is never close enough, so it never starts moving.
        var isCloseEnough = !FPSPlayer.IsObserverMode && sqrDist <= sqrMaxDistance;
        switch (State)
        {
            case States.IDLE:
                if (!isAnimationBeingPlayed(IdleStateName))
                {
                    playAnimation(IdleStateName);
                }

                if (Time.time >= updateTime)
                {
                    if (!isSoundBeingPlayed(true))
                    {
                        playSound(IdleSound, true);
                    }
                    updateTime = Time.time + IdlePeriod;
                }

                if (!isVisible && isCloseEnough)
                {
                    setState(States.MOVING);
                    return;
                }
                break;
            case States.MOVING:
                // The visibility check comes before the kill check, so a horror that is being
                // watched cannot start a kill from MOVING.
                if (isVisible || !isCloseEnough)
                {
                    setState(States.IDLE);
                    return;
                }
                else
                if (sqrDist <= sqrMinDistance)
                {
                    setState(States.KILLING);
                    return;
                }
                else
                {
                    if (!isAnimationBeingPlayed(MovementStateName))
                    {
                        playAnimation(MovementStateName);
                    }

                    if (Time.time >= updateTime)
                    {
                        if (!isSoundBeingPlayed(true))
                        {
                            playSound(MovementSound, true);
                        }
                        var offset = diff2D * MovementDistance;
                        // Moves toward the player by the offset, then casts a ray down from 100
                        // units above against layers 4 and 10 to set the height; if nothing is
                        // hit, the height stays as it is.
                        var pos = CachedTransform.position - offset;
                        var mask = (1 << 4) | (1 << 10);
                        RaycastHit hit;
                        if (Physics.Raycast(pos + Vector3.up * 100f, Vector3.down, out hit, float.PositiveInfinity, mask))
                        {
                            pos.y = hit.point.y;
                        }
                        CachedTransform.position = pos;
                        updateTime = Time.time + MovementPeriod;
                    }
                }
                break;
            case States.KILLING:
                CachedTransform.position = fpsPlayer.HorrorPlaceholder.position;
                CachedTransform.rotation = fpsPlayer.HorrorPlaceholder.rotation;
                // With no animator or no second AudioSource, those checks read false, so the kill
                // ends as soon as the other one stops.
                if (!isAnimationBeingPlayed(KillingStateName) && !isSoundBeingPlayed(false))
                {
                    // Runs the damage step in case the animation event never fired; bKilled
                    // prevents a second FinishHorrificDeath.
                    OnDamageEvent();
                    Destroy(CachedGameObject);
                    return;
                }
                break;
            case States.DYING:
                if (!isAnimationBeingPlayed(DeathStateName) && !isSoundBeingPlayed(false))
                {
                    Destroy(CachedGameObject);
                    return;
                }
                break;
        }
        // The horror turns to face the player only while unseen, so it never turns while watched.
        if (isCloseEnough && !isVisible)
        {
            lookAtPlayer();
        }

        // Make the monster go away after a certain time. The purpose of this is to free the monster if it gets stuck somewhere
        if (State != States.KILLING && !isVisible && deathTime > 0f && Time.time >= deathTime)
        {
            deathTime = 0f;
            setState(States.DYING);
        }
    }

    void OnDestroy()
    {
        horrorsSet.Remove(this);
    }

    /// <summary>
    /// Called from the animation event forwarder or when a kill ends. It finishes the player's
    /// death at most once and hides the Horror child, so Horror must be assigned.
    /// </summary>
    public void OnDamageEvent()
    {
        if (!bKilled && fpsPlayer != null)
        {
            fpsPlayer.FinishHorrificDeath();
        }
        horrorTransform.gameObject.SetActive(false);
        bKilled = true;
    }

    /// <summary>
    /// Returns in the calling Update after each setState stop the old state's code from running
    /// once the nested Update has handled the new state.
    /// </summary>
    void setState(States state)
    {
        State = state;
        updateTime = Time.time;
        if (state == States.DYING)
        {
            playAnimation(DeathStateName);
            playSound(DeathSound, false);
        }
        else
        if (state == States.KILLING)
        {
            playAnimation(KillingStateName);
            playSound(KillingSound, false);
            if (fpsPlayer != null)
            {
                fpsPlayer.StartHorrificDeath();
            }
        }

        // Called to reduce the chance that the horror is seen for 1 frame
        Update();
    }

    void lookAtPlayer()
    {
        var lookPos = playerTransform.position;
        lookPos.y = this.CachedTransform.position.y;
        horrorTransform.LookAt(lookPos);
    }

    /// <summary>
    /// Checks only that the Horror child is in front of the camera and horizontally inside the
    /// viewport; vertical position and occlusion are not checked.
    /// </summary>
    public bool IsVisibleByPlayer()
    {
        if (mainCamera == null)
            return false;
        var viewPortPos = mainCamera.WorldToViewportPoint(horrorTransform.position);
        return viewPortPos.z > 0f && viewPortPos.x > 0f && viewPortPos.x < 1f;
    }

    void playAnimation(string animationStateName)
    {
        if (horrorAnimator != null && animationStateName.Length > 0)
        {
            horrorAnimator.Play(animationStateName);
        }
    }

    bool isAnimationBeingPlayed(string animationStateName)
    {
        return horrorAnimator != null && horrorAnimator.GetCurrentAnimatorStateInfo(0).IsName(animationStateName);
    }

    bool isSoundBeingPlayed(bool bPrimary)
    {
        var src = getAudioSource(bPrimary);
        return src != null && src.isPlaying;
    }

    void playSound(AudioClip clip, bool bPrimary)
    {
        var source = getAudioSource(bPrimary);
        if (source != null && clip != null)
        {
            source.clip = clip;
            source.Play();
        }
    }

    /// <summary>
    /// Returns null when the array has no source at that index.
    /// </summary>
    AudioSource getAudioSource(bool primary)
    {
        int idx = primary ? 0 : 1;
        return idx < Sources.Length ? Sources[idx] : null;
    }

    enum States
    {
        IDLE,
        MOVING,
        KILLING,
        DYING,
    }
}
