using System.Collections.Generic;
using UnityEngine;

/** The sounds that a listener (mob, anomaly, player) remembers, and the aggression they give while remembered. */
public class AgressionLevelSList
{
	private struct HeardSound
	{
		public float Points;
		public float ForgetTime;
	}

	private Transform owner;
	private float memoryMod;
	private List<HeardSound> sounds = new List<HeardSound>();

	/** Farthest distance at which the listener hears anything. */
	public float maxMagnitude;
	public Vector3 LastHeardPosition;

	public AgressionLevelSList(Transform owner, float maxMagnitude, float memoryMod = 1f)
	{
		this.owner = owner;
		this.maxMagnitude = maxMagnitude;
		this.memoryMod = memoryMod;
	}

	public float agressionLevel
	{
		get
		{
			float level = 0f;
			for (int i = sounds.Count - 1; i >= 0; i--)
			{
				if (Time.time >= sounds[i].ForgetTime)
					sounds.RemoveAt(i);
				else
					level += sounds[i].Points;
			}
			return level;
		}
	}

	/**
	 * Hears a sound within its range (the sound's range times hearingMod, at most maxMagnitude) and returns the aggression it gives:
	 * its full points when bIgnoreFalloff, otherwise less with the distance.
	 */
	public float HearSound(HeardSoundData data, float hearingMod, bool bIgnoreFalloff)
	{
		if (owner == null)
			return 0f;
		float range = Mathf.Min(data.SoundHearingRange * hearingMod, maxMagnitude);
		float distance = (data.SoundPosition - owner.position).magnitude;
		if (range <= 0f || distance > range)
			return 0f;
		float points = bIgnoreFalloff ? data.AggresionPoints : data.AggresionPoints * (1f - distance / range);
		sounds.Add(new HeardSound { Points = points, ForgetTime = data.SoundTime + data.SoundMemoryTime * memoryMod });
		LastHeardPosition = data.SoundPosition;
		return points;
	}

	public void ForgetAllSounds()
	{
		sounds.Clear();
	}
}
