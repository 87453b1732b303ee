using System;

// This class is primarily used as a replacement for Coroutines on Zynga
// Callbacks will run this milliseconds after they are scheduled
// The underlying data structure is a min-b-heap (where the lowest runtime is in the front of the array)
// Callbacks that take longer than a frame to start execution (e.g. there are more callbacks queued than MAX_CALLBACKS_PER_FRAME in one frame)
// Will stay in the scheduler's queue until they can be executed.

public class Scheduler 
{
  // Safeguard: Most OS schedulers are limited to around 20 - 60 FPS. MAX_CALLBACKS_PER_FRAME shouldn't have any effect beyond 20 FPS
  const int MAX_CALLBACKS_PER_FRAME = 10;
  // If we can achieve 1000 FPS in the future We can use OneTimeCallbackRelative(Scheduler.ONCE_PER_FRAME_TIME, callback) to make sure a callback executes every frame
  public const float ONCE_PER_FRAME_TIME = 0.001f;
  /// <summary>
  /// Min-heap keyed by run time, so the earliest callback is always on top.
  /// </summary>
  BHeap<ScheduledCallback> _events;
  int _numFramesClogged;
  Func<long> _timeDelegate;
  int _framesCloggedErrorThreshold = 5;
  
  public Scheduler(Func<long> timeDelegate)
  {
    if (timeDelegate == null)
      throw new ArgumentNullException("timeDelegate", "Time Delegate can never be null! Otherwise why the hell are you creating a scheduler??");
    _timeDelegate = timeDelegate;
    // The heap never grows, so more than 2048 pending callbacks overflow it.
    _events = new BHeap<ScheduledCallback>(2048);
    // The setting is reread whenever experiment overrides change, so the threshold can be tuned at
    // runtime.
    _framesCloggedErrorThreshold = (int)SVProtoDatabase.GetSetting("SchedulerFramesCloggedErrorThreshold");
    SVExperimentManagerBase.OnNewExperimentOverrides += new Action(this.EosManager_OnNewExperimentOverrides);
  }
  
  // Offers a single methods for scripts to query the current time. 
  // For testing, replace the delegate with a delegate that returns fake times thereby allowing your tests to run in however many milliseconds necessary.
  public long Time { get { return _timeDelegate(); } }

  void EosManager_OnNewExperimentOverrides()
  {
    _framesCloggedErrorThreshold = (int)SVProtoDatabase.GetSetting("SchedulerFramesCloggedErrorThreshold");
  }

  public SchedulerProcess CancellableOneTimeCallbackRelative(long timeFromNowMS, Action<SchedulerProcess> processFunction)
  {
    return new SchedulerProcess(timeFromNowMS, processFunction, this, true);
  }

  //  OneTimeCallbackRelative will execute the callback in approximately timeFromNow milliseconds. 
  //  Relative means that the current time of the scheduler when this method is called is added to the timeFromNowMS  
  public void OneTimeCallbackRelative(long timeFromNowMS, ScheduledCallback callback)
  {
    // A negative delay is clamped so the callback runs no earlier than now.
    if (timeFromNowMS < 0)
      timeFromNowMS = 0;
    _events.Push(Time + timeFromNowMS, callback);
  }

  //  OneTimeCallbackAbsolute will execute the callback in approximately timeFromNow milliseconds. 
  //  Absolute means that the current time of the scheduler when this method is called is NOT added to the timeFromNowMS   
  public void OneTimeCallbackAbsolute(long futureTimeMS, ScheduledCallback callback)
  {
    // A past time is raised to now, so an overdue callback runs on the next RunCallbacks call
    // rather than keeping an older key.
    if (futureTimeMS < Time)
      futureTimeMS = Time;
    _events.Push(futureTimeMS, callback);
  }
  
  public SchedulerProcess RepeatedCallback(long intervalMS, Action<SchedulerProcess> processFunction)
  {
    return new SchedulerProcess(intervalMS, processFunction, this);
  } 

//  Each game frame this function should be executed so events are fired in a timely fashion. SchedulerManager does this.
//  If there are too many events scheduled such that this function is causing frame times spikes, MAX_CALLBACKS_PER_FRAME should be lower.
//  The other potential fix is to unroll the for loop in bheap. However, this still presumes the underlying OS can deliver more than 60 FPS.
  public void RunCallbacks()
  {
    // Don't kill the framerate if a lot of timers fire at once
    for (int i = 0; _events.Count > 0 && _events.TopPriority() <= Time && i < MAX_CALLBACKS_PER_FRAME; i++)
      _events.Pop()();

    // If due callbacks are still waiting after the cap, the frame counts as clogged. It is logged
    // once the count reaches the threshold, and the counter resets on the first frame that drains.
    if (_events.Count > 0 && _events.TopPriority() <= Time)
    {
      _numFramesClogged++;
      if (_numFramesClogged >= _framesCloggedErrorThreshold)
      {
        SVDebugLog.SplunkLog("Scheduler.RunCallbacks has starved for " + _numFramesClogged + " frames!", string.Empty, string.Empty, false);
      }
    }
    else if ( _numFramesClogged > 0) 
      _numFramesClogged = 0;
  }

  // Callbacks that will be fired eventually with the Scheduler
  public delegate void ScheduledCallback(); 
}

// Usage notes: Bind the SchedulerManager via the editor so that the scheduler singleton can be access via SchedulerManager.Scheduler()
// Class can also be used without the SchedulerManager if the application doesn't adhere to the MonoBehavior lifecycle, like in some UI flows.
