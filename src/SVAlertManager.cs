/*
 * Keeps alerts as id and category pairs in one list, which is created and filled from PlayerPrefs
 * on the first use of Instance. Each add, and each removal that matches something, rewrites the
 * whole list to PlayerPrefs and raises AlertManagerUpdate. Loading raises nothing.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Keeps the player's alerts (new items, quests, messages ...), each an id in a category, so
/// badges can count them. The alerts are kept in PlayerPrefs across sessions, and every change
/// is announced with SVEngineNotifications.AlertManagerUpdate.
/// </summary>
public class SVAlertManager
{
	private const string PrefsKey = "SVAlertManager.Alerts";

	private static SVAlertManager _instance;

	/// <summary>
	/// Key is the alert id and Value its category. A null category is stored as the empty string,
	/// so pairs compare on it.
	/// </summary>
	private readonly List<KeyValuePair<string, string>> _alerts = new List<KeyValuePair<string, string>>();

	public static SVAlertManager Instance
	{
		get
		{
			if (_instance == null)
			{
				// Load runs only here, so the saved alerts are in place before the first count or
				// add.
				_instance = new SVAlertManager();
				_instance.Load();
			}
			return _instance;
		}
	}

	public static void AddAlert(string id, string category)
	{
		Instance.Add(id, category);
	}

	public static void RemoveAlertById(string id)
	{
		// Removes the id from every category it is in.
		Instance.Remove(a => a.Key == id);
	}

	public static void RemoveAlertsByCategory(string category)
	{
		Instance.Remove(a => a.Value == category);
	}

	public static int NumAlertsForCategory(string category)
	{
		return Instance.NumForCategory(category);
	}

	public void Add(string id, string category)
	{
		category = category ?? string.Empty;
		// One id may sit in several categories. Only an exact repeat of a pair is dropped, and
		// then no update fires.
		if (id == null || AlertExistsForIdAndCategory(id, category))
		{
			return;
		}
		_alerts.Add(new KeyValuePair<string, string>(id, category));
		Changed();
		SVEngineNotifications.RaiseAlertAdd(id, category);
	}

	public bool AlertExistsForIdAndCategory(string id, string category)
	{
		return _alerts.Exists(a => a.Key == id && a.Value == (category ?? string.Empty));
	}

	public int NumForCategory(string category)
	{
		return _alerts.FindAll(a => a.Value == (category ?? string.Empty)).Count;
	}

	/// <summary>How many alerts have key as their id or their category.</summary>
	public int NumForKey(string key)
	{
		// An alert counts once, even when both its id and its category equal key.
		return _alerts.FindAll(a => a.Key == key || a.Value == key).Count;
	}

	private void Remove(System.Predicate<KeyValuePair<string, string>> match)
	{
		// Nothing is saved or announced when no alert matched.
		if (_alerts.RemoveAll(match) > 0)
		{
			Changed();
		}
	}

	private void Changed()
	{
		StringBuilder sb = new StringBuilder();
		foreach (KeyValuePair<string, string> alert in _alerts)
		{
			// Writes one line per alert, with a tab between id and category; for example
			// ("q1","quests") becomes "q1\tquests\n".
			sb.Append(alert.Key).Append('\t').Append(alert.Value).Append('\n');
		}
		PlayerPrefs.SetString(PrefsKey, sb.ToString());
		SVEngineNotifications.RaiseAlertManagerUpdate();
	}

	private void Load()
	{
		// The final newline leaves an empty last piece, which has no tab and is skipped. The id is
		// everything before the first tab.
		foreach (string line in PlayerPrefs.GetString(PrefsKey, string.Empty).Split('\n'))
		{
			int tab = line.IndexOf('\t');
			if (tab >= 0)
			{
				_alerts.Add(new KeyValuePair<string, string>(line.Substring(0, tab), line.Substring(tab + 1)));
			}
		}
	}
}
