/*
 * Keeps the running action sequences and drives them from Update. Sequences can be added at any
 * time with StartSequence but stay idle until entities finish loading: Start subscribes to
 * SVEntityChunkManager.LoadAddedEntitiesComplete, and the first such event unsubscribes and, after
 * a 0.1 second delay, starts every queued sequence, sets actionsStarted and raises ActionsStarted.
 * From then on, new sequences start at once, each frame updates a snapshot of the list, and
 * completed sequences are dropped. Skip and auto modes are flags kept in PlayerPrefs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public sealed class SVActionManager : MonoBehaviour
{
	//-----------------------
	
	public event Action ActionsStarted;
	
	//-----------------------
	
	public static SVActionManager Instance;
	
	//-----------------------
	
	private List<SVActionSequence> _runningActionSequences = new List<SVActionSequence>();
	/// <summary>
	/// Stays false until StartActions runs; it gates Update and whether StartSequence starts a
	/// sequence at once.
	/// </summary>
	private bool                   actionsStarted;
	
	//-----------------------
	
	public const string kActionSkip = "action_skip";
	public const string kActionAuto = "action_auto";

	//-----------------------

	public SVActionManager()
	{
		if (GetType() == typeof(SVActionManager))
			Instance = this;
	}

	//-----------------------

	void RaiseActionsStarted()
	{
		if (ActionsStarted != null)
			ActionsStarted();		
	}

	public static bool IsSkipMode
	{
		// A missing key reads as 0, so both modes start off.
		get { return (PlayerPrefs.GetInt(SVActionManager.kActionSkip) == 1); }
		set
		{
			// Writes and saves only when the value actually changes.
			if (value != IsSkipMode)
			{
				PlayerPrefs.SetInt(SVActionManager.kActionSkip, value ? 1 : 0);
				PlayerPrefs.Save();
			}
		}
	}
	
	public static bool IsAutoMode
	{
		get { return (PlayerPrefs.GetInt(SVActionManager.kActionAuto) == 1); }
		set
		{
			if (value != IsAutoMode)
			{
				PlayerPrefs.SetInt(SVActionManager.kActionAuto, value ? 1 : 0);
				PlayerPrefs.Save();
			}
		}
	}

	//-----------------------
	// Instantiates the actions of the given ActionSequence and adds a new SVActionSequence to the list of running ActionSequences
	public SVActionSequence StartSequence(SVProtoAction[] actions)
	{
		if (actions == null || actions.Length == 0)
			return null;

		SVActionSequence sequence = new SVActionSequence(actions);
		// Before loading finishes the sequence is only queued; StartActions starts it later.
		if (actionsStarted == true)
			sequence.Start();

		_runningActionSequences.Add(sequence);
		return sequence;
	}

	// Forces all ActionSequences to complete and removes them
	public void RemoveAllSequences()
	{
		foreach (SVActionSequence sequence in _runningActionSequences)
		{
			// Each sequence is forced to finish, and RemoveCompletedSequences then drops those
			// that report complete.
			sequence.ForceComplete();
		}
		
		RemoveCompletedSequences();
	}

	public void RemoveSequence(SVActionSequence sequence)
	{
		// A sequence that is already complete is left for RemoveCompletedSequences to drop.
		if (sequence == null || sequence.IsComplete())
		{
			return;
		}

		sequence.ForceComplete();
		_runningActionSequences.Remove(sequence);
	}

	//-----------------------
	// Return true if the given action sequence is in the list of currently running action sequences.
	// Note that this does not actually check if the action has completed.
	public bool HasActiveSequence(SVActionSequence sequence)
	{
		foreach (SVActionSequence seq in _runningActionSequences)
		{
			if (seq == sequence)
				return true;
		}

		return false;
	}

	//-----------------------
	
	void OnDestroy()
	{
		Instance = null;
		SVEntityChunkManager.LoadAddedEntitiesComplete -= OnEntitiesLoaded;
	}

	void Start()
	{
		SVEntityChunkManager.LoadAddedEntitiesComplete += OnEntitiesLoaded;
	}
	
	void OnEntitiesLoaded()
	{
		// Unsubscribing here means only the first load event starts the actions.
		SVEntityChunkManager.LoadAddedEntitiesComplete -= OnEntitiesLoaded;
		StartCoroutine(StartActions());
	}
	
	IEnumerator StartActions()
	{
		yield return new WaitForSeconds(0.1f);
		
		for (int i = 0; i < _runningActionSequences.Count; i++)
			_runningActionSequences[i].Start();

		actionsStarted = true;
		RaiseActionsStarted();
		
		yield break;
	}
	
	//-----------------------
	
	void Update()
	{
		if (actionsStarted == false)
			return;
		
		// The snapshot lets a sequence's update add sequences, as Restart can through
		// StartSequence, without breaking this loop.
		SVActionSequence[] sequences = _runningActionSequences.ToArray();
		foreach (SVActionSequence sequence in sequences)
			sequence.Update();

		RemoveCompletedSequences();
	}

	void RemoveCompletedSequences()
	{
		// Walks backwards so RemoveAt does not skip the entry after a removed one.
		for(int i = _runningActionSequences.Count - 1; i >= 0; --i)
		{
			if(_runningActionSequences[i].IsComplete())
			{
				_runningActionSequences.RemoveAt(i);
			}
		}
	}

}
