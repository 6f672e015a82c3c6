/*
 * Lazily created singleton that holds an ordered list of help sections. On creation it fills
 * itself by passing itself to Useful.LoadUpdatableData with "Help" and "Data", which drives the
 * Load method here. Reload re-reads into the existing instance, or creates one if none exists yet.
 * Save writes a version byte and a count, and then each section writes itself.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System;

public class HelpManager: ISerializable {
	private byte version = 0;
    
	public List<HelpSectionData> HelpSections = new List<HelpSectionData>();

	#region Singleton

	private static HelpManager instance = null;

	public static HelpManager S {
		get {
			if (instance == null) {
				createInstance();
			}
			return instance;
		}
	}
	/// <summary>
	/// Reusing the existing instance keeps any references callers already hold. Load clears the
	/// list first, so reloading replaces the sections instead of appending to them.
	/// </summary>
	public static void Reload() {
		if (instance != null) {
			instance.LoadData();
		} else {
			createInstance();
		}
	}
	public static bool IsInitialized {
		get { return instance != null; }
	}

	private static void createInstance() {
		instance = new HelpManager();
        instance.LoadData();
	}
	#endregion 

	/// <summary>
	/// The result of the load is returned, but createInstance and Reload both ignore it.
	/// </summary>
	protected bool LoadData() {
		return Useful.LoadUpdatableData("Help", "Data", this);
	}


	#region Serialization
	public void Save(BinaryWriter writer) {
		writer.Write(version);
		
		writer.Write(HelpSections.Count);
		for (int i = 0; i < HelpSections.Count; i++) {
			HelpSections[i].Save(writer);
		}
	}

	public void Load(BinaryReader reader) {
		byte curVersion = reader.ReadByte();

        // Clearing first means a repeated Load replaces the sections. Each section reads its own
        // bytes, so sections must be read in the order Save wrote them.
        HelpSections.Clear();
        int helpSectGroupsCount = reader.ReadInt32();
        for (int i = 0; i < helpSectGroupsCount; i++) {
            HelpSectionData helpSection = new HelpSectionData();
			helpSection.Load(reader);
			HelpSections.Add(helpSection); 
        }
    }
    #endregion
}
