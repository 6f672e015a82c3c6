/*
 * Plays background music chosen by the in-game hour. After the startup delay, Update reads the
 * hour, GetBestSlot picks a slot and SelectMusic draws a weighted random clip. The next change is
 * then scheduled after that clip's delay plus its length. Start disables the component when it has
 * no source or no slots.
 */
using UnityEngine;
using System.Collections.Generic;

public class MusicChanger : MonoBehaviour
{
	public static MusicChanger Instance = null;
    public AudioSource Source;
	public List<MusicSlot> AllSlots = new List<MusicSlot>();
	public float DefaultLength = 30f;
	public float StartupDelay = 5f;
	/// <summary>
	/// Time.time when Update next picks a clip. It stays -1 until Start schedules the first pick.
	/// </summary>
	float MusicChangeTime = -1f;

	MusicSlot GetBestSlot(int time)
	{
		for (int i = 0; i < AllSlots.Count; i++)
		{
			var slot = AllSlots[i];
			// A slot whose hourFrom exceeds hourTo wraps past midnight, so with 22 and 6 both hour
			// 23 and hour 3 match. The first match in list order wins.
			if (slot.hourFrom <= time && time < slot.hourTo
				|| (slot.hourFrom > slot.hourTo && (time >= slot.hourFrom || time < slot.hourTo)))
				return slot;
		} // for
		return null;
	}

    AudioClip SelectMusic(MusicSlot slot, out float length)
    {
        length = DefaultLength;

        if (slot == null || slot.PossibleClips == null || slot.PossibleClips.Count == 0)
            return null;

        // The total weight is cached on the slot and recomputed only while it is not positive.
        if (slot.sumWeight <= 0f)
        {
            slot.sumWeight = 0f;
            for (int i = 0; i < slot.PossibleClips.Count; i++)
            {
                slot.sumWeight += slot.PossibleClips[i].weight;
            }
            if (slot.sumWeight <= 0f)
            {
                Debug.LogError("Only zero weights present in music slot");
                return null;
            }
        }

		var rnd = Random.value;
		int count = slot.PossibleClips.Count;
		for (int i = 0; i < count; i++)
		{
			var clip = slot.PossibleClips[i];
			rnd -= (clip.weight / slot.sumWeight);
			// The last clip is taken whatever remains. With weights 1 and 3 and rnd 0.5, 0.25
			// remains after the first clip and -0.5 after the second, so the second clip plays.
			if (rnd <= 0f || i == count - 1)
			{
                length = clip.playDelay + clip.Clip.length;
				return clip.Clip;
			}
		} // for
        return null;
    }

	void Awake()
	{
        Instance = this;
        if (Source != null)
            Instance.Source.volume = GlobalPlayerData.S.Settings.AmbientVolumePercent / 100f;
	} // Awake()

	void Start()
	{
		if (Source == null || AllSlots == null || AllSlots.Count == 0)
		{
			Debug.LogError("Sound mixer used without any music in it or without audio source attached");
			enabled = false;
			return;
		}
        MusicChangeTime = Time.time + StartupDelay;
	} // Start()

	void OnDestroy()
	{
		Instance = null;
	}

	void Update()
	{
		if (MusicChangeTime < Time.time)
		{
            float length = 0f;
			var time = DayController.S.CurrentHour;
            var clip = SelectMusic(GetBestSlot(time), out length);
            if (clip != null)
            {
                Source.PlayOneShot(clip);
            }
            else
            {
                Source.Stop();
            }

            // When no clip was found, length stays DefaultLength, so selection is retried after
            // that long.
            MusicChangeTime = Time.time + length;
		} // if
	} // Update()
} // class MusicChanger
