using System;
using UnityEngine;

/// <summary>
/// Shows one pick window at a time over a board object: a window around given content, or the
/// first-time note of an object (shown once; its flag is set when shown). Opening one closes the
/// window before it.
/// </summary>
public class PickWindowManager : MonoBehaviour
{
	public static PickWindowManager Instance { get; private set; }

	public PickWindow PickWindowPrefab;

	public PickWindow FirstTimePickWindowPrefab;

	private PickWindow _current;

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

	public bool IsPickWindowOpen()
	{
		return _current != null;
	}

	/// <summary>A window holding content over anchor, yOffset above it; null without a window prefab.</summary>
	public PickWindow Create(GameObject content, Transform anchor, float yOffset)
	{
		PickWindow window = Open(PickWindowPrefab, anchor, yOffset);
		if (window != null)
		{
			window.SetContent(content);
		}
		return window;
	}

	/// <summary>The first-time note of an object, with its title and description; its button runs action.</summary>
	public PickWindow CreateFirstTimePickWindow(Transform anchor, string title, string description, string flagName, Action action)
	{
		PickWindow window = Open(FirstTimePickWindowPrefab != null ? FirstTimePickWindowPrefab : PickWindowPrefab, anchor, 0f);
		if (window == null)
		{
			return null;
		}
		if (window.TitleLabel != null)
		{
			window.TitleLabel.text = title;
		}
		if (window.DescriptionLabel != null)
		{
			window.DescriptionLabel.text = description;
		}
		if (window.ActionButton != null)
		{
			window.ActionButton.OnActivateMethod = delegate
			{
				window.DismissAction();
				if (action != null)
				{
					action();
				}
			};
		}
		if (!string.IsNullOrEmpty(flagName))
		{
			InventoryHelper.SetFlag(flagName, 1);
		}
		return window;
	}

	/// <summary>Dismisses the open window (running its owners' clean-up).</summary>
	public void ShutdownPickWindow()
	{
		PickWindow window = _current;
		_current = null;
		if (window != null && window.DismissAction != null)
		{
			window.DismissAction();
		}
	}

	private PickWindow Open(PickWindow prefab, Transform anchor, float yOffset)
	{
		if (prefab == null || SVUIManager.Instance == null)
		{
			return null;
		}
		ShutdownPickWindow();
		GameObject go = SVUIManager.Instance.CreateUIElement(prefab.gameObject);
		SVUIFollowTarget follow = go.GetComponent<SVUIFollowTarget>();
		if (follow == null)
		{
			follow = go.AddComponent<SVUIFollowTarget>();
		}
		follow.Target = anchor;
		follow.UIOffsetY = yOffset;
		_current = go.GetComponent<PickWindow>();
		return _current;
	}
}
