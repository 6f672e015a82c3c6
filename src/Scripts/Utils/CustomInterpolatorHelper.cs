/*
 * Maps elapsed time to a float value. Without a curve the value moves linearly from StartValue to
 * TargetValue over Duration. With an AnimationCurve, the first and last keys define the start
 * value, the target value and the span. Time comes from ServerTime's DateTime when bUseRealTime is
 * true and from Time.time otherwise. Start stamps the start time, Pause stores the elapsed
 * seconds, and Resume moves the start back by that amount. Callers poll GetValue, which clears the
 * active flag once the end is reached.
 */
using System;
using Shared;
using UnityEngine;

public class CustomInterpolator
{
    public float StartValue;
    public float TargetValue;
    public float Duration;

    private AnimationCurve curve;

    private bool bActive = false;
    private bool bPaused = false;

    /// <summary>
    /// In real-time mode, DateTime.MinValue means not started; startTime below plays the same role
    /// for game-time mode with float.MinValue.
    /// </summary>
    private DateTime StartTime = DateTime.MinValue;

    /// <summary>
    /// Elapsed seconds saved by Pause and replayed by Resume.
    /// </summary>
    private double timePassedBeforePause = 0;

    private float Value;

    private float curveDuration = 1f;

    private float startTime = float.MinValue;

    private bool bUseRealTime = true;

    public CustomInterpolator(AnimationCurve curve, bool bUseRealTime = true)
    {
        this.bUseRealTime = bUseRealTime;
        SetCurve(curve, true);
    }

    public CustomInterpolator(float duration, float startValue, float targetValue, bool bUseRealTime = true)
    {
        this.bUseRealTime = bUseRealTime;
        StartValue = startValue;
        TargetValue = targetValue;
        Duration = duration;
    }

    public bool IsActive
    {
        get
        {
            // Testing curve == null first keeps IsTargetReached, which logs an error in curve
            // mode, from running with a curve. The setter only writes the flag.
            return bActive && !bPaused && Duration > 0 && hasStarted() && !(curve == null && IsTargetReached);
        }
        set
        {
            bActive = value;
        }
    }

    private bool hasStarted()
    {
        return bUseRealTime ? StartTime > DateTime.MinValue : startTime > float.MinValue;
    }

    public float TimePassed
    {
        get
        {
            return bUseRealTime ? (float)ServerTime.S.DateTime.Subtract(StartTime).TotalSeconds : Time.time - startTime;
        }
    }

    private bool IsTargetReached
    {
        get
        {
            if (curve != null)
            {
                Debug.LogError("Logic error! The property IsTargetReached is incompatible with animation curve...");
                return false;
            }
            // The check depends on direction. For example, with Start 10 and Target 0, a Value of
            // -1 counts as reached.
            return TargetValue >= StartValue && Value >= TargetValue || TargetValue < StartValue && Value <= TargetValue;
        }
    }

    public void SetCurve(AnimationCurve curve, bool bCheckCurve = true)
    {
        // An empty curve leaves the previous curve, values and duration in place.
        if (curve.length == 0)
        {
            Debug.LogError("Invalid animation curve, interpolation will not work properly!");
            return;
        }

        this.curve = curve;

        StartValue = curve[0].value;
        TargetValue = curve[curve.length - 1].value;
        // For example, keys at times 0.5 and 2.0 give a Duration of 1.5.
        Duration = curve[curve.length - 1].time - curve[0].time;

        if (bCheckCurve)
        {
            if (!isValidFactorValue(StartValue))
            {
                Debug.LogError("Invalid animation curve - invalid start value! It should be in range [0, 1]!");
            }
            if (!isValidFactorValue(TargetValue))
            {
                Debug.LogError("Invalid animation curve - invalid target value! It should be in range [0, 1]!");
            }
        }
        curveDuration = Duration;
    }

    private bool isValidFactorValue(float value)
    {
        float epsilon = 0.0001f;
        // Accepts values from -0.0001 to 1.0001.
        return value >= 0f - epsilon && value <= 1f + epsilon;
    }

    public void Start()
    {
        if (bUseRealTime)
        {
            StartTime = ServerTime.S.DateTime;
        }
        else
        {
            startTime = Time.time;
        }
        IsActive = true;
        Value = StartValue;
    }

    public void Stop()
    {
        if (bUseRealTime)
        {
            StartTime = DateTime.MinValue;
        }
        else
        {
            startTime = float.MinValue;
        }
        IsActive = false;
        Value = 0;
    }

    /// <summary>
    /// Clearing the start time makes IsActive false through hasStarted, even though the flag itself
    /// stays set.
    /// </summary>
    public void Finish()
    {
        if (bUseRealTime)
        {
            StartTime = DateTime.MinValue;
        }
        else
        {
            startTime = float.MinValue;
        }
        Value = TargetValue;
    }

    public void Pause()
    {
        if (IsActive)
        {
            bPaused = true;
            if (bUseRealTime)
            {
                timePassedBeforePause = ServerTime.S.DateTime.Subtract(StartTime).TotalSeconds;
            }
            else
            {
                timePassedBeforePause = Time.time - startTime;
            }
        }
    }

    public void Resume()
    {
        if (bPaused)
        {
            bPaused = false;
            if (bUseRealTime)
            {
                // Moves the start back by the saved time so TimePassed continues from it. For
                // example, pausing at 3 s and resuming at Time.time 10 sets startTime to 7.
                StartTime = ServerTime.S.DateTime.AddSeconds(-timePassedBeforePause);
            }
            else
            {
                startTime = Time.time - (float)timePassedBeforePause;
            }
        }
    }

    /// <summary>
    /// timeDelta lets the caller sample ahead of the current time.
    /// </summary>
    public float GetValue(float timeDelta = 0)
    {
        var tPassed = TimePassed;
        if (curve != null)
        {
            tPassed = Mathf.Clamp01((tPassed + timeDelta) / Duration);

            // When the start and target are equal, the curve output is added to the start as an
            // offset. Otherwise it scales the range; for example, Start 0.2, Target 1 and a curve
            // output of 0.5 give 0.6.
            if (TargetValue == StartValue)
            {
                Value = StartValue + curve.Evaluate(tPassed);
            }
            else
            {
                Value = StartValue + curve.Evaluate(tPassed) * (TargetValue - StartValue);
            }
        }
        else
        {
            // For example, going from 0 to 10 over 2 s, at 0.5 s the value is 2.5.
            Value = StartValue + ((tPassed + timeDelta) * ((TargetValue - StartValue) / Duration));
        }

        // Linear mode ends when the target is passed or the raw time exceeds Duration. Curve mode
        // ends when the normalized time reaches 1. In either case the value snaps to the target.
        if (curve == null && (IsTargetReached || tPassed > Duration) || (curve != null && tPassed >= 1f))
        {
            Value = TargetValue;
            IsActive = false;
        }

        return Value;
    }
}
