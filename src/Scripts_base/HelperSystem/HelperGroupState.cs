/*
 * Holds the saved trigger time and counter of one helper group. The time is stored as time elapsed
 * so it survives Time.time restarting between sessions.
 */
using System;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

public class HelperGroupState : ISerializable
{
	public float TriggerTime;
	public int TriggerCounter;
	
	private byte version;
	
	public void Save(System.IO.BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(Time.time - TriggerTime);
		writer.Write(TriggerCounter);
	}
	
	public void Load(System.IO.BinaryReader reader)
	{
		byte savedVersion = reader.ReadByte();
		
		// Example: a group triggered at 100 and saved at 160 writes 60; loaded when Time.time is
		// 5, TriggerTime becomes -55, keeping the 60-second gap.
		TriggerTime = Time.time - reader.ReadSingle();
		TriggerCounter = reader.ReadInt32();
	}
}
