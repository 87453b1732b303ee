using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fetches the game news (the yellow-box banners of the social centre) as JSON from the content
/// asset "GameNews" when it starts, and tells listeners through OnGameNewsDownloaded. With no news
/// asset nothing is raised and the configuration stays null.
/// </summary>
public class GameNewsManager : MonoBehaviour
{
	private const string kGameNewsAsset = "GameNews";

	public static event Action OnGameNewsDownloaded;

	private static GameNewsConfiguration _configuration;

	public static GameNewsConfiguration GetYellowboxConfiguration()
	{
		return _configuration;
	}

	private void Start()
	{
		TextAsset newsAsset = SVAssetManager.Load<TextAsset>(kGameNewsAsset);
		if (newsAsset == null)
		{
			return;
		}
		Dictionary<string, object> data = Legacy.Wellezo.Zdk.ZMiniJSON.Json.Deserialize(newsAsset.text) as Dictionary<string, object>;
		if (data == null)
		{
			return;
		}
		_configuration = new GameNewsConfiguration(data);
		if (OnGameNewsDownloaded != null)
		{
			OnGameNewsDownloaded();
		}
	}
}
