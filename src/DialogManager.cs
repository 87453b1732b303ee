/*
 * Queues actions that open dialogs and, in Update, runs at most one per frame, only while the UI
 * manager exists and reports no open dialog; Instance points at the live component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs queued dialog openings one at a time, each once no dialog is open.
/// </summary>
public class DialogManager : MonoBehaviour
{
	public static DialogManager Instance { get; private set; }

	private readonly Queue<Action> _queued = new Queue<Action>();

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

	public void Add(Action openDialog)
	{
		_queued.Enqueue(openDialog);
	}

	public bool AnyQueuedDialogs()
	{
		return _queued.Count > 0;
	}

	public GameObject OpenDialog(SVDialog prefab)
	{
		return SVUIManager.Instance.OpenDialog(prefab);
	}

	private void Update()
	{
		if (_queued.Count > 0 && SVUIManager.Instance != null && !SVUIManager.Instance.AnyOpenDialogs())
		{
			Action openDialog = _queued.Dequeue();
			// A null action is still dequeued, so it is dropped without stalling the queue.
			if (openDialog != null)
			{
				openDialog();
			}
		}
	}
}
