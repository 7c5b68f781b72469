using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>Debug cheats by menu path (shown by CheatsUi): buttons, toggles, toggle groups (persistent ones kept in PlayerPrefs) and hot keys.</summary>
public static class CheatsManager
{
	public static readonly SortedDictionary<string, Action> Items = new SortedDictionary<string, Action>();
	public static readonly Dictionary<KeyCode, Action> Keys = new Dictionary<KeyCode, Action>();

	public static void RegisterButton(string path, Action action, KeyCode key = KeyCode.None)
	{
		Items[path] = action;
		if (key != KeyCode.None)
			Keys[key] = action;
	}

	public static void RegisterToggle(string path, Func<bool> getter, Action<bool> setter, KeyCode key = KeyCode.None)
	{
		RegisterButton(path, () => setter(!getter()), key);
	}

	public static void RegisterPersistentToggle(string path, Func<bool> getter, Action<bool> setter)
	{
		string prefsKey = "Cheats." + path;
		if (PlayerPrefs.HasKey(prefsKey))
			setter(PlayerPrefs.GetInt(prefsKey) == 1);
		RegisterButton(path, () =>
		{
			setter(!getter());
			PlayerPrefs.SetInt(prefsKey, getter() ? 1 : 0);
		});
	}

	public static void RegisterPersistentToggleGroup(string path, List<string> values, Func<int> getter, Action<int> setter)
	{
		string prefsKey = "Cheats." + path;
		if (PlayerPrefs.HasKey(prefsKey))
			setter(PlayerPrefs.GetInt(prefsKey));
		RegisterButton(path, () =>
		{
			setter((getter() + 1) % values.Count);
			PlayerPrefs.SetInt(prefsKey, getter());
		});
	}

	public static void Unregister(string prefix)
	{
		foreach (string path in Items.Keys.Where(p => p.StartsWith(prefix)).ToList())
		{
			Action action = Items[path];
			Items.Remove(path);
			foreach (KeyCode key in Keys.Where(k => k.Value == action).Select(k => k.Key).ToList())
				Keys.Remove(key);
		}
	}
}
