/*
 * Plays ambient clips chosen at random, based on the in-game day and hour. Each SoundVariant is
 * configured with an hour window, a minimum day, a per-window trigger limit and a probability, and
 * it also keeps runtime fields. Update skips whole frames while a clip plays or UI, a flashback or
 * a startup delay is active. Otherwise it walks the variants: a variant inside its window rolls
 * once for permission, picks a trigger time, then plays a clip and can show a HUD flashback or
 * spawn a prefab behind the player, either at once or after a delay. Leaving the window resets the
 * variant.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

#region SoundVariant class
[Serializable]
public class SoundVariant
{
    /// <summary>
    /// UNDEFINED means the probability roll has not happened for the current window visit. Update
    /// sets ALLOWED or NOT_ALLOWED and resets to UNDEFINED when the hour leaves the window.
    /// </summary>
    public enum States
    {
        UNDEFINED,
        ALLOWED,
        NOT_ALLOWED
    }

    /// <summary>
    /// The window is HourFrom inclusive to HourTo exclusive. When HourFrom is greater than HourTo
    /// it wraps past midnight: with 22 and 4, hours 23 and 2 are inside and 4 is outside.
    /// </summary>
    public int HourFrom = 0;
    public int HourTo = 23;
    /// <summary>
    /// The maximum number of triggers per window visit; the count resets when the hour leaves the
    /// window.
    /// </summary>
    public int Limit = 1;
    /// <summary>
    /// A percent rolled once per window visit; 100 or more is always allowed.
    /// </summary>
    public int Probability = 50;
    public int MinDay = 2;
    public float FlashbackDelay = 0.1f;

    public AudioClip[] Sounds = new AudioClip[0];
    public string[] FlashbackNames = new string[0];

    public float SpawnDelay = 1f;
    public float SpawnDistance = 5f;
    /// <summary>
    /// Rolled again on every spawn attempt, independent of Probability.
    /// </summary>
    public float SpawnProbability = 50f;
    public string SpawnPrefab = string.Empty;
    public int SpawnMinDay = 1;
    public bool CheckAngle = true;
    public float SpawnMaxCos = 0.7f;
    public float SpawnMinDist = 25f;
    public float SpawnAgression = 0f;

    /// <summary>
    /// The runtime fields are not serialized. A time of -1 means nothing is pending.
    /// </summary>
    [NonSerialized, HideInInspector]
    public int TimesTriggered = 0;
    [NonSerialized, HideInInspector]
    public float RandomTime = -1f;
    [NonSerialized, HideInInspector]
    public float FlashbackTime = -1f;
    [NonSerialized, HideInInspector]
    public float SpawnTime = -1f;
    [NonSerialized, HideInInspector]
    public States state = States.UNDEFINED;
}
#endregion

public class SoundsRandomizer: MonoBehaviour
{
    public static SoundsRandomizer Instance = null;
    public AudioSource Source;
    public List<SoundVariant> Variants = new List<SoundVariant>();
    public float StartupDelay = 5f;

    private HUD hud;
    private FPSPlayer fpsPlayer;
    private DayController dayController;
    private float startTime;

    #region MonoBehaviour

    private void Awake()
    {
        Instance = this;

        // The settings percent is scaled to 0 to 1, so 80 gives a volume of 0.8.
        if (Source != null)
            Instance.Source.volume = GlobalPlayerData.S.Settings.AmbientVolumePercent / 100f;
    }

    // Use this for initialization
    private void Start()
    {
        hud = HUD.Instance;
        fpsPlayer = FPSPlayer.Instance;
        dayController = DayController.S;
        // Update does nothing until StartupDelay seconds after Start.
        startTime = Time.time + StartupDelay;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    // Update is called once per frame
    private void Update()
    {
        // Any true condition skips the whole frame. This includes pending flashback and spawn
        // timers, which therefore fire only on a later unblocked frame.
        if (dayController == null || Source.isPlaying || hud == null || hud.IsFlashBackPlaying() || Time.time <= startTime || UIWindowsManager.IsAnimating ||
            FPSPlayer.IsHorrificDeath || UIWindowsManager.TopWindow != null || !UIWindowsManager.IsStackEmpty ||
            (IngameMenuController.Instance != null) || (CraftController.Instance != null))
            return;

        int day = GameClient.player.PlayerData.Day;
        int hour = dayController.CurrentHour;
        // curMinutes divided by 60; a value of 30 gives 0.5.
        float minutes = dayController.curMinutes / 60f;

        for (int i = 0; i < Variants.Count; ++i)
        {
            SoundVariant variant = Variants[i];

            // Skipped variants also leave their pending flashback and spawn timers unchecked.
            if (variant.Sounds.Length == 0 || variant.MinDay > day)
                continue;

            // A delayed flashback fires once its time passes, whether or not the hour is still
            // inside the window.
            if (variant.FlashbackTime != -1f && Time.time >= variant.FlashbackTime)
            {
                playFlashback(variant);
                variant.FlashbackTime = -1f;
            }

            if (variant.SpawnTime != -1f && Time.time >= variant.SpawnTime)
            {
                spawnObject(variant);
                variant.SpawnTime = -1f;
            }


            if (hour >= variant.HourFrom && hour < variant.HourTo || (variant.HourFrom > variant.HourTo && (hour >= variant.HourFrom ||
                hour < variant.HourTo)))
            {
                if (variant.TimesTriggered >= variant.Limit)
                    continue;

                // Variants with flashbacks are held back while the player is in battle mode or a
                // dangerous mob is within the configured distance.
                if (variant.FlashbackNames.Length > 0 && (fpsPlayer.IsInBattleMode || BetterAI.IsDangerousMobNearPlayer(GameSettings.S.SqrMaxDangerousMobCheckDistance)))
                    continue;

                if (variant.state == SoundVariant.States.UNDEFINED)
                {
                    // The float roll runs from 0 to 100. With Probability 30, the variant is
                    // allowed when the roll is 30 or less.
                    bool allowed = variant.Probability >= 100 || variant.Probability >= UnityEngine.Random.Range(0f, 100f);
                    variant.state = allowed ? SoundVariant.States.ALLOWED : SoundVariant.States.NOT_ALLOWED;
                }

                if (variant.state == SoundVariant.States.NOT_ALLOWED)
                    continue;

                // The first allowed frame only picks a trigger time and moves on. A later frame
                // fires once minutes reaches it.
                if (variant.RandomTime == -1f)
                {
                    variant.RandomTime = UnityEngine.Random.Range(minutes, variant.HourTo);
                    continue;
                }

                if (minutes < variant.RandomTime)
                    continue;

                // The integer overload of Random.Range excludes the maximum, so the index stays
                // within the array.
                int index = UnityEngine.Random.Range(0, variant.Sounds.Length);
                AudioClip clip = variant.Sounds[index];

                // The trigger is counted even if the chosen clip is null.
                ++variant.TimesTriggered;
                variant.RandomTime = -1f;

                bool play = false;

                if (clip != null)
                {
                    Source.clip = clip;
                    Source.Play();
                    play = true;
                }

                if (variant.FlashbackNames.Length > 0)
                {
                    if (variant.FlashbackDelay == 0f)
                    {
                        if (playFlashback(variant))
                            play = true;
                    }
                    else
                    {
                        variant.FlashbackTime = Time.time + variant.FlashbackDelay;
                    }
                }

                if (variant.SpawnPrefab.Length > 0)
                {
                    if (variant.SpawnDelay == 0f)
                    {
                        if (spawnObject(variant))
                            play = true;
                    }
                    else
                    {
                        variant.SpawnTime = Time.time + variant.SpawnDelay;
                    }
                }

                // Only an immediate clip, flashback or spawn stops the loop for this frame.
                // Delayed actions let later variants continue.
                if (play)
                    break;
            }
            else
            {
                // Leaving the window clears all runtime state, so a flashback or spawn scheduled
                // just before the window ended is dropped.
                variant.TimesTriggered = 0;
                variant.RandomTime = -1f;
                variant.FlashbackTime = -1f;
                variant.SpawnTime = -1f;
                variant.state = SoundVariant.States.UNDEFINED;
            }
        }
    }

    #endregion

    /// <summary>
    /// Returns false for an empty name or a missing HUD, so the caller does not count it as played.
    /// </summary>
    private bool playFlashback(SoundVariant variant)
    {
        bool play = false;

        int index = UnityEngine.Random.Range(0, variant.FlashbackNames.Length);
        string name = variant.FlashbackNames[index];

        if (name.Length > 0 && hud != null)
        {
            hud.ShowFlashBack(name, FlashbackTypes.DEFAULT, null);
            play = true;
        }

        return play;
    }

    private bool spawnObject(SoundVariant variant)
    {
        bool spawned = false;

        // Needs a prefab path, the current day at or past SpawnMinDay, and a passed percent roll.
        if (variant.SpawnPrefab.Length > 0 && GameClient.player.PlayerData.Day >= variant.SpawnMinDay && variant.SpawnProbability >= UnityEngine.Random.Range(0f, 100f))
        {
            GameObject obj = Resources.Load<GameObject>(variant.SpawnPrefab);

            if (obj != null)
            {
                obj = (GameObject)GameObject.Instantiate(obj);
                Transform trans = obj.transform;

                RaycastHit hit;
                // The ray only hits colliders on layer 10.
                int groundMask = 1 << 10;
                // The spawn point starts SpawnDistance behind the player's facing and 3 units up.
                // If the downward ray hits, the object sits 0.1 above the hit point; otherwise it
                // stays at that raised height.
                Vector3 position = fpsPlayer.CachedTransform.position - fpsPlayer.CachedTransform.forward * variant.SpawnDistance + Vector3.up * 3f;

                if (Physics.Raycast(position, -Vector3.up, out hit, Mathf.Infinity, groundMask))
                    position = hit.point + Vector3.up * 0.1f;

                trans.position = position;
                trans.parent = G.S.GetObjectParent(obj);

                // The object is registered under its prefab path, and the variant's distance,
                // angle and aggression settings are copied onto it. SpawnMinDist is squared, so 25
                // becomes 625, and then the spawn is handed to DelayItemSpawn.
                StreamingObject straeamingObject = SpawnRandomizerServer.RegisterPrefabObject(obj, variant.SpawnPrefab);
                straeamingObject.MinDisappearSqrDist = variant.SpawnMinDist * variant.SpawnMinDist;
                straeamingObject.CheckAngle = variant.CheckAngle;
                straeamingObject.MaxDotValue = variant.SpawnMaxCos;
                straeamingObject.StartAgression = variant.SpawnAgression;

                SpawnRandomizerServer.DelayItemSpawn(straeamingObject);

                spawned = true;
            }
        }

        return spawned;
    }
}
