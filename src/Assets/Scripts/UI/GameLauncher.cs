using System.IO;
using Soomla.Store;
using UnityEngine;

/// <summary>
/// The first scene's ("start") script. At launch it readies what the game reads first, starts the store and makes the
/// game client that lives across scenes; each time the scene loads it readies the current game's player and shows the
/// main menu.
/// </summary>
public class GameLauncher : MonoBehaviour
{
	public static readonly GameStoreAssets SoomlaStoreAssets = new GameStoreAssets();

	void Awake()
	{
		bool bLaunch = GameClient.S == null;
		if (bLaunch)
		{
			// static data: the downloaded copies in the data folder, if any, otherwise Resources/Data
			StaticDataManager.S.Load(Path.Combine(Application.persistentDataPath, "Data"));
			StaticDataManager.S.Parse();

			SoomlaStore.Initialize(SoomlaStoreAssets);

			// the profile (global.bin), then the strings of its language
			_ = GlobalPlayerData.S;
			_ = Locale.Instance;

			UIWindowsManager.Initialize();

			DontDestroyOnLoad(new GameObject("GameClient").AddComponent<GameClient>().gameObject);
		}

		// no game yet on a new profile: the menu readies one when a mode is chosen
		if (GlobalPlayerData.S.CurrentGameMode != GameModes.NONE)
			GameClient.S.CompleteReset(null);

		UIGameMenu.AddToScene();

#if UNITY_STANDALONE
		if (bLaunch)
			UISplashScreen.AddToScene();
#endif
	}
}
