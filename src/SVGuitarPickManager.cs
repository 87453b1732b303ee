using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns the guitar picks over board objects and keeps them: it removes them, hides them all
/// while the board camera is off (CheckHideShow), and can turn tapping on picks off.
/// </summary>
public class SVGuitarPickManager : MonoBehaviour
{
	public static SVGuitarPickManager Instance { get; private set; }

	/// <summary>Whether taps on picks are turned off.</summary>
	public static bool ClickingDisabled { get; private set; }

	public GameObject PickPrefab;

	private readonly List<SVGuitarPick> _picks = new List<SVGuitarPick>();

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>A pick (from prefab, else PickPrefab) over target, yOffset above it, showing icon.</summary>
	public SVGuitarPick SpawnPick(long duration, long endTime, Transform target, float yOffset, string icon, GameObject prefab)
	{
		GameObject source = prefab != null && prefab.GetComponent<SVGuitarPick>() != null ? prefab : PickPrefab;
		if (source == null || SVUIManager.Instance == null)
		{
			return null;
		}
		GameObject go = SVUIManager.Instance.CreateUIElement(source);
		SVUIFollowTarget follow = go.GetComponent<SVUIFollowTarget>();
		if (follow == null)
		{
			follow = go.AddComponent<SVUIFollowTarget>();
		}
		follow.Target = target;
		follow.UIOffsetY = yOffset;
		SVGuitarPick pick = go.GetComponent<SVGuitarPick>();
		if (pick == null)
		{
			pick = go.AddComponent<SVGuitarPick>();
		}
		pick.Duration = duration;
		pick.EndTime = endTime;
		if (pick.Icon != null && !string.IsNullOrEmpty(icon))
		{
			UIHelper.SetIcon(icon, pick.Icon);
		}
		_picks.Add(pick);
		pick.SetHiddenByManager(!BoardCameraOn());
		return pick;
	}

	public SVGuitarPick SpawnPick(Transform target, float yOffset, string icon)
	{
		return SpawnPick(0, 0, target, yOffset, icon, null);
	}

	public void Remove(SVGuitarPick pick)
	{
		_picks.Remove(pick);
		if (pick != null)
		{
			Destroy(pick.gameObject);
		}
	}

	/// <summary>Hides every pick while the board camera is off and shows them again when it is on.</summary>
	public void CheckHideShow()
	{
		bool hidden = !BoardCameraOn();
		_picks.RemoveAll(p => p == null);
		foreach (SVGuitarPick pick in _picks)
		{
			pick.SetHiddenByManager(hidden);
		}
	}

	public void disablePickClicking()
	{
		ClickingDisabled = true;
		_picks.RemoveAll(p => p == null);
		foreach (SVGuitarPick pick in _picks)
		{
			Collider col = pick.GetComponent<Collider>();
			if (col != null)
			{
				col.enabled = false;
			}
		}
	}

	private static bool BoardCameraOn()
	{
		SVRtsCameraController cam = SVRtsCameraController.Instance;
		return cam == null || cam.gameObject.activeInHierarchy;
	}
}
