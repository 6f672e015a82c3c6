/*
 * Keeps a lazily created, process-wide table of character descriptions keyed by integer id and
 * filled from the "Characters" data through Useful.LoadUpdatableData. The first read of S builds
 * and loads the table, Reload refills it in place, and GetCharByID serves lookups. In the binary
 * form each description follows its own key.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class CharactersDescriptions : ISerializable
{
	public Dictionary<int, CharacterDescription> Descriptions = new Dictionary<int, CharacterDescription>();

	static CharactersDescriptions _S = null;
	public static CharactersDescriptions S
	{
		get
		{
			if (_S == null)
			{
				_S = new CharactersDescriptions();
				_S.LoadData();
			}

			return _S;
		}
	}

	public bool AddDescription(int id, CharacterDescription desc)
	{
		// The first description added under an id wins; later ones for the same id are rejected
		// with false, not overwritten.
		if (!Descriptions.ContainsKey(id))
		{
			Descriptions.Add(id, desc);
			return true;
		}
		return false;
	}

	protected bool LoadData()
	{
		return Useful.LoadUpdatableData("Characters", "Data", this);
	}

	public static void Reload()
	{
		if (_S == null)
			_S = new CharactersDescriptions();

		// Cleared before loading because Load uses Dictionary.Add, which would throw on any id
		// that was already present.
		_S.Descriptions.Clear();
		_S.LoadData();
	}

	public CharacterDescription GetCharByID(int id)
	{ 
		CharacterDescription res;

		if (Descriptions.TryGetValue(id, out res))
		{
			return res;
		}
		else
		{
			// An unknown id is logged and answered with null instead of throwing, so callers must
			// check for null.
			Debug.LogError("Unknown char id: " + id.ToString() + " at ");
			return null;
		}
	}

    public void Save(BinaryWriter writer)
    {
        int count = Descriptions.Count;
        writer.Write(count);
        foreach (KeyValuePair<int,CharacterDescription> pair in Descriptions)
        {
            writer.Write(pair.Key);
            pair.Value.Save(writer);
        }
    }

    public void Load(BinaryReader reader)
    {
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            int key = reader.ReadInt32();
            CharacterDescription desc = new CharacterDescription();
            desc.Load(reader);
            // The id lives only in the key written before each description, so it is copied onto
            // the description after that description has loaded.
            desc.ID = key;
            
            Descriptions.Add(key, desc);
        }
    }
}
