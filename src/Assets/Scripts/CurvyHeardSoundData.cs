/*
 * Holds animation curves for hearing range, memory time and aggression, and samples all three at
 * one parameter t to build a HeardSoundData.
 */
using UnityEngine;
using System.IO;

public class CurvyHeardSoundData : ISerializable
{
	/// <summary>
	/// Always 0, written first so that a later layout can be told apart on load.
	/// </summary>
	protected byte version { get { return 0; } }

	public AnimationCurve SoundHearingRange = AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 1.0f);
	public Vector3 SoundPosition = Vector3.zero;
	public AnimationCurve SoundMemoryTime = AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 1.0f);
	public AnimationCurve AggresionPoints = AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 1.0f);

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		UsefulServer.SerializeCurve(writer, SoundHearingRange);
		UsefulServer.SerializeCurve(writer, SoundMemoryTime);
		UsefulServer.SerializeCurve(writer, AggresionPoints);
	}

	public void Load(BinaryReader reader)
	{
		// The version byte is read to keep the stream in step; its value is not used.
		byte readedVersion = reader.ReadByte();
		
		SoundHearingRange = UsefulServer.DeSerializeCurve(reader);
		SoundMemoryTime = UsefulServer.DeSerializeCurve(reader);
		AggresionPoints = UsefulServer.DeSerializeCurve(reader);
	}

	public HeardSoundData Evaluate(float t)
	{
		// Each curve is sampled at the same t; the final true is passed as given to
		// HeardSoundData.
		return new HeardSoundData(SoundHearingRange.Evaluate(t), SoundPosition, SoundMemoryTime.Evaluate(t), AggresionPoints.Evaluate(t), true);
	}
}
