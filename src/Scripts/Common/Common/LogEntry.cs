// Helper message or quest task message which is stored in player's log 
using System.IO;

public class LogEntry : ISerializable
{
	public enum EntryTypes
	{
		HELPER_MESSAGE,
		QUEST_TASK_CONCLUSION,
		QUEST_TASK_DESCRIPTION,
		QUEST_TASK_DELIVERY_MESSAGE,
	}
	
	private byte version = 0;
    public Helper.MessageTypes MessageType;
    // Parameter makes sense for helper messages only
    public string MessageLocalizationKey = string.Empty;
	// Data is loaded from game data manager directly, so we should store true entry type (e.g. quest task conclusion) 
	public EntryTypes EntryType;
	// This parameter is used for quests' task messages (kind of an ID data)
	public int ID = -1;
    // Used to high;/hide info event message in Tasks panel
    public bool IsNew = true;
		
	public LogEntry()
	{		
	}
	
	/// <summary>
	/// Constructor for helper messages, which are identified by a localization key.
	/// </summary>
	public LogEntry(Helper.MessageTypes messageType, EntryTypes entryType, string localizationKey)
	{
		this.MessageType = messageType;
  		this.EntryType = entryType;
		MessageLocalizationKey = localizationKey;
	}

	/// <summary>
	/// Constructor for quest task messages, which are identified by ID.
	/// </summary>
	public LogEntry(Helper.MessageTypes messageType, EntryTypes entryType, int id)
	{
		this.MessageType = messageType;
  		this.EntryType = entryType;
		ID = id;
	}
	
	#region Serialization
    public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write((byte)MessageType);
  		writer.Write((byte)EntryType);
		// The payload depends on EntryType: a key for helper messages, an ID for quest messages.
		// Load must branch the same way.
		if(EntryType == EntryTypes.HELPER_MESSAGE)
			writer.Write(MessageLocalizationKey);
		else if(EntryType == EntryTypes.QUEST_TASK_CONCLUSION
				|| EntryType == EntryTypes.QUEST_TASK_DESCRIPTION
				|| EntryType == EntryTypes.QUEST_TASK_DELIVERY_MESSAGE)
			writer.Write(ID);
        // Always written last, whatever the entry type.
        writer.Write(IsNew);
	}
	
	public void Load(BinaryReader reader)
	{
		byte loadedVer = reader.ReadByte();
		MessageType = (Helper.MessageTypes)reader.ReadByte();
		EntryType = (EntryTypes)reader.ReadByte();
		if(EntryType == EntryTypes.HELPER_MESSAGE)
			MessageLocalizationKey = reader.ReadString();
		else if(EntryType == EntryTypes.QUEST_TASK_CONCLUSION
				|| EntryType == EntryTypes.QUEST_TASK_DESCRIPTION
				|| EntryType == EntryTypes.QUEST_TASK_DELIVERY_MESSAGE)
			ID = reader.ReadInt32();
		
        IsNew = reader.ReadBoolean();
	}
	#endregion
}
