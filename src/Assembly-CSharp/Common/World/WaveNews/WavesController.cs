/*
 * Stores a quest gate and a queue of waves, written and read in the same order: version byte,
 * quest ID, wave count, then each wave. Once the required quest is taken or completed, finished
 * waves are dropped from the front, and kills go only to the front wave while it runs.
 */
using System.Collections.Generic;
using System.IO;
using System;
[Serializable]
public class WavesController
{
    private byte version;
    public List<WaveDescription> Waves = new List<WaveDescription>();
    public int RequiredQuestID = -1;

    public void Save(BinaryWriter writer)
    {
        writer.Write(version);
        writer.Write(RequiredQuestID);
        int count = Waves.Count;
        writer.Write(count);
        for (int i = 0; i < count; i++)
            Waves[i].Save(writer);
    }

    public void Load(BinaryReader reader)
    {
        byte version = reader.ReadByte();
        RequiredQuestID = reader.ReadInt32();
        Waves.Clear();
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            WaveDescription spawner = new WaveDescription();
            spawner.Load(reader);
            Waves.Add(spawner);
        }
    }

    public bool IsComplete()
    {
        // -1 means no gate, so once met the quest is not checked again.
        if (RequiredQuestID >= 0)
            if (GameClient.player.PlayerData.IsQuestTakenOrCompleted(RequiredQuestID))
                RequiredQuestID = -1;

        // Several finished waves can be dropped in one call; a wave not yet running is started and
        // reports false, which ends the loop.
        if(RequiredQuestID < 0)
            while (Waves.Count > 0 && Waves[0].IsComplete())
                Waves.RemoveAt(0);

        return Waves.Count == 0;
    }

    public void KillOne()
    {
        if (Waves.Count > 0)
            if (Waves[0].IsRunning)
                Waves[0].KillOne();
    }
}
