using System;
using Wellezo.Core.Util;

public class TimestampTimer
{
  protected long _timestamp;
  protected SchedulerProcess _schedulerProcess;
  protected Action<TimestampTimer> _callback;
  
  /// <summary>
  /// This sentinel means the timer never ends, and IsActive stays true without a scheduled process.
  /// </summary>
  public const long NO_END_TIMESTAMP = long.MaxValue;

  public long GetTimestamp()
  {
    return _timestamp;
  }

  public SchedulerProcess GetSchedulerProcess()
  {
    return _schedulerProcess;
  }

  public bool IsActive()
  {
    if (_timestamp == NO_END_TIMESTAMP)
      return true;

    return (_schedulerProcess != null);
  }

  public void SetCallback( Action<TimestampTimer> newCallback )
  {
    _callback = newCallback;
  }

  public void SetTimestamp(long newTimestamp)
  {
    // Setting the same timestamp again is a no-op, so it neither restarts the timer nor fires the
    // callback.
    if (_timestamp != newTimestamp) 
    {
      // Update to the new timestamp
      _timestamp = newTimestamp;

      // Kill the previous timer
      if (_schedulerProcess != null) 
      {
        _schedulerProcess.Kill();
        _schedulerProcess = null;
      }

      if (_timestamp != NO_END_TIMESTAMP)
      {
        Scheduler scheduler = SchedulerManager.Instance.Scheduler();

        // Schedule the new timer
        float secondsRemaining = SVTime.SecondsUntil (_timestamp);

        // Make sure we have time left
        if (secondsRemaining > 0)
        {
          // Start a new timer
          _schedulerProcess = scheduler.CancellableOneTimeCallbackRelative( (long)(secondsRemaining * 1000), OnTimerEnd );
        }
        else
        {
          // Run the completion function immediately
          OnTimerEnd(null);
        }
      }
    }
  }

  /// <summary>
  /// Clearing the process first makes IsActive false before the callback runs, so the callback may
  /// set a new timestamp.
  /// </summary>
  public void OnTimerEnd( SchedulerProcess schedulerProcess )
  {
    // Mark the timer as complete
    if (_schedulerProcess != null) 
    {
      _schedulerProcess.Kill();
      _schedulerProcess = null;
    }

    if (_callback != null)
      _callback(this);
  }
}
