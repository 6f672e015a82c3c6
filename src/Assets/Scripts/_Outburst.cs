/*
 * Runs a repeating timed hazard. It counts game time down to a scheduled start, then for a set
 * length applies periodic damage and morale loss to the player, camera kicks, fog changes and a
 * particle effect, and then schedules the next phase. Descr is a queue of phase descriptions, and
 * its first entry is the current one; after each outburst the front entry is dropped unless it is
 * the last, which then repeats. Update drives ProcessStartStop every frame, and SkipHours drives
 * it with one large step. Save and Load persist both countdowns as fractions of DayController's
 * day length, together with every phase.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;

public class OutburstController : MonoBehaviour
{
    /// <summary>
    /// Records that a scene search was made, so S calls FindObjectOfType at most once, even when
    /// nothing was found. ResetSearch, OnDestroy or an Awake with no phases clears it.
    /// </summary>
    static bool bSearchedForObject = false;

    /// <summary>
    /// Seconds between fog and particle emission updates during an outburst.
    /// </summary>
    private const float FLTickDelta = 0.03f;
    
    private static OutburstController _S = null;
    /// <summary>
    /// Lazy singleton accessor. Unlike isInstantiated, it may search the scene on first use.
    /// </summary>
    public static OutburstController S
    {
        get 
        {
            if (_S == null && !bSearchedForObject)
            {
                _S = FindObjectOfType<OutburstController>();
                bSearchedForObject = true;
            }

            return _S;
        }
    }

    public static bool isInstantiated()
    {
        return _S != null;
    }

    public static void ResetSearch()
    {
        bSearchedForObject = false;
    }

    public void Awake()
    {
        // SetUpOutburst reads Descr[0], so with no phases this removes the component (not the
        // GameObject) and clears the singleton state.
        if (Descr.Count < 1)
        {
            _S = null;
            bSearchedForObject = false;
            Destroy(this);
            return;
        }

        _S = this;
    }

    void OnDestroy()
    {
        _S = null;
        bSearchedForObject = false;
    }
    
    public AudioSource OutburstSound;
    public ParticleSystem LightningParticle;

    public int StartQuestTaskID;
    public bool IsStarted = false;

    public bool IsInOutburst = false;
    [NonSerialized]
    public Action OutburstStartCallback;
    [NonSerialized]
    public Action OutburstEndCallback;
    /// <summary>
    /// Set to Descr[0] by SetUpOutburst, by the outburst start and by Load. Its TillNextTick counts
    /// down the damage ticks.
    /// </summary>
    private OutbusrtDamageDescrption CurDamage = null;

    /// <summary>
    /// Game seconds left in the running outburst. It goes negative by the overshoot of the frame
    /// that ends the outburst.
    /// </summary>
    [NonSerialized]
    [HideInInspector]
    public float OutburstSecondsLeft = 0f;
    /// <summary>
    /// Game seconds until the next outburst. It can go negative by a frame's overshoot, which is
    /// then carried into the outburst length.
    /// </summary>
    [NonSerialized]
    [HideInInspector]
    public float SecondsTillOutburst = 0f;

    /// <summary>
    /// The queue of phases. It must hold at least one entry, and Load replaces its contents.
    /// </summary>
    public List<OutbusrtDamageDescrption> Descr = new List<OutbusrtDamageDescrption>();

    #region Shake Sun and/or Earth

    /// <summary>
    /// Full length of the current outburst in seconds, used to turn OutburstSecondsLeft into
    /// progress from 0 to 1.
    /// </summary>
    private float OutburstTime = 0f;
    /// <summary>
    /// Both kick curves are evaluated at that progress. By default the period eases from 2 seconds
    /// down to 1 second between kicks, and the amount stays at 25.
    /// </summary>
    public AnimationCurve KickPeriod = AnimationCurve.EaseInOut(0f, 2f, 1f, 1f);
    public AnimationCurve KickAmount = AnimationCurve.Linear(0f, 25f, 1f, 25f);

    /// <summary>
    /// Particle emission rate over progress, by default easing from 5 to 150.
    /// </summary>
    public AnimationCurve ParticlesEmissionRate = AnimationCurve.EaseInOut(0f, 5f, 1f, 150f);

    private ParticleSystem RealPartSys = null;

    private float lastKickTime = 0f;

    private float origParticlesEmissionRate = 0f;

    public float MobDamageReduction = 50f;
    /// <summary>
    /// Multiplier on outburst damage and morale loss, set by OutburstShelter. Values within 0.001
    /// of zero skip the tick entirely.
    /// </summary>
    [NonSerialized]
    public float DamageMod = 1f;

    #endregion

    #region Save&Load

    /// <summary>
    /// Format byte that Save writes first.
    /// </summary>
    private byte version = 0;

    #endregion

    /// <summary>
    /// Set on the first start, when the OutburstSound field is replaced by its instantiated copy,
    /// so later outbursts reuse that copy.
    /// </summary>
    [NonSerialized]
    private bool SoundInstantiatied = false;
    /// <summary>
    /// The Time.time after which the next fog and particle update may run.
    /// </summary>
    [NonSerialized]
    private float NextFLTickTime = 0f;

    /// <summary>
    /// Starts the countdown to the front phase. It takes the hours from the current hour (moved
    /// back by minusHour, wrapping past midnight) to StartHour on the same or a later clock, adds
    /// DaysDelay minus minusDays days, and converts at DayLength/24 seconds per hour. Example:
    /// StartHour 3, hour 22, DaysDelay 3 and DayLength 1200 give 3 &lt; 22, so the target is 27;
    /// that is 72 + 5 = 77 hours, and 77 × 50 = 3850 seconds.
    /// </summary>
    private void SetUpOutburst(int minusHour, int minusDays)
    {
        IsStarted = true;
        CurDamage = Descr[0];

        byte envisionedHour = CurDamage.StartHour;
        int curHour = DayController.S.CurrentHour - minusHour;
        // minusHour is below 24 when it comes from ProcessStartStop, so one wrap is enough.
        if (curHour < 0)
        {
            curHour += 24;
        }
        if (envisionedHour < curHour)
        {
            envisionedHour += 24;
        }
        // If minusDays uses up the delay and the result is zero or negative, the outburst starts
        // on the next ProcessStartStop call.
        SecondsTillOutburst = ((CurDamage.DaysDelay - minusDays) * 24 + (envisionedHour - curHour)) * DayController.S.DayLength / 24f;
        
        return;
    }

    private void SetUpOutburst()
    {
        SetUpOutburst(0, 0);
    }

    public void Start()
    {
        // A StartQuestTaskID of zero or less starts the schedule at once. Otherwise the schedule
        // waits until QuestTaken finds the quest taken or completed.
        if (StartQuestTaskID <= 0)
        {
            SetUpOutburst();
        }
        else
        {
            QuestTaken();
        }
    }

    /// <summary>
    /// Can be called repeatedly, because the IsStarted guard keeps a running countdown from being
    /// reset.
    /// </summary>
    public void QuestTaken()
    {
        if (!IsStarted && GameClient.player.PlayerData.IsQuestTakenOrCompleted(StartQuestTaskID))
        {
            SetUpOutburst();
        }
    }

    private void StartOutburst()
    {
        if (OutburstStartCallback != null)
        {
            OutburstStartCallback();
        }

        if (OutburstSound != null)
        {
            if (!SoundInstantiatied)
            {
                // The prefab reference is replaced by the scene copy, which is parented to the
                // player. Assigning its world position to localPosition keeps the prefab's
                // position as its offset from the player.
                OutburstSound = Instantiate(OutburstSound) as AudioSource;
                Transform oSoundTr = OutburstSound.transform;
                oSoundTr.parent = FPSPlayer.Instance.CachedTransform;
                oSoundTr.localPosition = oSoundTr.position;
                SoundInstantiatied = true;
            }
            OutburstSound.Play();
        }
        if (LightningParticle != null)
        {
            // A new particle instance is created for every outburst and parented to the player in
            // the same way. Its particle cap is raised to at least 800.
            RealPartSys = Instantiate(LightningParticle) as ParticleSystem;
            Transform oParticlesTr = RealPartSys.transform;
            oParticlesTr.parent = FPSPlayer.Instance.CachedTransform;
            oParticlesTr.localPosition = oParticlesTr.position;
			oParticlesTr.localScale = new Vector3(40, 40, 1f);

            origParticlesEmissionRate = RealPartSys.emissionRate;
            if (RealPartSys.maxParticles < 800)
            {
                RealPartSys.maxParticles = 800;
            }
            RealPartSys.Play();
        }
    }
    private void StopOutburst()
    {
        if (OutburstEndCallback != null)
        {
            OutburstEndCallback();
        }
        
        if (OutburstSound != null)
        {
            OutburstSound.Stop();
        }
        if (RealPartSys != null)
        {
            RealPartSys.Stop();
            Destroy(RealPartSys);
            // Clearing the reference lets the next StartOutburst create a fresh instance, and
            // stops Update from setting an emission rate on it.
            RealPartSys = null;
        }
    }

    /// <summary>
    /// Advances the schedule by the skipped time in one step; for example, 8 hours with DayLength
    /// 1200 is 400 seconds. One call can start and end at most one outburst.
    /// </summary>
    public void SkipHours(int amount)
    {
        if (!IsStarted) return;

        float skipDeltaTime = amount * DayController.S.DayLength / 24f;
        ProcessStartStop(skipDeltaTime);
    }

    /// <summary>
    /// Kicks the player once the period from KickPeriod at progress time has passed since the last
    /// kick. Half the time the KickAmount value is halved, for example 25 becomes 12.5, and it is
    /// passed as both the first and the third Kick argument.
    /// </summary>
    public void Kick(float time)
    {
        if (lastKickTime + KickPeriod.Evaluate(time) < Time.time)
        {
            lastKickTime = Time.time;
            float kickAmount = KickAmount.Evaluate(time);
            if (UnityEngine.Random.Range(0f, 1f) < 0.5f)
            {
                kickAmount = kickAmount * 0.5f;
            }
            FPSPlayer.Instance.Kick(kickAmount, 0f, kickAmount);
        }
    }

    private void ProcessStartStop(float deltaTime)
    {
        if (IsStarted)
        {
            int dayStartTime = DayController.S.StartTime;
            if (!IsInOutburst) // waiting for outburst to start
            {
                SecondsTillOutburst -= deltaTime;
                if (SecondsTillOutburst <= 0f)
                {
                    StartOutburst();
                    CurDamage = Descr[0];

                    OutburstTime = CurDamage.LengthHours * DayController.S.DayLength / 24f;
                    // The negative overshoot shortens the outburst, and deltaTime is added back
                    // because the block below subtracts it again in this same call. Example: 0.01
                    // s left and a 0.03 s frame give -0.02; with OutburstTime 250 this is 250 −
                    // 0.02 + 0.03 = 250.01, which becomes 249.98 after the subtraction.
                    OutburstSecondsLeft = OutburstTime + SecondsTillOutburst + deltaTime;
                    IsInOutburst = true;
                }
            }
            if (IsInOutburst) // waiting for outburst to end
            {
                OutburstSecondsLeft -= deltaTime;
                if (OutburstSecondsLeft <= 0f)
                {
                    StopOutburst();

                    // The last phase is never removed, so it repeats for every later outburst.
                    if (Descr.Count > 1)
                    {
                        Descr.RemoveAt(0);
                    }

                    // Converts the overrun past the end into whole days and hours that the next
                    // countdown subtracts, dropping any part of an hour. Example: -1500 s with
                    // DayLength 1200 gives 1.25 days, which is 1 day and 6 hours.
                    float timeTill = -OutburstSecondsLeft / DayController.S.DayLength;
                    int timeDays = Mathf.FloorToInt(timeTill);
                    timeTill = timeTill - timeDays;
                    int timeHours = Mathf.FloorToInt(timeTill * 24);

                    SetUpOutburst(timeHours, timeDays);
                    IsInOutburst = false;
                }
            }
        }
    }

    public void Update()
    {
        if (IsStarted)
        {
            ProcessStartStop(Time.deltaTime);
            if (IsInOutburst)
            {
                CurDamage.TillNextTick -= Time.deltaTime;
                if (CurDamage.TillNextTick <= 0f)
                {
                    // A shelter with full reduction sets DamageMod to 0, which skips both damage
                    // and morale for this tick.
                    if (Mathf.Abs(DamageMod) > 0.001f)
                    {
                        float randDamage = UnityEngine.Random.Range(CurDamage.MinDPT, CurDamage.MaxDPT) * DamageMod;
                        FPSPlayer.Instance.ApplyDamage(null, randDamage, CurDamage.DamType, DeathReason.OUTBURST, false, CharacterDamage.DamageDirection.UNKNOWN_SIDE, false, CurDamage.PainColor);
                        // Morale is lowered on the primary map, and on other maps while
                        // STORY2IsMoraleHidden is false.
                        if (Useful.GetCurrentMapType() == MapTypes.PRIMARY || !GameSettings.S.STORY2IsMoraleHidden)
                        {
                            float randAwk = UnityEngine.Random.Range(CurDamage.MinMPT, CurDamage.MaxMPT) * DamageMod;
                            GameClient.player.PlayerData.ChangeMorale(-randAwk, DeathReason.OUTBURST);
                        }
                    }
                    // The timer restarts from TickTime instead of adding to the remainder, so a
                    // long frame never deals several ticks at once.
                    CurDamage.TillNextTick = CurDamage.TickTime;
                }

                // Progress through the outburst, from 0 at its start to 1 at its end. For example,
                // 100 of 250 seconds left gives 0.6.
                float curTime = 1f - OutburstSecondsLeft / OutburstTime;

                if (NextFLTickTime < Time.time)
                {
                    NextFLTickTime = FLTickDelta + Time.time;
                    if (OutburstFogModifier.S != null)
                    {
                        OutburstFogModifier.S.SetFog(curTime);
                    }
                    if (RealPartSys != null)
                    {
                        RealPartSys.emissionRate = ParticlesEmissionRate.Evaluate(curTime);
                    }
                }

                // Kick applies its own KickPeriod spacing, so calling it every frame does not kick
                // every frame.
                Kick(curTime);
            }
        }
    }

    #region Save&Load

    /// <summary>
    /// Countdowns are stored as fractions of a day, so a load with a different DayLength keeps the
    /// same in-game time. Each countdown is written only when its flag is true, and Load must read
    /// in exactly this order.
    /// </summary>
    public void Save(BinaryWriter writer)
    {
        writer.Write(version);

        writer.Write(IsStarted);
        if (IsStarted)
        {
            writer.Write(SecondsTillOutburst / DayController.S.DayLength);
        }

        writer.Write(IsInOutburst);
        if (IsInOutburst)
        {
            writer.Write(OutburstSecondsLeft / DayController.S.DayLength);
        }

        int descrCount = Descr.Count;
        writer.Write(descrCount);
        for (int i = 0; i < descrCount; ++i)
        {
            Descr[i].Save(writer);
        }
    }

    public void Load(BinaryReader reader)
    {
        byte ver = reader.ReadByte();

        IsStarted = reader.ReadBoolean();
        if (IsStarted)
        {
            SecondsTillOutburst = reader.ReadSingle() * DayController.S.DayLength;
        }

        IsInOutburst = reader.ReadBoolean();
        if (IsInOutburst)
        {
            OutburstSecondsLeft = reader.ReadSingle() * DayController.S.DayLength;
        }

        int descrCount = reader.ReadInt32();
        Descr.Clear();
        for (int i = 0; i < descrCount; ++i)
        {
            OutbusrtDamageDescrption d = new OutbusrtDamageDescrption();
            d.Load(reader);
            Descr.Add(d);
        }
        // Requires at least one saved phase. OutburstTime is restored only when an outburst was
        // running, since progress is computed only then.
        CurDamage = Descr[0];
        if (IsInOutburst)
        {
            OutburstTime = CurDamage.LengthHours * DayController.S.DayLength / 24f;
        }
    }

    #endregion
}

/// <summary>
/// One outburst phase. It holds the damage type, per-tick damage and morale-loss ranges, the tint
/// passed with the damage, and the tick interval. It also holds the days and in-game hour at which
/// the phase starts once it is scheduled, its length in hours, and the live tick countdown.
/// </summary>
[System.Serializable]
public class OutbusrtDamageDescrption
{
    #region Save&Load

    private byte version = 0;

    #endregion

    [NonSerialized]
    public bool UnFolded = false;

    public Debuffs.DamageType DamType = Debuffs.DamageType.NOTYPE;
    public float MinDPT = 5f;
    public float MaxDPT = 20f;
    public float MinMPT = 5f;
    public float MaxMPT = 20f;
    public Color PainColor = new Color(0f, 0f, 0f, 0f);
    public float TickTime = 1f;
    public byte DaysDelay = 3;
    public byte StartHour = 3;
    public float LengthHours = 5f;
    /// <summary>
    /// Counts down the seconds to the next tick while the phase runs. It is saved with the phase,
    /// so a reload resumes partway through a tick.
    /// </summary>
    public float TillNextTick = 0f;

    #region Save&Load

    /// <summary>
    /// The write order differs from the declaration order, with MinMPT and MaxMPT last, and Load
    /// reads in this same order.
    /// </summary>
    public void Save(BinaryWriter writer)
    {
        writer.Write(version);

        writer.Write((byte)DamType);
        writer.Write(MinDPT);
        writer.Write(MaxDPT);
        UsefulServer.SerializeColor(writer, PainColor);
        writer.Write(TickTime);
        writer.Write(DaysDelay);
        writer.Write(StartHour);
        writer.Write(LengthHours);
        writer.Write(TillNextTick);
        writer.Write(MinMPT);
        writer.Write(MaxMPT);
    }

    public void Load(BinaryReader reader)
    {
        byte ver = reader.ReadByte();

        DamType = (Debuffs.DamageType)reader.ReadByte();
        MinDPT = reader.ReadSingle();
        MaxDPT = reader.ReadSingle();
        PainColor = UsefulServer.DeSerializeColor(reader);
        TickTime = reader.ReadSingle();
        DaysDelay = reader.ReadByte();
        StartHour = reader.ReadByte();
        LengthHours = reader.ReadSingle();
        TillNextTick = reader.ReadSingle();
        MinMPT = reader.ReadSingle();
        MaxMPT = reader.ReadSingle();
    }

    #endregion
}
