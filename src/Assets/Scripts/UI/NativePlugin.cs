using System;
using UnityEngine;

// The app's native side, as the PC player has it.
public static class NativePlugin
{
	public static string GetBundleBuildVersion()
	{
		return ProjectVersionStandalone.BundleVersion;
	}

	// The save files' folder, ending with a separator.
	public static string GetDocumentsDirectory()
	{
		return Application.persistentDataPath + "/";
	}

	public static void TakeScreenshot()
	{
		Application.CaptureScreenshot(GetDocumentsDirectory() + "Screenshot_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".png");
	}
}
