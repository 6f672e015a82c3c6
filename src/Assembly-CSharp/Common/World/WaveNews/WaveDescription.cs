using System.Collections.Generic;
#if SERVER
using HighriseServer;
#endif
using System.IO;
using UnityEngine;
using System;
[Serializable]
public class SubWaveDescription
{
    private byte version;
    public bool AfterKillAll;
    public bool AfterKillAmount;
    public int KillAmountLimit;
    public bool AfterTimePassed;
    public float TimeLimit;

    public bool IsRunning;
    [System.NonSerialized]
    public List<SpawnRandomizerServer> Spawners = new List<SpawnRandomizerServer>();

    protected float TimeEnd;
    protected int MonstersLeft;

    public virtual void Save(BinaryWriter writer)
    {
        writer.Write(version);
        UsefulServer.SerializeBoolsToByte(writer, AfterKillAll, AfterKillAmount, AfterTimePassed, IsRunning);
        writer.Write(KillAmountLimit);
        writer.Write(TimeLimit);
        writer.Write(TimeEnd);
        writer.Write(MonstersLeft);

        int count = Spawners.Count;
        writer.Write(count);
        for (int i = 0; i < count; i++)
            Spawners[i].Save(writer);
    }

    public virtual void Load(BinaryReader reader)
    {
        byte version = reader.ReadByte();
        bool[] data = UsefulServer.DeSerializeBoolsToByte(reader);
        AfterKillAll = data[0];
        AfterKillAmount = data[1];
        AfterTimePassed = data[2];
        IsRunning = data[3];
        KillAmountLimit = reader.ReadInt32();
        TimeLimit = reader.ReadSingle();
        TimeEnd = reader.ReadSingle();
        MonstersLeft = reader.ReadInt32();
        
        Spawners.Clear();
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            SpawnRandomizerServer spawner = new SpawnRandomizerServer();
            spawner.Load(reader);
            Spawners.Add(spawner);
        }
    }

    public virtual bool IsComplete()
    {
        if (!IsRunning)
        {
            Start();
            return false;
        }

        if (AfterTimePassed && MonstersLeft <= 0 && TimeEnd < 0f) // only after we killed all
            TimeEnd = Time.time + TimeLimit;

        bool result = ((TimeEnd < Time.time) && (MonstersLeft <= 0));

        return result;
    }

    public virtual void Start()
    {
        if (!IsRunning)
        {
            int MonstersGot = 0;
            for (int i = 0; i < Spawners.Count; i++)
                MonstersGot += MasterSpawner.S.SpawnSpecificSpawner(Spawners[i], true, 23, 10000000, false);

            TimeEnd = -1f;
            MonstersLeft = 0;

            if (AfterKillAmount)
                MonstersLeft = Mathf.Min(MonstersGot, KillAmountLimit);
            else if (AfterKillAll)
                MonstersLeft = MonstersGot;
            else if (AfterTimePassed && !AfterKillAll && !AfterKillAmount)
                TimeEnd = Time.time + TimeLimit;
            IsRunning = true;
        }
    }
    public virtual void KillOne()
    {
        if (IsRunning)
            MonstersLeft--;
    }
}

[Serializable]
public class WaveDescription : SubWaveDescription
{
    private byte innerVersion;
    public List<SubWaveDescription> Subwaves = new List<SubWaveDescription>();

    public override void Save(BinaryWriter writer)
    {
        writer.Write(innerVersion);
        int count = Subwaves.Count;
        writer.Write(count);
        for (int i = 0; i < count; i++)
            Subwaves[i].Save(writer);
        
        base.Save(writer);
    }

    public override void Load(BinaryReader reader)
    {
        byte innerVersion = reader.ReadByte();
        Subwaves.Clear();
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            SubWaveDescription spawner = new SubWaveDescription();
            spawner.Load(reader);
            Subwaves.Add(spawner);
        }
        base.Load(reader);
    }

    public override bool IsComplete()
    {
        bool parentIsComplete = base.IsComplete();
        if (Subwaves.Count > 0)
        {
            SubWaveDescription subw = Subwaves[0];
            bool isComplete = subw.IsComplete();
            if (isComplete)
            {
                Subwaves.RemoveAt(0);
                if (Subwaves.Count > 0)
                    Subwaves[0].Start();
            }
        }
        return parentIsComplete && Subwaves.Count == 0;
    }

    public override void Start()
    {
        base.Start();
        if (Subwaves.Count > 0)
            Subwaves[0].Start();
    }
    public override void KillOne()
    {
        base.KillOne();
        if (Subwaves.Count > 0)
            Subwaves[0].KillOne();
    }
}
