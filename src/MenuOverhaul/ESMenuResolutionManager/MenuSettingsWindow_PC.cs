using UnityEngine;

/// <summary>
/// Empty subclass of MenuSettingsWindow; the wrapper loads its prefab by type name.
/// </summary>
public class MenuSettingsWindow_PC : MenuSettingsWindow
{
}
