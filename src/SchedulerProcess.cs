/*
 * Wraps a callback for repeated or one-shot runs on a Scheduler: construction queues the first
 * run, and each run calls the action and requeues after the interval unless killed or one-shot.
 */
using System;
using UnityEngine;

public class SchedulerProcess
{
  private bool _onceOnly;
  private long _intervalMS;
  private Action<SchedulerProcess> _action;
  private Scheduler _scheduler;
  private Scheduler.ScheduledCallback _callback;
  private bool _running = true;

  public SchedulerProcess(long intervalMS, Action<SchedulerProcess> action, Scheduler scheduler, bool onceOnly = false)
    {
      _intervalMS = intervalMS;
      _action = action;
      _scheduler = scheduler;
      _callback = SchedulerCallback;
      _onceOnly = onceOnly;
      _scheduler.OneTimeCallbackRelative(_intervalMS, _callback);
    }

  private void SchedulerCallback()
  {
    if (!_running)
    {
      return;
    }

    _action(this);//Send off the event
    if (!_running || _onceOnly)
    {
      // Make timer dead to generational GC
      _action = null;
      _scheduler = null;
      _callback = null;

      return;
    }

    _scheduler.OneTimeCallbackRelative(_intervalMS, _callback);
  }

  /// <summary>
  /// Only sets a flag; the queued entry still fires later but returns without calling the action.
  /// </summary>
  public void Kill()
  {
    _running = false;
  }
}
