/*
 * Runs an ordered list of action controllers built from SVProtoAction data, in stages separated by
 * blocking actions. StartNextActions starts actions from a given position up to and including the
 * next blocking one; UpdateInternal updates every started, unfinished action and, once the last
 * started one completes, starts the next stage. The sequence counts as complete when every
 * controller reports complete, and OnComplete fires on each Update while that holds, as well as on
 * ForceComplete. Data entries whose actionType names no controller type are dropped.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SVActionSequence
{

	//-----------------------
	
	public event Action<SVActionSequence> OnComplete;

	//-----------------------
	
	private SVProtoAction[]                     _datas;
	private List<SVProtoActionController>       _actions;
	
	private int                                 _index;

	//-----------------------
	
	public SVActionSequence(SVProtoAction[] datas)
	{
		_datas = datas;
		_actions = new List<SVProtoActionController>();

		for (int i = 0; i < _datas.Length; ++i)
		{
			SVProtoActionController action = CreateActionController(_datas[i]);
			if (action != null)
			{
				action.Sequence = this;
				_actions.Add(action);
			}
		}
	}

	public IEnumerable<SVProtoActionController> actions
	{
		get
		{
			return _actions;
		}
	}

	/// <summary>
	/// Found once on first use and shared by all sequences.
	/// </summary>
	private static Type[] _actionTypes;

	public static SVProtoActionController CreateActionController(SVProtoAction data)
	{
		SVProtoActionController action = null;
		if (_actionTypes == null)
		{
			_actionTypes = ProtoActionHelper.GetActionTypes();
		}
		foreach (var type in _actionTypes)
		{
			// Matches on the simple class name, taking the first match; with no match the result
			// is null, and a matching type needs a constructor taking SVProtoAction.
			if (data.actionType == type.Name)
			{
				action = (SVProtoActionController)Activator.CreateInstance( type, new System.Object[] { data } );
				break;
			}
		}
		return action;
	}

	//-----------------------
	
	public void Start()
	{
		//Skip if user selects skip
		if (SVActionManager.IsSkipMode)
		{
			// In skip mode every action is finished at once instead of run.
			ForceComplete();
			return;
		}
		else
		{
			StartNextActions(0);
		}

	}
	
		
	public SVActionSequence Restart()
	{
		for (int i = 0; i < _actions.Count; ++i)
		{
			_actions[i].Restart ();
		}
		
		SVActionManager actionManager = SVActionManager.Instance;
		if ((actionManager != null) && (!actionManager.HasActiveSequence(this)))
		{
			// When the manager no longer holds this sequence, a new one built from the same data
			// is returned in place of this one.
			return actionManager.StartSequence(_datas);
		}
		else
		{
			StartNextActions(0);
		}
		return this;
	}


	//-----------------------

	public void Update()
	{
		UpdateInternal();
	}
	
	//-----------------------
	
	protected void UpdateInternal()
	{
		// _index is one past the last blocking action started, or the action count when none of the
		// remaining actions blocks; actions beyond it have not begun.
		for (int i = 0; i < _index; ++i)
		{
			if (i >= _actions.Count)
				break;
			
			if (_actions[i].IsComplete () == false)
			{
				_actions[i].Update ();
			}
			else
			{
				if (i == (_index - 1)) // Only start next actions if current action is last in list
					StartNextActions(_index);
			}
		}
		
		if (IsComplete() && (OnComplete != null))
			OnComplete(this);
		
	}

	protected void StartNextActions(int start)
	{
		if (start >= _actions.Count)
			return;

		int i = 0;
		for (i = start; i < _actions.Count; ++i)
		{
			SVProtoActionController action = _actions[i];
			if (action.HasStarted == false)
			{
				action.Start();
				// Example: for [A non-blocking, B blocking, C blocking], a call with 0 starts A
				// and B and sets _index to 2; when B completes, a call with 2 starts C and sets
				// _index to 3.
				action.HasStarted = true;
			}

			// If no remaining action is blocking, every action starts in one pass and _index
			// covers them all.
			if (action.Blocking)
			{
				_index = i + 1;
				break;				
			}
		}
		// Reached when no remaining action blocks, so every action has been started.
		if (i >= _actions.Count)
			_index = _actions.Count;
		return;
	}

	//-----------------------

	public bool IsComplete()
	{
		for (int i = 0; i < _actions.Count; ++i)
		{
			if (_actions[i].IsComplete() == false)
				return false;
		}

		return true;
	}

	//-----------------------

	public void ForceComplete()
	{
		for (int i = 0; i < _actions.Count; ++i)
		{
			SVProtoActionController action = _actions[i];
			// Only unfinished actions are forced, leaving finished ones as they are.
			if (action.IsComplete() == false)
				action.ForceComplete();
		}
	
		if (OnComplete != null)
			OnComplete(this);
	}

}
