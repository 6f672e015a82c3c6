/*
 * A process-wide, lazily created catalogue of challenge task descriptors, filled through
 * Useful.LoadUpdatableData. Load replaces both the ordered descriptor list and an ID lookup map,
 * and GetDescriptor uses the map. Save writes only the list, so the map is rebuilt from the list
 * contents on every load.
 */
using UnityEngine;
using System.Collections.Generic;
using Shared;
using System.IO;

public class ChallengeTasksSettings : ISerializable
{
    public List<ChallengeTaskDescriptor> ChallengeTaskDescriptors = new List<ChallengeTaskDescriptor>();
    byte version = 0;

    private Dictionary<int, ChallengeTaskDescriptor> descriptorsMap = new Dictionary<int, ChallengeTaskDescriptor>();

    private static ChallengeTasksSettings instance = null;
    public static ChallengeTasksSettings S
    {
        get
        {
            // First access creates and loads the instance, so S never returns null.
            if (instance == null)
                createInstance();

            return instance;
        }
    }

    public static bool IsInitialized { get { return instance != null; } }

    /// <summary>
    /// Reloads into the existing object, so code holding a reference to S sees the new data.
    /// </summary>
    public static void Reload()
    {
        if (instance != null)
        {
            instance.LoadData();
        }
        else
        {
            createInstance();
        }
    }

    private static void createInstance()
    {
        instance = new ChallengeTasksSettings();
        instance.LoadData();
    }

    protected bool LoadData()
    {
        return Useful.LoadUpdatableData("ChallengeTasks", "Data", this);
    }

    public ChallengeTaskDescriptor GetDescriptor(int id)
    {
        ChallengeTaskDescriptor descriptor = null;
        // An unknown ID yields null.
        return descriptorsMap.TryGetValue(id, out descriptor) ? descriptor : null;
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(version);
        writer.Write(ChallengeTaskDescriptors.Count);
        for (int i = 0; i < ChallengeTaskDescriptors.Count; ++i)
        {
            var taskDescriptor = ChallengeTaskDescriptors[i];
            taskDescriptor.Save(writer);
        }
    }

    public void Load(BinaryReader reader)
    {
        byte version = reader.ReadByte();
        int count = reader.ReadInt32();
        ChallengeTaskDescriptors.Clear();
        descriptorsMap.Clear();
        for (int i = 0; i < count; ++i)
        {
            ChallengeTaskDescriptor taskDescriptor = new ChallengeTaskDescriptor();
            taskDescriptor.Load(reader);
            ChallengeTaskDescriptors.Add(taskDescriptor);
            // Dictionary.Add throws on a duplicate ID, which stops the load with the list only
            // partly refilled.
            descriptorsMap.Add(taskDescriptor.ID, taskDescriptor);
        }
    }
}
