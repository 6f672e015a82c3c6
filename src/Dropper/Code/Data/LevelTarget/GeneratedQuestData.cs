/*
 * Pairs a quest with a reset deadline and stores that deadline relative to the game clock, so the
 * remaining time survives a save and reload.
 */
using System.IO;
using UnityEngine;

public class GeneratedQuestData : ISerializable
{
  const byte version = 0;

  public QuestTaskData Quest;
  public float ResetTime;

  Player player;

  public GeneratedQuestData(Player player)
  {
    this.player = player;
  }

  public virtual void Save(BinaryWriter writer)
  {
    writer.Write(version);

    Quest.Save(writer);

    // Writes the seconds left: ResetTime 130 at Time.time 100 stores 30, and Load adds the current
    // Time.time back.
    writer.Write(ResetTime - Time.time);
  }

  public virtual void Load(BinaryReader reader)
  {
    byte curFileVersion = reader.ReadByte();

    Quest = new QuestTaskData(player);
    Quest.Load(reader);

    ResetTime = reader.ReadSingle() + Time.time;
  }
}
