using System;
using System.IO;
using Soomla.Store;
using UnityEngine;

public static class Useful
{
	#region Static data
	/// <summary>
	/// Reads <folder>/<storageName> into obj by its own Load: the downloaded copy that StaticDataManager parsed, if any,
	/// otherwise Resources/<folder>/<storageName>.bytes. A non-zero header is the float that the file starts with.
	/// </summary>
	/// <returns><c>true</c> if the data was found and loaded.</returns>
	public static bool LoadUpdatableData<T>(string storageName, string folder, T obj, double header = 0) where T : ISerializable
	{
		Stream stream;
		MemoryStream updated;
		if (StaticDataManager.S.DataStreams.TryGetValue(storageName, out updated) && updated.Length > 0)
		{
			updated.Position = 0;
			stream = updated;
		}
		else
		{
			TextAsset asset = Resources.Load<TextAsset>(folder + "/" + storageName);
			if (asset == null)
				return false;
			stream = new MemoryStream(asset.bytes);
		}

		try
		{
			BinaryReader reader = new BinaryReader(stream);
			if (header != 0 && reader.ReadSingle() != header)
				return false;
			obj.Load(reader);
			return true;
		}
		catch (Exception ex)
		{
			Debug.LogException(ex);
			return false;
		}
	}
	#endregion

	#region Save files (under Application.persistentDataPath)
	private static string getPath(string fileName)
	{
		return Path.Combine(Application.persistentDataPath, fileName);
	}

	public static bool SaveFile(string fileName, Action<BinaryWriter> save)
	{
		try
		{
			string path = getPath(fileName);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
			{
				save(writer);
			}
			return true;
		}
		catch (Exception ex)
		{
			Debug.LogException(ex);
			return false;
		}
	}

	/// <param name="load">Reads the data; answers <c>false</c> when it can't take the data's version.</param>
	public static DeserializationResults LoadFile(string fileName, Func<BinaryReader, bool> load)
	{
		string path = getPath(fileName);
		if (!File.Exists(path))
			return DeserializationResults.DATA_NOT_FOUND;

		try
		{
			using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
			{
				return load(reader) ? DeserializationResults.SUCCESS : DeserializationResults.VERSIONS_MISMATCH;
			}
		}
		catch (Exception ex)
		{
			Debug.LogException(ex);
			return DeserializationResults.CRITICAL_FAILURE;
		}
	}

	public static bool DoesFileExist(string fileName)
	{
		return File.Exists(getPath(fileName));
	}

	public static bool IsFileExists(string fullPath)
	{
		return File.Exists(fullPath);
	}

	/// <summary>
	/// The game save of a mode and map, e.g. "STORY_1.bin", and its checkpoint copy "STORY_1_checkpoint.bin".
	/// </summary>
	public static string GetGameSaveName(GameModes mode, int mapID, bool bCheckpoint = false)
	{
		return mode + "_" + mapID + (bCheckpoint ? "_checkpoint.bin" : ".bin");
	}

	public static bool CanGameBeContinued(GameModes mode, int mapID)
	{
		return DoesFileExist(GetGameSaveName(mode, mapID));
	}

	public static void RemoveGameSave(GameModes mode, int mapID)
	{
		File.Delete(getPath(GetGameSaveName(mode, mapID)));
		File.Delete(getPath(GetGameSaveName(mode, mapID, true)));
	}

	/// <summary>
	/// Copies the checkpoint over the game save; the checkpoint stays for another restore.
	/// </summary>
	/// <param name="bCheckpointLoading">Tells PlayerData that the next load is a checkpoint's (no day survival report).</param>
	/// <returns><c>false</c> if there is no checkpoint.</returns>
	public static bool RestoreSaveFromCheckpoint(GameModes mode, int mapID, bool bCheckpointLoading)
	{
		string checkpointPath = getPath(GetGameSaveName(mode, mapID, true));
		if (!File.Exists(checkpointPath))
			return false;

		File.Copy(checkpointPath, getPath(GetGameSaveName(mode, mapID)), true);
		PlayerData.IsCheckpointLoading = bCheckpointLoading;
		return true;
	}
	#endregion

	#region Game
	public static MapTypes GetCurrentMapType()
	{
		MapDescription map = MapsDescriptions.S.GetMapByID(GlobalPlayerData.S.CurrentMapID);
		return map != null ? map.MapType : MapTypes.PRIMARY;
	}

	public static string GetSceneNameToLoad()
	{
		return MapsDescriptions.S.GetMapByID(GlobalPlayerData.S.CurrentMapID).SceneName;
	}

	// The game is over (adventure finished, failed or lost): the profile is kept and the main menu loads.
	public static void ReturnToGameMenu()
	{
		FPSGestures.AreGesturesBlocked = false;
		GlobalPlayerData.S.SaveData();
		GameClient.S.LoadScene("start");
	}

	/// <summary>
	/// The skills that the player could learn now on this map.
	/// </summary>
	public static int GetAvailableSkillsCount()
	{
		MapTypes mapType = GetCurrentMapType();
		int count = 0;
		foreach (Skill skill in PlayerSkills.S.SkillsList)
		{
			if (!GlobalPlayerData.S.IsSkillLearned(skill.ID) && !skill.IsLocked(GameClient.player) && skill.SupportedMapTypes.Contains(mapType))
				count++;
		}
		return count;
	}

	public static string GetVirtualGoodPriceAndCurrency(IAPContainer container, VirtualGood good)
	{
		return ((PurchaseWithMarket)good.PurchaseType).MarketItem.MarketPriceAndCurrency;
	}

	// Like a broken armour (ArmorItem.LowerDurability): counted, taken off, its drop list given, gone.
	public static void ProcessBrokenWeapon(WeaponItem weapon)
	{
		Player player = GameClient.player;
		player.PlayerStatistics.RegisterBrokenWeapons(weapon.ID);
		if (weapon.SlotID != 0)
			player.InventorySlots.RemoveItem(weapon);
		if (weapon.BrokeDropListID >= 0)
			player.GiveItemsFromChest(weapon.BrokeDropListID, true);
		--weapon.Amount;
	}

	// A random clip, other than the last one played when there is a choice.
	public static AudioClip GetRandomSound(ref AudioClip[] clips, ref int lastIndex)
	{
		if (clips == null || clips.Length == 0)
			return null;

		int index = UnityEngine.Random.Range(0, clips.Length);
		if (index == lastIndex && clips.Length > 1)
			index = (index + 1) % clips.Length;
		lastIndex = index;
		return clips[index];
	}
	#endregion

	#region Transforms and maths
	public static void Reposition(this Transform t, float x, float y, float z, bool bRoundPos = false)
	{
		t.localPosition = bRoundPos ? new Vector3(Mathf.Round(x), Mathf.Round(y), Mathf.Round(z)) : new Vector3(x, y, z);
	}

	public static void RepositionX(this Transform t, float x, bool bRoundPos = false)
	{
		Vector3 pos = t.localPosition;
		Reposition(t, x, pos.y, pos.z, bRoundPos);
	}

	public static void RepositionY(this Transform t, float y, bool bRoundPos = false)
	{
		Vector3 pos = t.localPosition;
		Reposition(t, pos.x, y, pos.z, bRoundPos);
	}

	public static void RepositionZ(this Transform t, float z)
	{
		Vector3 pos = t.localPosition;
		t.localPosition = new Vector3(pos.x, pos.y, z);
	}

	public static void RepositionXY(this Transform t, float x, float y, bool bRoundPos = false)
	{
		Reposition(t, x, y, t.localPosition.z, bRoundPos);
	}

	public static void SetRotationZ(this Transform t, float angle)
	{
		Vector3 euler = t.localRotation.eulerAngles;
		t.localRotation = Quaternion.Euler(euler.x, euler.y, angle);
	}

	public static void SetScale(this Transform t, float x, float y, float z)
	{
		t.localScale = new Vector3(x, y, z);
	}

	/// <summary>
	/// The horizontal angle from the object's forward direction to the point, in degrees: negative to the left, positive to the right.
	/// </summary>
	public static float GetAngleBetweenTwoObjects(Transform from, Vector3 position)
	{
		Vector3 forward = from.forward;
		Vector3 direction = position - from.position;
		return Mathf.DeltaAngle(Mathf.Atan2(forward.x, forward.z) * Mathf.Rad2Deg, Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg);
	}

	/// <summary>
	/// A point at the distance from the center in a random horizontal direction between the two angles (degrees), raised by height.
	/// </summary>
	public static Vector3 GetPointUsingRandomAngle(Vector3 center, float distance, float minAngle, float maxAngle, float height = 0f)
	{
		float angle = UnityEngine.Random.Range(minAngle, maxAngle) * Mathf.Deg2Rad;
		return center + new Vector3(Mathf.Sin(angle) * distance, height, Mathf.Cos(angle) * distance);
	}

	// Both ends included.
	public static int RandomRange(int min, int max)
	{
		return UnityEngine.Random.Range(min, max + 1);
	}
	#endregion

	#region Device (the PC player)
	public static bool IsPhoneResolution(out bool bTabletResolution)
	{
		bTabletResolution = false;
		return false;
	}

	public static bool IsJunkDevice()
	{
		return false;
	}

	public static bool IsIpad3()
	{
		return false;
	}

	public static bool IsIphone4()
	{
		return false;
	}

	public static bool IsObsoleteIPad()
	{
		return false;
	}

	public static bool IsUIPanelsHackRequired()
	{
		return false;
	}

	public static bool IsValidPlatform(PlatformTypes platformType)
	{
		return platformType != PlatformTypes.DISABLED && platformType != PlatformTypes.MOBILE_ONLY;
	}
	#endregion
}
