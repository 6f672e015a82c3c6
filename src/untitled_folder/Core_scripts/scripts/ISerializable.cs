using System.IO;

/// <summary>
/// Data written to and read from the game's binary files.
/// </summary>
public interface ISerializable
{
    void Save(BinaryWriter writer);

    void Load(BinaryReader reader);
}
