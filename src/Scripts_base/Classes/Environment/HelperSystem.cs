/*
 * Holds the loaded helper rule groups as child objects of a lazily created singleton. On each Tick
 * it walks them in list order, filters them by game mode, map, platform and screen state, and
 * plays the sound, message, info box and UI highlight of each group whose conditions are met. Data
 * is read through Useful.LoadUpdatableData into Load, which rebuilds the child groups and the name
 * and ID lookup maps. SaveData writes it through Save, which puts critical groups before the rest.
 * While Load runs, IsHelperSystemLoading is set so that new group objects keep their saved IDs
 * instead of drawing fresh ones from the shared counter.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Object = UnityEngine.Object;
using UnityEngine;
using Time = UnityEngine.Time;

/// <summary>
/// Helper system.
/// </summary>
[ExecuteInEditMode]
public class HelperSystem : CachedMonoBehaviour, ISerializable
{
	/// <summary>
	/// Set only after a successful LoadData; a failed load leaves it unchanged.
	/// </summary>
	public 	bool	WasDataLoaded = false;
	/// <summary>
	/// Recounted by every Tick outside adventure mode: the number of groups whose conditions held
	/// this tick but that were only evaluated as a dry run.
	/// </summary>
	public 	int		QueuedMessagesCount = 0;
	
	public  float	UpdateDelay = 1f;
	/// <summary>
	/// Next ID handed out by GetUniqueHelperGroupID. Save writes it and Load reads it back, so
	/// numbering resumes from the saved counter rather than restarting at 10.
	/// </summary>
	private static int nextUniqueGroupID = 10;
	
	private static HelperSystem instance = null;
	
	/// <summary>
	/// Groups in Tick evaluation order. Single-shot groups are removed from this list once fired,
	/// while the two maps below keep them.
	/// </summary>
	public List<Helper.HelperGroup> GroupsList = new List<Helper.HelperGroup>(256);
	private Dictionary<string, Helper.HelperGroup> GroupsMap = new Dictionary<string, Helper.HelperGroup>();
	private Dictionary<int, Helper.HelperGroup> GroupIdsMap = new Dictionary<int, Helper.HelperGroup>();
	
	private const string storageName = "HelperData";
	/// <summary>
	/// Float marker written ahead of the payload by SaveData; LoadData passes the same value to the
	/// loader.
	/// </summary>
	private const float header = 3735929088f;
	private byte version = 0;
	
	/// <summary>
	/// Creating the instance also runs LoadData, so the first access performs the load.
	/// </summary>
	public static HelperSystem S
	{
		get
		{
			if (instance == null)
			{
				createInstance();
			}
			
			return instance;
		}
	}
	
	/// <summary>
	/// Reloads data in place if the singleton exists; otherwise creating it performs the load.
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
	
	static void createInstance()
	{
		GameObject newGameObject = new GameObject("HelperSettings");
		instance = newGameObject.AddComponent<HelperSystem>();
		instance.LoadData(false);
	}
	
	/// <summary>
	/// True only while Load is rebuilding groups; HelperGroup.Awake checks it so that it does not
	/// assign fresh IDs to groups whose saved IDs are about to be read.
	/// </summary>
	public static bool IsHelperSystemLoading { get; private set; }
	
	public static int GetUniqueHelperGroupID()
	{
		// Post-increment: with the counter at 10 this returns 10 and leaves 11.
		int result = nextUniqueGroupID;
		nextUniqueGroupID++;
		return result;
	}
	
	/// <summary>
	/// Tick this instance.
	/// </summary>
	public void Tick()
	{
		// Helpers are suspended in adventure mode, and QueuedMessagesCount then keeps its previous
		// value.
		if (GlobalPlayerData.S.CurrentGameMode == GameModes.ADVENTURE)
		{
			return;
		}
		
		QueuedMessagesCount = 0;
		
		// Cleared once a group shows a message. Later groups in the same tick then run as dry runs
		// and are only counted, so at most one message appears per tick.
		bool bCanShowMessage = CanMessageBeShown();
		bool bStorySupportedMode = GlobalPlayerData.S.IsStoryMode();
		bool bInBattle = (FPSPlayer.Instance != null) && FPSPlayer.Instance.IsInBattleMode;
		bool bIsInfoWindowShown = HUD.Instance.IsInfoMessageBeingShown();
		GameModes currentMode = GlobalPlayerData.S.CurrentGameMode;
		MapTypes mapType = Useful.GetCurrentMapType();
		Player player = GameClient.player;
		
		for (int i = 0; i < GroupsList.Count; i++)
		{
			Helper.HelperGroup group = GroupsList[i];
			bool bCanShowGroupMessage = bCanShowMessage;
			// Special groups never show while a loading screen exists, but they are still
			// evaluated as a dry run.
			if (group.IsSpecial && (LoadingScreenController.Instance != null))
			{
				bCanShowGroupMessage = false;
			}
			
			// A dry run evaluates conditions without recording a trigger, so the group can still
			// fire on a later tick once the screen allows it.
			bool bDryRun = !bCanShowGroupMessage;
			if (group.IsSpecial && !bStorySupportedMode)
			{
				continue;
			}
			
			if (group.IsInsignificant && (bInBattle || bIsInfoWindowShown))
			{
				continue;
			}
			
			if (group.MapType != MapTypes.ANY && group.MapType != mapType)
			{
				continue;
			}
			
			if (group.DisableInTutorialMode && (currentMode == GameModes.TUTORIAL))
			{
				continue;
			}
			
			if (!Useful.IsValidPlatform(group.PlatformType))
			{
				continue;
			}
			
			if (group.IsTriggered(bDryRun))
			{
				if (bDryRun)
				{
					QueuedMessagesCount++;
					continue;
				}
				
				if (group.SoundName.Length > 0)
				{
					string soundPath = "Helper/Sounds/" + group.SoundName;
					AudioClip audioClip = Resources.Load<AudioClip>(soundPath);
					if (audioClip != null)
					{
						// SoundVolumePercent is scaled to 0..1, e.g. 75 becomes 0.75. A clip that
						// fails to load is skipped silently.
						NGUITools.PlaySound(audioClip, group.SoundVolumePercent / 100f);
					}
				}
				
				if (group.ShowMessage)
				{
					player.PlayerData.RegisterLogEntry(group.MessageType, LogEntry.EntryTypes.HELPER_MESSAGE, group.MesageLocalizationKey);
					if (group.IsSpecial)
					{
						UIInfoBoxSettings settings = new UIInfoBoxSettings();
						// Either offer turns the box into a two-button dialog; when both are set,
						// the loot-mode offer below takes precedence.
						settings.Mode = (group.OfferPurchase || group.OfferLootModeChange) ? UIMessageBox.Modes.YES_NO : UIMessageBox.Modes.OK;
						settings.BackgroundType = group.MessageBackgroundType;
						settings.MessageType = group.MessageType;
						// Localized text stores line breaks as a literal backslash-n, which is
						// converted here to real newlines.
						settings.Message = Locale.Instance.Get(group.MesageLocalizationKey).Replace("\\n", "\n");
						settings.ButtonText = Locale.Instance.Get("UI/Global/Ok");
						
						UI.InjectHotKeysData(ref settings.Message);
						
						if (group.OfferLootModeChange)
						{
							settings.ButtonText = Locale.Instance.Get("UI/LootModes/Automatic");
							settings.RightButtonText = Locale.Instance.Get("UI/LootModes/Manual");
							// The left button picks automatic pickup, the right button manual.
							settings.OnButtonClick = () =>
							{
								GlobalPlayerData.S.Settings.SetPickupMode(true);
							};
							
							settings.OnRightButtonClick = () =>
							{
								GlobalPlayerData.S.Settings.SetPickupMode(false);
							};
						}
						else if (group.OfferPurchase)
						{
							settings.RightButtonText = Locale.Instance.Get("UI/Purchase");
							// The right button opens the shop filtered to special IAP items.
							settings.OnRightButtonClick = () =>
							{
								ShopWindow.RequestedFilter = ShopWindow.Filters.SPECIAL_IAP_ITEMS;
								ShopWindow.SpecialShopMode = true;
								UIWindowsManager.OpenWindow<ShopWindow>(UIWindow.AnimationTypes.TOP);
							};
						}
						
						UIInfoBox.Show(settings);
					}
					else
					{
						string message = Locale.Instance.Get(group.MesageLocalizationKey).Replace("\\n", "\n");
						UI.InjectHotKeysData(ref message);
						HUD.Instance.ShowInfoMessage(message, group.MessageDuration);
					}
					// Only groups that show a message block later ones; groups with only a sound
					// or a highlight leave showing open.
					bCanShowMessage = false;
				}
				
				if (group.HilightElementType != QuestTaskDescriptor.UIHilightedElementTypes.NONE)
				{
					UIHilight.AddToScene(group.HilightElementType, group.HilightType, group.HilightTargetID, group.HilightDuration);
				}
				
				if (group.IsSingleShot)
				{
					// Step back so the element shifted into slot i is not skipped.
					GroupsList.RemoveAt(i);
					i--;
				}
			}
		}
	}
	
	/// <summary>
	/// Determines if message can be shown for some odd checks, at the moment - situation on the screen.
	/// </summary>
	/// <returns><c>true</c> if message can be shown; otherwise, <c>false</c>.</returns>
	public bool CanMessageBeShown()
	{
		// Every condition must hold: no window is open, animating or stacked, none of the listed
		// controllers is active, the HUD and an initialized player exist with no flashback
		// playing, no save or IAP recovery report is pending, and input is not blocked.
		return (!UIWindowsManager.IsAnimating &&
				(UIWindowsManager.TopWindow == null) && 
				UIWindowsManager.IsStackEmpty &&
				(QTEController.Instance == null) &&
				(CraftController.Instance == null) &&
				(PlaceholderPlacementController.Instance == null) &&
				(IngameMenuController.Instance == null) &&
				(HUD.Instance != null) &&
				!HUD.Instance.IsFlashBackPlaying() &&
				(FPSPlayer.Instance != null) && FPSPlayer.Instance.IsInitialized &&
				!FPSPlayer.ReportCorruptedGlobalSave &&
				!FPSPlayer.ReportCorruptedSave &&
				!FPSPlayer.ReportSaveVersionsMismatch &&
				!FPSPlayer.ReportSuccessfulIAPTransactionsRecovery &&
				!FPSPlayer.ReportFailedIAPTransactionsRecovery &&
		        !UI.IsInputBlocked);
	}
	
	/// <summary>
	/// Gets the conditions group.
	/// </summary>
	/// <returns>The conditions group.</returns>
	/// <param name="name">Name.</param>
	public Helper.HelperGroup GetConditionsGroup(string name)
	{
		Helper.HelperGroup group = null;
		// Returns the first group loaded under this name, or null.
		return (GroupsMap.TryGetValue(name, out group)) ? group : null;
	}
	
	/// <summary>
	/// Gets the conditions group.
	/// </summary>
	/// <returns>The conditions group.</returns>
	/// <param name="uniqueID">Unique identifier.</param>
	public Helper.HelperGroup GetConditionsGroup(int uniqueID)
	{
		Helper.HelperGroup group = null;
		// Looks up by UniqueID and still finds groups already removed from GroupsList, which
		// HelperState relies on.
		return (GroupIdsMap.TryGetValue(uniqueID, out group)) ? group : null;
	}
	
	/// <summary>
	/// Removes only the first matching reference from GroupsList, which stops Tick from evaluating
	/// it; the name and ID maps are left untouched.
	/// </summary>
	public void RemoveGroup(Helper.HelperGroup group)
	{
		for (int i = 0; i < GroupsList.Count; i++)
		{
			Helper.HelperGroup otherGroup = GroupsList[i];
			if (otherGroup == group)
			{
				GroupsList.RemoveAt(i);
				break;
			}
		}
	}

	/// <summary>
	/// Saves the data.
	/// </summary>
	/// <returns><c>true</c>, if data was saved, <c>false</c> otherwise.</returns>
	public bool SaveData()
	{
		bool bResult = false;
		// The target is Resources/Data/HelperData.bytes under Application.dataPath.
		string fileName = Application.dataPath + "/Resources/Data/" + storageName + ".bytes";
		
		try
		{
			using (FileStream fs = new FileStream(fileName, FileMode.OpenOrCreate))
			{
				using (BinaryWriter writer = new BinaryWriter(fs))
				{
					// The marker goes first, then Save writes the versioned payload.
					writer.Write(header);
					
					Save(writer);
					
					writer.Close();
		
					bResult = true;
				}
			}
		}
		catch (Exception except)
		{
			// Any I/O or serialization exception is logged and turned into a false result instead
			// of propagating.
			Debug.LogError("Failed to save helper data at " + fileName + "! Exception:\n" + except);
			bResult = false;
		}
		
		return bResult;
	}
	
	/// <summary>
	/// Loads the data.
	/// </summary>
	/// <returns><c>true</c>, if all the data was loaded successfully, <c>false</c> otherwise.</returns>
	public bool LoadData(bool bUseStream = false)
	{
		// The loader receives this object as the ISerializable target, along with the same marker
		// value that SaveData writes.
		bool bResult = Useful.LoadUpdatableData(storageName, "Data", this, 3735929088f);
		if (!bResult)
		{
			// Clearing the flag ensures that groups created later draw fresh IDs, even if loading
			// stopped partway through Load.
			IsHelperSystemLoading = false;
		}
		else
		{
			WasDataLoaded = true;
		}
		
		return bResult;
	}
	
	/// <summary>
	/// Determines whether the loaded HelperSystem data is adequate.
	/// </summary>
	/// <returns><c>true</c> if this instance is adequate data; otherwise, <c>false</c>.</returns>
	public bool IsAdequateData()
	{
		Helper.HelperGroup[] helperGroups = GetComponentsInChildren<Helper.HelperGroup>();
		
		int serializedCount = 0;
		for (int i = 0; i < helperGroups.Length; i++)
		{
			Helper.HelperGroup group = helperGroups[i];
			List<Helper.HelperConditionsGroup> groupsList = group.ConditionGroupsList;
			if (groupsList.Count > 0)
			{
				for (int j = 0; j < groupsList.Count; j++)
				{
					Helper.HelperConditionsGroup conditionsGroup = groupsList[j];
					if (conditionsGroup.ConditionsList.Count > 0)
					{
						serializedCount++;
					}
				}
			}
		}
		// Counts condition groups, not helper groups, that hold at least one condition, and needs
		// more than a quarter of the helper-group count using integer division. For 10 groups,
		// 10/4 is 2, so at least 3 are needed; with 1 to 3 groups one is enough, and with none the
		// data is never adequate.
		return serializedCount > (helperGroups.Length / 4);
	}
	
	#region ISerializable implementation
	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		
		writer.Write(UpdateDelay);
		
		writer.Write(nextUniqueGroupID);
		
		// Only active child groups are found here, and their number is written before both passes.
		Helper.HelperGroup[] helperGroups = GetComponentsInChildren<Helper.HelperGroup>();
		writer.Write(helperGroups.Length);
		
		bool bCheckForEquality = false;
		// Two passes over the same array write every group exactly once, critical ones first.
		// After a reload they therefore come first in GroupsList and are evaluated first by Tick.
		saveHelperGroups(writer, ref helperGroups, bCheckForEquality, true);
		saveHelperGroups(writer, ref helperGroups, bCheckForEquality, false);
	}
	
	private void saveHelperGroups(BinaryWriter writer, ref Helper.HelperGroup[] Groups, bool bCheckGroupNames, bool bCritical)
	{
		for (int j = 0; j < Groups.Length; j++)
		{
			Helper.HelperGroup group = Groups[j];
			if (group.IsCritical != bCritical)
			{
				continue;
			}
			
			// The name precedes each record because Load uses it to create the group's GameObject
			// before reading the body.
			writer.Write(group.name);
			Groups[j].Save(writer);
		}
	}
	
	public void Load(BinaryReader reader)
	{
		// Set before any group is created, so that their Awake calls leave the IDs that are about
		// to be read in place.
		IsHelperSystemLoading = true;
		
		GroupsList.Clear();
		GroupsMap.Clear();
		GroupIdsMap.Clear();
		
		// Includes inactive children, and destroys them immediately so no old group survives
		// alongside the rebuilt ones.
		Helper.HelperGroup[] oldGroups = GetComponentsInChildren<Helper.HelperGroup>(true);
		for (int i = 0; i < oldGroups.Length; i++)
		{
			Object.DestroyImmediate(oldGroups[i].gameObject);
		}
		
		byte savedVersion = reader.ReadByte();
		
		UpdateDelay = reader.ReadSingle();
		
		nextUniqueGroupID = reader.ReadInt32();
		
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			string name = reader.ReadString();
			GameObject helperGroupGameObject = new GameObject(name);
			Helper.HelperGroup helperGroup = helperGroupGameObject.AddComponent<Helper.HelperGroup>();
			helperGroup.CachedTransform.parent = CachedTransform;
			helperGroup.Owner = this;
			// Parent and owner are assigned before the group reads its own data.
			helperGroup.Load(reader);
			
			GroupsList.Add(helperGroup);
			// On a duplicate name the later group is still evaluated by Tick, but only the first
			// is reachable by name. Duplicate IDs are handled the same way for the ID map.
			if (GroupsMap.ContainsKey(name))
			{
				Debug.LogError("Helper system error - duplicate rule name detected - " + name + "! Rule actvation condition will not work properly!");
			}
			else
			{
				GroupsMap.Add(name, helperGroup);
			}
			
			if (GroupIdsMap.ContainsKey(helperGroup.UniqueID))
			{
				Debug.LogError("Helper system fatal error - group with non-unique identifier has appeared!!!"); 
			}
			else
			{
				GroupIdsMap.Add(helperGroup.UniqueID, helperGroup);
			}
		}
		
		IsHelperSystemLoading = false;
	}
	#endregion
}
