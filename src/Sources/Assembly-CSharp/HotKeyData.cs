using UnityEngine;

/// <summary>
/// A class that represents a little bit of state to the Keyboard.
/// </summary>
public class HotKeyData
{
	/// <summary>
	/// HotKeySettingsData.Load rebinds only Code; Key keeps its constructed value.
	/// </summary>
	public string Key = string.Empty;
	public KeyCode Code;

	public HotKeyData (string key, KeyCode code)
	{
		this.Key = key;
		this.Code = code;
	}
}
