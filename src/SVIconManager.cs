using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the icon atlases that the icons are drawn from, in HD or SD as SVBootstrap chooses for the
/// device. ReloadAllAtlas loads them again after the asset bundles they come from have changed.
/// </summary>
public class SVIconManager : MonoBehaviour
{
	public static bool UseHDAssets = true;

	public static SVIconManager Instance { get; private set; }

	// The atlas prefabs, by their path under the icon folder; the scene lists them.
	public string[] atlasNames = new string[0];

	private readonly Dictionary<string, UIAtlas> atlases = new Dictionary<string, UIAtlas>();

	private void Awake()
	{
		Instance = this;
		ReloadAllAtlas();
	}

	public void ReloadAllAtlas()
	{
		atlases.Clear();
		foreach (string atlasName in atlasNames)
		{
			atlases[atlasName] = SVAssetManager.Load<UIAtlas>("Icons/" + (UseHDAssets ? "HD/" : "SD/") + atlasName);
		}
	}

	private void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}
}
