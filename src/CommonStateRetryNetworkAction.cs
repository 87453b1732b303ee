/*
 * Retries a network action while the state is active: entering resets the backoff and tries at
 * once, then each three-second tick retries unless a call is pending or the backoff time has not
 * yet passed.
 */
using System;
using Solid.State;
using UnityEngine;

public abstract class CommonStateRetryNetworkAction<T> : CommonStateBase<T> where T : class
{
  bool _isActive;
  long _timeOfNextAttempt;
  int[] _failureDelays;
  protected int _failureDelayCount;

  protected abstract void ExecuteNetworkAction(Action failureCallback);

  protected virtual int[] GetFailureDelays()
  {
    return new int[] { 
      5, 
      5, 
      5, 
      5, 
      10, 
      10, 
      10, 
      10, 
      20, 
      20, 
      45
    };
  }

  protected override void DoEntering()
  {
    _isActive = false;
    _timeOfNextAttempt = 0;
    _failureDelayCount = 0;

    _failureDelays = GetFailureDelays();

    AttemptNetworkAction();

    SVGameNotifications.PeriodicUpdate3Sec += AttemptNetworkAction;
  }

  protected override void DoExiting()
  {
    SVGameNotifications.PeriodicUpdate3Sec -= AttemptNetworkAction;
  }

  void AttemptNetworkAction()
  {
    // _isActive is only cleared by FailureCallback, so once an attempt does not fail, no further
    // attempt runs in this state.
    if (_isActive || _timeOfNextAttempt > SVTime.CurrentUnix())
      return;

    _isActive = true;
    ExecuteNetworkAction(FailureCallback);
  }

  /// <summary>
  /// The first failure reads index 1, so successive waits are 5,5,5,10,10,10,10,20,20 and then 45
  /// from the tenth failure on, in SVTime.CurrentUnix units.
  /// </summary>
  protected virtual void FailureCallback()
  {
    _isActive = false;
    int delayInd = Mathf.Min(_failureDelayCount + 1, _failureDelays.Length - 1 );
    _timeOfNextAttempt = SVTime.CurrentUnix() + _failureDelays[delayInd];
    _failureDelayCount++;
  }
}
