using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A toast: a short message shown over the game. It dismisses itself after Timeout seconds (when
/// set) or when asked; GlobalDismissBegin is raised as any toaster starts to go. The newest toaster
/// still shown is ActiveToaster.
/// </summary>
public class SVToaster : MonoBehaviour
{
	public static event Action<SVToaster> GlobalDismissBegin;

	private static readonly List<SVToaster> _shown = new List<SVToaster>();

	public GameObject ContentOffset;

	public UIScreenAnchor spawnLocation = UIScreenAnchor.Top;

	/// <summary>Seconds until the toaster dismisses itself; 0 keeps it up.</summary>
	public float Timeout;

	private float _age;

	private bool _dismissing;

	public static SVToaster ActiveToaster
	{
		get
		{
			_shown.RemoveAll(t => t == null);
			return _shown.Count > 0 ? _shown[_shown.Count - 1] : null;
		}
	}

	private void Awake()
	{
		_shown.Add(this);
	}

	private void Update()
	{
		if (Timeout <= 0f || _dismissing)
		{
			return;
		}
		_age += Time.deltaTime;
		if (_age >= Timeout)
		{
			Dismiss();
		}
	}

	public void Dismiss()
	{
		if (_dismissing)
		{
			return;
		}
		_dismissing = true;
		_shown.Remove(this);
		if (GlobalDismissBegin != null)
		{
			GlobalDismissBegin(this);
		}
		Destroy(gameObject);
	}

	public static void DismissAllToasters()
	{
		foreach (SVToaster toaster in _shown.ToArray())
		{
			if (toaster != null)
			{
				toaster.Dismiss();
			}
		}
	}

	private void OnDestroy()
	{
		_shown.Remove(this);
	}
}
