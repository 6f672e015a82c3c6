// Stands in for the Unity engine: Application, the Windows player's paths, scene loads and quit.
using System;
using UnityEngine.Hosting;

namespace UnityEngine
{
	public static class Application
	{
		public static string persistentDataPath => Engine.DataPath;
		// The player's data folder: the one that holds the Resources folder.
		public static string dataPath => System.IO.Path.GetDirectoryName(Engine.ResourcesPath.TrimEnd('/', '\\'));
		public static string loadedLevelName { get; internal set; } = "";

		// Both load at the end of the current frame, through the host's scene builder.
		public static void LoadLevel(string name) => Engine.RequestLoad(name);
		public static AsyncOperation LoadLevelAsync(string levelName) => Engine.RequestLoad(levelName);

		// Nothing is rendered here, so there is no picture to write.
		public static void CaptureScreenshot(string filename) =>
			Debug.LogWarning("CaptureScreenshot: nothing is rendered, so no screenshot is written to " + filename);

		public static void OpenURL(string url) => Console.WriteLine("Application.OpenURL: " + url);

		public static void Quit() => Engine.QuitRequested = true;
	}
}
