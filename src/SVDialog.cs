using System;
using UnityEngine;

/// <summary>
/// The root of a dialog that SVUIManager opens and closes. It knows its scrim (the backdrop behind
/// it), tells when it has finished opening, runs CloseDelegate when it closes, and can move the
/// panel depths of content added into it.
/// </summary>
public class SVDialog : MonoBehaviour
{
	/// <summary>Raised each time a dialog has finished opening.</summary>
	public static event Action DialogFinishOpening;

	/// <summary>The name the dialog was opened under (its prefab's name).</summary>
	public string dialogIdentifier;

	public GameObject dialogScrim;

	public bool AnimateOnOpen = true;

	public bool AnimateOnClose = true;

	/// <summary>Run once when the dialog closes.</summary>
	public Action CloseDelegate;

	/// <summary>Raised when the dialog is dismissed by a tap on its scrim.</summary>
	public event Action DismissedOnTap;

	private bool _closed;

	public virtual void Awake()
	{
		if (string.IsNullOrEmpty(dialogIdentifier))
		{
			dialogIdentifier = name;
		}
	}

	/// <summary>SVUIManager calls this once the dialog is in place and set up.</summary>
	internal void FinishOpening()
	{
		if (DialogFinishOpening != null)
		{
			DialogFinishOpening();
		}
	}

	/// <summary>
	/// Closes this dialog through SVUIManager. With openQueued false the next queued dialog does
	/// not open on this close.
	/// </summary>
	public void CloseDialog(bool animate = true, bool openQueued = true)
	{
		SVUIManager.Instance.CloseDialog(gameObject, animate, openQueued);
	}

	/// <summary>A tap on the scrim: DismissedOnTap is raised, then the dialog closes.</summary>
	public void DismissByTap()
	{
		if (DismissedOnTap != null)
		{
			DismissedOnTap();
		}
		CloseDialog();
	}

	/// <summary>Runs CloseDelegate the first time only; SVUIManager calls it as the dialog goes.</summary>
	internal void NotifyClosed()
	{
		if (_closed)
		{
			return;
		}
		_closed = true;
		if (CloseDelegate != null)
		{
			CloseDelegate();
		}
	}

	/// <summary>Adds offset to the depth of every panel under content.</summary>
	public void AdjustAddedWidgetPanelDepthsByOffset(GameObject content, int offset)
	{
		foreach (UIPanel panel in content.GetComponentsInChildren<UIPanel>(true))
		{
			panel.depth += offset;
		}
	}

	/// <summary>Moves the panels under content in front of this dialog's other panels, keeping their order.</summary>
	public void AdjustAddedWidgetPanelDepthsToFront(GameObject content)
	{
		UIPanel[] added = content.GetComponentsInChildren<UIPanel>(true);
		if (added.Length == 0)
		{
			return;
		}
		int front = int.MinValue;
		foreach (UIPanel panel in GetComponentsInChildren<UIPanel>(true))
		{
			if (Array.IndexOf(added, panel) < 0)
			{
				front = Mathf.Max(front, panel.depth);
			}
		}
		if (front == int.MinValue)
		{
			return;
		}
		int lowest = int.MaxValue;
		foreach (UIPanel panel in added)
		{
			lowest = Mathf.Min(lowest, panel.depth);
		}
		AdjustAddedWidgetPanelDepthsByOffset(content, front + 1 - lowest);
	}

	protected virtual void OnDestroy()
	{
		NotifyClosed();
		if (SVUIManager.Instance != null)
		{
			SVUIManager.Instance.ForgetDialog(this);
		}
	}
}
