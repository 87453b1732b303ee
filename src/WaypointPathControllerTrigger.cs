/*
 * Runs a list of WaypointPathControllers one after another on a single target, each controller's
 * completion callback starting the next. _currentControllerIndex is -1 when idle and otherwise
 * marks the running entry; finishing or ending the list raises OnPathingComplete, and _loop
 * restarts it while the object stays active.
 */
using UnityEngine;
using System;

public class WaypointPathControllerTrigger : MonoBehaviour
{
	public static bool disableRenderingPaths = false;

	public GameObject _target;
	public WaypointPathController[] _pathControllers;

	private int _currentControllerIndex = -1;

	public bool _loop;
	public bool _drawGizmosExclusive;
	public bool _startOnEnable = true;
	
	public void Setup(GameObject target, Action completeCallback = null)
	{
		_target = target;
		if (completeCallback != null)
		{
			// Handlers accumulate: each Setup call with a callback adds another.
			OnPathingComplete += completeCallback;
		}
		
		_currentControllerIndex = -1;
	}

	public event Action OnPathingComplete;

	public void BeginPathing()
	{
		// A non-negative index means a run is in progress, so a second start is ignored.
		if (_pathControllers == null || _pathControllers.Length <= 0 || _target == null || _currentControllerIndex >= 0)
		{
			return;
		}

		PlayControllers();
	}
	
	public void EndPathing()
	{
		if (_pathControllers != null && _pathControllers.Length > 0 && _target != null && _currentControllerIndex >= 0)
		{
			SkipControllers(true);
		}
		
		// Raised even when nothing was running, for example from OnDisable after the list already
		// finished.
		if (OnPathingComplete != null)
		{
			OnPathingComplete();
		}
	}
	
	public bool IsPathing()
	{
		return (_currentControllerIndex > -1);
	}
	
	private void OnEnable()
	{
		if (_startOnEnable)
		{
			BeginPathing();
		}
	}

	private void OnDisable()
	{
		if (_startOnEnable)
		{
			EndPathing();
		}
	}

	private void PlayControllers()
	{
		_currentControllerIndex = 0;
		_pathControllers[_currentControllerIndex].StartObjectPathing(_target, PlayNextController);
	}

	private void PlayNextController()
	{
		PlayNextController(false);
	}
	
	private void PlayNextController(bool isEnd)
	{
		_currentControllerIndex++;

		// Past the end of the list: reset to idle, raise completion unless called from a skip,
		// then loop if still active and not called from a skip.
		if (_currentControllerIndex >= _pathControllers.Length)
		{
			_currentControllerIndex = -1;
			
			if (!isEnd)
			{
				EndPathing();
			}
			
			if (!isEnd && _loop && gameObject.activeSelf && gameObject.activeInHierarchy)
			{
				BeginPathing();
			}
			
			return;
		}
		// A null entry stops the chain here with the index left on it, so IsPathing stays true.
		if (_pathControllers[_currentControllerIndex] == null)
		{
			return;
		}
		
		_pathControllers[_currentControllerIndex].StartObjectPathing(_target, PlayNextController);
	}
	
	private void SkipControllers(bool isEnding)
	{
		while (_currentControllerIndex >= 0)
		{
			// Stops the running controller, which snaps the target to its last waypoint, then
			// advances with isEnd; each later controller is started and stopped at once until the
			// index wraps to -1.
			_pathControllers[_currentControllerIndex].StopObjectPathing();
			PlayNextController(isEnding);
		}
	}
}
