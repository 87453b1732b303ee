using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The darkened screen edge behind full-screen moments. Each owner that wants it pushes itself
/// and pops itself when done; the vignette shows while any owner remains.
/// </summary>
public class Vignette : MonoBehaviour
{
	private static Vignette _instance;
	private static readonly List<GameObject> _owners = new List<GameObject>();

	void Awake()
	{
		_instance = this;
		Refresh();
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public static void PushState(GameObject owner)
	{
		_owners.Add(owner);
		Refresh();
	}

	public static void PopState(GameObject owner)
	{
		// The latest push of this owner is the one undone.
		int index = _owners.LastIndexOf(owner);
		if (index >= 0)
		{
			_owners.RemoveAt(index);
		}
		Refresh();
	}

	private static void Refresh()
	{
		if (_instance != null)
		{
			_instance.gameObject.SetActive(_owners.Count > 0);
		}
	}
}
