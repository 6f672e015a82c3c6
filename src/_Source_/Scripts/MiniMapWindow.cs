using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The map of the current location (Location) with the player's mark, under the fog of war over what the player hasn't
/// walked through yet. The maps of a location are MapDataManager's MapData of the current map (one for each zone); the
/// fog is kept for each of them, cleared around the player as the player moves, and saved for the game mode and map in
/// "[mode]_[mapID]_fogOfWar.bin" (read again after ResetFOWTextures, as long as that game's save is there).
/// The marks of the player's map are notes (NotePrefab), kept up to date while the window is open: the map icons that
/// the player has visited or that an active quest links to, the evacuation zones, the monsters, the backpacks, the items
/// that a quest points to, the placeholders and the sanctuaries.
/// </summary>
public class MiniMapWindow : UIWindow
{
	public UICustomButton CloseButton;
	public UILabel HeaderLabel;
	public UITexture MapTexture;
	public UITexture FogTexture;
	public UISprite PlayerIcon;
	public GameObject NotePrefab;

	public static LocationData Location = null;

	private const byte version = 1;
	private const float FogSavePeriod = 10.0f;

	// For each map, a cell for each pixel of the fog texture: 1 where the player has been near.
	private static List<byte[]> fogOfWar = null;
	private static bool bFogChanged;
	private static int fogRevision;
	private static float nextFogSaveTime;

	private Texture2D fogMask;
	private int shownFogRevision = -1;
	private int shownMapIndex = -1;
	private float nextHotKeyTime = -1.0f;
	private List<UIMiniMapNote> notes = new List<UIMiniMapNote>();
	private int shownNotesCount;
	private BetterList<Vector3> positions = new BetterList<Vector3>();

	private static string FogFileName
	{
		get { return GlobalPlayerData.S.CurrentGameMode + "_" + GlobalPlayerData.S.CurrentMapID + "_" + FPSPlayer.fogOfWarDataName + ".bin"; }
	}

	/// <summary>
	/// The map (zone) of the current location that holds the position, or null (with the index -1).
	/// </summary>
	public static MapData GetCurrentMapData(Vector3 position, out int mapIndex)
	{
		List<MapData> maps = MapDataManager.S.GetData(GlobalPlayerData.S.CurrentMapID);
		for (mapIndex = 0; maps != null && mapIndex < maps.Count; ++mapIndex)
		{
			MapData map = maps[mapIndex];
			if (position.x >= map.ZoneMin.x && position.x <= map.ZoneMax.x && position.z >= map.ZoneMin.z && position.z <= map.ZoneMax.z)
			{
				return map;
			}
		}

		mapIndex = -1;
		return null;
	}

	/// <summary>
	/// Clears the fog around the player.
	/// </summary>
	public static void ProcessPlayerMovement()
	{
		Vector3 position = FPSPlayer.Instance.CachedTransform.position;
		int mapIndex;
		MapData map = GetCurrentMapData(position, out mapIndex);
		if (map == null) { return; }

		GameSettings settings = GameSettings.S;
		int width = settings.FogOfWarTextureWidth;
		int height = settings.FogOfWarTextureHeight;
		int radius = settings.FogOfWarAreaRadius;
		byte[] fog = getFog(mapIndex);
		int cx = Mathf.RoundToInt((position.x - map.Min.x) / map.Width * (width - 1));
		int cy = Mathf.RoundToInt((position.z - map.Min.z) / map.Height * (height - 1));
		for (int y = Mathf.Max(cy - radius, 0); y <= Mathf.Min(cy + radius, height - 1); ++y)
		{
			for (int x = Mathf.Max(cx - radius, 0); x <= Mathf.Min(cx + radius, width - 1); ++x)
			{
				if ((x - cx) * (x - cx) + (y - cy) * (y - cy) <= radius * radius && fog[y * width + x] == 0)
				{
					fog[y * width + x] = 1;
					bFogChanged = true;
					fogRevision++;
				}
			}
		}

		if (bFogChanged && Time.realtimeSinceStartup >= nextFogSaveTime)
		{
			Useful.SaveFile(FogFileName, saveFog);
			bFogChanged = false;
			nextFogSaveTime = Time.realtimeSinceStartup + FogSavePeriod;
		}
	}

	/// <summary>
	/// The share of the current map's fog that the player has cleared, in percent.
	/// </summary>
	public static int GetFOWDiscoveryPercent()
	{
		List<MapData> maps = MapDataManager.S.GetData(GlobalPlayerData.S.CurrentMapID);
		int cleared = 0;
		int total = 0;
		for (int i = 0; maps != null && i < maps.Count; ++i)
		{
			byte[] fog = getFog(i);
			for (int j = 0; j < fog.Length; ++j)
			{
				cleared += fog[j];
			}
			total += fog.Length;
		}
		return total > 0 ? cleared * 100 / total : 0;
	}

	/// <summary>
	/// Forgets the fog in memory: it is read again for the game that is loaded next.
	/// </summary>
	public static void ResetFOWTextures()
	{
		fogOfWar = null;
		bFogChanged = false;
	}

	private static byte[] getFog(int mapIndex)
	{
		if (fogOfWar == null)
		{
			fogOfWar = new List<byte[]>();
			if (!Useful.CanGameBeContinued(GlobalPlayerData.S.CurrentGameMode, GlobalPlayerData.S.CurrentMapID) ||
			    Useful.LoadFile(FogFileName, loadFog) != DeserializationResults.SUCCESS)
			{
				fogOfWar.Clear();
				bFogChanged = true;
			}
		}

		int size = GameSettings.S.FogOfWarTextureWidth * GameSettings.S.FogOfWarTextureHeight;
		while (fogOfWar.Count <= mapIndex)
		{
			fogOfWar.Add(new byte[size]);
		}
		if (fogOfWar[mapIndex].Length != size)
		{
			fogOfWar[mapIndex] = new byte[size];
		}
		return fogOfWar[mapIndex];
	}

	private static void saveFog(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(fogOfWar.Count);
		for (int i = 0; i < fogOfWar.Count; ++i)
		{
			writer.Write(fogOfWar[i].Length);
			writer.Write(fogOfWar[i]);
		}
	}

	private static bool loadFog(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		if (loadedVersion > version) { return false; }

		int count = reader.ReadInt32();
		for (int i = 0; i < count; ++i)
		{
			fogOfWar.Add(reader.ReadBytes(reader.ReadInt32()));
		}
		return true;
	}

	protected override void Awake()
	{
		base.Awake();

		CloseButton.onClickAction = onCloseButtonClick;
		HeaderLabel.text = Location.Title;
		UI.LoadDynamicTexture(MapTexture, "/Maps/" + Location.MapTextureName);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		UITexturesManager.Unload(MapTexture);
	}

	protected override void Update()
	{
		base.Update();

		Transform player = FPSPlayer.Instance.CachedTransform;
		int mapIndex;
		MapData map = GetCurrentMapData(player.position, out mapIndex);
		PlayerIcon.Visible = map != null;
		FogTexture.Visible = map != null;
		if (map != null)
		{
			placeOnMap(PlayerIcon.cachedTransform, map, player.position);
			PlayerIcon.cachedTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, -player.eulerAngles.y);
			if (mapIndex != shownMapIndex || fogRevision != shownFogRevision)
			{
				showFog(getFog(mapIndex));
				shownMapIndex = mapIndex;
				shownFogRevision = fogRevision;
			}
		}
		showNotes(map, mapIndex);

		if (nextHotKeyTime == -1.0f && !IsAnimating)
		{
			nextHotKeyTime = Time.realtimeSinceStartup + 0.2f;
		}
		if (nextHotKeyTime != -1.0f && Time.realtimeSinceStartup >= nextHotKeyTime && IsActive() &&
		    Input.GetKey(GlobalPlayerData.S.HotKeySettings.OpenMapWindow.Code))
		{
			onCloseButtonClick(CloseButton);
			nextHotKeyTime = float.MaxValue;
		}
	}

	// A note for each mark on the player's map (none off it), the notes left over hidden.
	private void showNotes(MapData map, int mapIndex)
	{
		shownNotesCount = 0;
		if (map != null)
		{
			PlayerData playerData = GameClient.player.PlayerData;
			foreach (MapIconObject icon in MapIconObject.MapIconObjects)
			{
				if (playerData.VisitedMapObjectNames.Contains(icon.name) || icon.LinkedQuestID >= 0 && playerData.IsQuestActive(icon.LinkedQuestID))
				{
					UIMiniMapNote note = showNote(map, mapIndex, icon.CachedTransform.position, icon.name);
					if (note != null)
					{
						note.Icon.spriteName = icon.GetIconName();
						note.Icon.cachedTransform.localScale = new Vector3(icon.ScaleVector.x, icon.ScaleVector.y, 1.0f);
					}
				}
			}

			PlayerEvacuationZone.GetMiniMapEvacuationZonePositions(ref positions);
			for (int i = 0; i < positions.size; ++i)
			{
				showNote(map, mapIndex, positions[i], "EvacuationZone");
			}

			AI.GetMiniMapNPCPositions(ref positions, false);
			BetterAI.GetMiniMapNPCPositions(ref positions, false);
			for (int i = 0; i < positions.size; ++i)
			{
				BetterAI npc = BetterAI.GetClosestNPC(positions[i], 0.0f);
				showNote(map, mapIndex, positions[i], npc != null ? Locale.Instance.Get("ID/" + MobIdentifiers.S.GetValue(npc.characterDamage.ID)) : string.Empty);
			}

			TaskMarkers.GetMiniMapBackpackPositions(ref positions);
			for (int i = 0; i < positions.size; ++i)
			{
				showNote(map, mapIndex, positions[i], Locale.Instance.Get("UI/Slots/Backpack"));
			}

			for (int i = 0; i < SpawnRandomizerServer.MarkeredItems.size; ++i)
			{
				Transform item = SpawnRandomizerServer.MarkeredItems[i];
				if (item != null)
				{
					showNote(map, mapIndex, item.position, item.GetComponent<PickupObject>().GetItemData().Title);
				}
			}

			foreach (ConstructionPlaceholderTrigger placeholder in ConstructionPlaceholderTrigger.AllPlaceholders)
			{
				showNote(map, mapIndex, placeholder.CachedTransform.position, ShopsManager.S.GetAnyShopItem(placeholder.Placeholder.Recipe.ResultingItemID).Title);
			}

			foreach (Sanctuary sanctuary in Sanctuary.AllSanctuaries)
			{
				showNote(map, mapIndex, sanctuary.CachedTransform.position, ShopsManager.S.GetAnyShopItem(sanctuary.ItemID).Title);
			}
		}

		for (int i = shownNotesCount; i < notes.Count; ++i)
		{
			notes[i].Visible = false;
		}
	}

	// The next note (made once, then reused) placed at the position, or null for a position
	// off the player's map.
	private UIMiniMapNote showNote(MapData map, int mapIndex, Vector3 position, string label)
	{
		int positionMapIndex;
		GetCurrentMapData(position, out positionMapIndex);
		if (positionMapIndex != mapIndex) { return null; }

		if (shownNotesCount == notes.Count)
		{
			notes.Add(UI.AddUIObject<UIMiniMapNote>(CachedGameObject, NotePrefab));
		}
		UIMiniMapNote note = notes[shownNotesCount++];
		note.Visible = true;
		note.Label.text = label;
		note.Icon.spriteName = string.Empty;
		note.Icon.cachedTransform.localScale = Vector3.one;
		placeOnMap(note.CachedTransform, map, position);
		return note;
	}

	// A mark placed on the map texture where the position lies in the map's bounds.
	private void placeOnMap(Transform mark, MapData map, Vector3 position)
	{
		Useful.RepositionXY(mark, ((position.x - map.Min.x) / map.Width - 0.5f) * MapTexture.width,
		                    ((position.z - map.Min.z) / map.Height - 0.5f) * MapTexture.height, true);
	}

	// The fog texture: opaque over the cells not cleared yet.
	private void showFog(byte[] fog)
	{
		int width = GameSettings.S.FogOfWarTextureWidth;
		int height = GameSettings.S.FogOfWarTextureHeight;
		if (fogMask == null)
		{
			fogMask = new Texture2D(width, height);
			FogTexture.mainTexture = fogMask;
		}

		Color[] pixels = new Color[fog.Length];
		for (int i = 0; i < fog.Length; ++i)
		{
			pixels[i] = fog[i] != 0 ? new Color(0.0f, 0.0f, 0.0f, 0.0f) : Color.black;
		}
		fogMask.SetPixels(pixels);
		fogMask.Apply();
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE);
	}
}
