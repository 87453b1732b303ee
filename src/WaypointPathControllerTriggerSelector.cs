/*
 * Chooses one of several WaypointPathControllerTriggers and starts it: the suggestion comes from
 * an explicit index or the last filled orderboard recipient, otherwise a random pick, with the
 * first trigger as fallback. Awake subscribes to every trigger so any of them finishing runs
 * OnComplete, and Setup hands the target to all triggers.
 */
using System;
using System.Linq;
using UnityEngine;

public class WaypointPathControllerTriggerSelector : MonoBehaviour
{
	public WaypointPathControllerTrigger[] _pathTriggers;
	public bool _startOnEnable = true;

	public bool _useOrderRecipients = true;
	private const int NO_PATH_SUGGESTION = -1;
	private int _suggestedPathIndex = NO_PATH_SUGGESTION;

    private GameObject _target;
    public System.Action OnStart;
    public System.Action OnComplete;
    private WaypointPathControllerTrigger _currentPath;

    void Awake()
    {
        ReassignTarget();

        foreach (var path in _pathTriggers)
        {
            if (path != null)
            {
                path.OnPathingComplete += this.OnPathingComplete;
            }
        }
    }

	private void OnEnable() 
	{
		if (_startOnEnable)
		{	
			StartPath();
		}
	}
	
	private void OnDisable() 
	{	
		// Ending the current trigger raises its OnPathingComplete, which reaches OnComplete
		// through the Awake subscription.
		if (_startOnEnable && null != _currentPath)
		{
			_currentPath.EndPathing();
		}
	}

    public void Setup(GameObject target)
    {
        _target = target;
        ReassignTarget();
    }

    public void Setup(Action completeCallback)
    {
        OnComplete = completeCallback;
    }

    public void Setup(GameObject target, Action completeCallback)
    {
        _target = target;
        OnComplete = completeCallback;
        ReassignTarget();
    }

    void ReassignTarget()
    {
        if (_target != null)
        {
            foreach (var path in _pathTriggers)
            {
                if (null != path)
                {
                    // Setup without a callback keeps the Awake subscription and resets the trigger
                    // to idle.
                    path.Setup(_target);
                }
            }
        }
    }

	public void StartPath(int suggestedIndex)
	{
		// Indices at or past the end are ignored; a negative one is kept and then replaced by a
		// random pick.
		if (_pathTriggers.Length > suggestedIndex)
		{
			_suggestedPathIndex = suggestedIndex;
		}
		
		StartPath();
	}
	
    public void StartPath()
    {
        if (_pathTriggers.Length == 0)
        {
            return;
        }
		
		// A last filled recipient overrides any suggestion given to StartPath(int).
		if (_useOrderRecipients)
		{
			var board = OrderboardManager.Instance.GetOrderboard("Default_Orderboard_01") as Orderboard;
			if (board != null)
			{
				var recipient = board.LastOrderFilledRecipient;
				if( recipient != null )
				{
					_suggestedPathIndex = recipient.pathIndex;
				}
			}
		}
		
		//we don't have a suggestion, let's get some random
		if (_suggestedPathIndex < 0 )
		{
			// Integer Random.Range excludes the upper bound, giving 0 to Length - 1.
			_suggestedPathIndex = UnityEngine.Random.Range( 0, _pathTriggers.Length );
		}
		
		//if the suggestion doesn't work just try and play the first one, it's better than nothing.
		if( !StartSuggestedPath() )
		{
			_currentPath = _pathTriggers[0];
			if( _currentPath != null )
			{
				_currentPath.BeginPathing();
			}
		}
	}
    
	public bool StartSuggestedPath()
	{
		if( _suggestedPathIndex != NO_PATH_SUGGESTION &&
			_pathTriggers.Count() > 0 &&
			_pathTriggers.Length > _suggestedPathIndex)
		{
			_currentPath = _pathTriggers[_suggestedPathIndex];
			// The suggestion is used once and cleared; an out-of-range one is left in place for
			// the next call.
			_suggestedPathIndex = NO_PATH_SUGGESTION;
			if( _currentPath != null )
			{
				_currentPath.BeginPathing();
				return true;
			}
		}
		
		return false;
	}

    void OnPathingComplete()
    {
        if (OnComplete != null)
        {
            OnComplete();
        }
    }
}
