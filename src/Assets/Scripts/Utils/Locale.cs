// Data/Locale.txt: UTF-8, tab-separated; first line "Key" and one Locale.Languages name per column, then one key per line with its text for each language ("\n" stands for a line break, an empty cell takes the first language's text).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public class Locale
{
	public enum Languages
	{
		ENGLISH,
		RUSSIAN,
		FRENCH,
		CHINESE
	}

	private static Locale instance;
	// The language is read once: SettingsWindow asks for a restart when it changes.
	public static Locale Instance
	{
		get { return instance ?? (instance = new Locale(GlobalPlayerData.S.GameLanguage)); }
	}

	private readonly Dictionary<string, string> strings = new Dictionary<string, string>();

	private Locale(Languages language)
	{
		string[] lines = Encoding.UTF8.GetString(Resources.Load<TextAsset>("Data/Locale").bytes).Split('\n');
		int column = Array.IndexOf(lines[0].TrimEnd('\r').Split('\t'), language.ToString());
		for (int i = 1; i < lines.Length; i++)
		{
			string[] cells = lines[i].TrimEnd('\r').Split('\t');
			if (cells.Length < 2)
				continue;
			string text = column > 0 && column < cells.Length && cells[column].Length > 0 ? cells[column] : cells[1];
			if (text.Length > 0)
				strings[cells[0]] = text.Replace("\\n", "\n");
		}
	}

	// The PC player takes the language of the system's user interface.
	public static Languages GetDeviceLanguage()
	{
		switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
		{
			case "ru": return Languages.RUSSIAN;
			case "fr": return Languages.FRENCH;
			case "zh": return Languages.CHINESE;
			default: return Languages.ENGLISH;
		}
	}

	public bool ContainsKey(string key)
	{
		return strings.ContainsKey(key);
	}

	// A missing key answers defaultValue, or an empty string when none is given (callers test the length: a quest without a delivery message).
	public string Get(string key, string defaultValue = null)
	{
		string text;
		return strings.TryGetValue(key, out text) ? text : (defaultValue ?? string.Empty);
	}
}
