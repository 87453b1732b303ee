/*
 * Singleton MonoBehaviour owning two schedulers, one on local milliseconds and one on server time,
 * and advancing both in Update; static helpers queue callbacks at absolute timestamps.
 */
using System;
using System.Collections;
using UnityEngine.Serialization;

using UnityEngine;

public class SchedulerManager : MonoBehaviour

{
  Scheduler _scheduler = null;
  Scheduler _serverScheduler = null;

  private long _initTimeMS;

  //Singleton
  private static SchedulerManager _instance;

  public static SchedulerManager Instance
  {
    get { return _instance; }
  }

  public void Awake()
  {
    // Only the first instance registers a startup initializer and creates the schedulers.
    if (_instance == null)
    {
      SVStartupManager.AddInitializer(new SVInitializerCoroutine(StartupInitializer), GetDependencies());
      _scheduler = new Scheduler(UnixTimeMS);
      _serverScheduler = new Scheduler(ServerUnixTimeSeconds);
      _instance = this;
      _initTimeMS = SVTime.CurrentUnixMS();
    }
  }

  public Scheduler Scheduler()
  {
    return _scheduler;
  }

  public Scheduler ServerScheduler()
  {
    return _serverScheduler;
  }

  void Update()
  {
    _scheduler.RunCallbacks();
    _serverScheduler.RunCallbacks();
  }

  public  long UnixTimeMS()
  {
    return SVTime.CurrentUnixMS();
  }

  public long ServerUnixTimeSeconds()
  {
    return NetStatus.ServerTime;
  }

  /// <summary>
  /// The local scheduler runs in milliseconds, so seconds are multiplied by 1000, e.g. 120 becomes
  /// 120000; past times are clamped to now and run on the next Update. Returns false when there is
  /// no instance.
  /// </summary>
  public static bool ScheduleWithLocalTimestamp(long timestampSeconds, Scheduler.ScheduledCallback callback)
  {
    if (SchedulerManager.Instance != null && SchedulerManager.Instance.Scheduler() != null)
    {
      SchedulerManager.Instance.Scheduler().OneTimeCallbackAbsolute(timestampSeconds * 1000, callback);
      return true;
    }
    return false;
  }

  /// <summary>
  /// The timestamp is passed unscaled because ServerUnixTimeSeconds is the server scheduler's
  /// clock; a server time of -1 means it is not known yet, so nothing is queued.
  /// </summary>
  public static bool ScheduleWithServerTimestamp(long timestampSeconds, Scheduler.ScheduledCallback callback)
  {
    if (NetStatus.ServerTime == -1)
    {
      return false;
    }

    if (SchedulerManager.Instance != null && SchedulerManager.Instance.Scheduler() != null)
    {
      SchedulerManager.Instance.ServerScheduler().OneTimeCallbackAbsolute(timestampSeconds, callback);
      return true;
    }

    return false;
  }

  public Type[] GetDependencies()
  {
    return new Type[]{};
  }

  public IEnumerator StartupInitializer()
  {
    yield break;
  }
}
