/*
 * Polls the server for the last, current and next cruise ships and keeps one instance per slot,
 * merging later responses into those instances so references held elsewhere stay live. Initialize
 * subscribes PeriodicUpdate to a three-second tick. Each tick runs Refresh once the next update
 * time has passed and no request is in flight, and the callback schedules the next poll, with
 * growing delays after failures. Successful polls raise DAOUpdate, and the first also raises
 * DAOInitialized. The cruise getters filter by each ship's own timing and schedule an early poll
 * when client and server disagree.
 */
using System;

using UnityEngine;

using Wellezo.Core.Util;
using Wellezo.Zdk;

using Legacy.Wellezo.Zdk.ZLocalization;
using Legacy.Wellezo.Zdk.LambdaModel;

public class CruiseShipDAO : IDisposable
{
    public const string DAO_UPDATE_PERIOD_ID = "CruiseShip_DAO_Update_Period_Seconds";

    public bool Initialized { get; private set; }
    long _nextUpdateTimestamp = 0;
    bool _busy = false;
    int _failureDelayCount = 0;
    CruiseShip _lastCruise;
    CruiseShip _currentCruise;
    CruiseShip _nextCruise;

    /// <summary>
    /// Retry delays in seconds, one per consecutive failure, holding at the last entry: failures 1
    /// to 4 wait 5, failures 5 to 8 wait 10, failures 9 and 10 wait 20, and every later one waits
    /// 45.
    /// </summary>
    int[] _failureCooldowns = new int[] { 5, 5, 5, 5, 10, 10, 10, 10, 20, 20, 45 };
    /// <summary>
    /// Success interval, replaced in Initialize by the DAO_UPDATE_PERIOD_ID setting when present.
    /// </summary>
    int _refreshPeriodSeconds = 300;

    public static event System.Action DAOUpdate = null;
    public void RaiseDAOUpdate()
    {
        if (DAOUpdate != null)
            DAOUpdate();
    }

    public static event System.Action DAOInitialized = null;
    public void RaiseDAOInitialized()
    {
        if (DAOInitialized != null)
            DAOInitialized();
    }

    public Friend Me
    {
        get { return SocialManager.Instance.PlayerAsFriend; }
    }

    bool ShouldCheckServer
    {
        // A zero timestamp, as set by ForceRefresh, makes this true at once.
        get { return NetStatus.ServerTime >= _nextUpdateTimestamp; }
    }

    public CruiseShip LastCruise
    {
        get 
        {
            // Every read while this condition holds zeroes the refresh timestamp, so the next
            // periodic tick polls the server; the stale _lastCruise is returned in the meantime.
            if (_currentCruise != null && _currentCruise.HasEnded())
            {
                //Transition timigns on client and server may not be instant, so to reduce poor user experience,
                //if the excursion has actually ended locally, but the server still thinks it's the last one,
                //then return the null server cruise JUST one time.
                ForceRefresh(false);
                return _lastCruise;
            }
            if (_lastCruise != null)
                return _lastCruise;
            return null;
        }
    }
    
    public CruiseShip CurrentCruise
    {
        get 
        {
            // In this branch _currentCruise is returned without an IsActive check, which is why
            // AnyCruiseActive still checks it.
            if (_nextCruise != null && _nextCruise.IsActive())
            {
                //Transition timigns on client and server may not be instant, so to reduce poor user experience,
                //if this cruise is actually the new client cruise, but the server still thinks it's the 
                //old one, then return the old one JUST one time.
                ForceRefresh(false);
                return _currentCruise;
            }
            if (_currentCruise != null && _currentCruise.IsActive())
                return _currentCruise;
            return null;
        }
    }
    
    public CruiseShip NextCruise
    {
        get
        {
            if (_nextCruise != null && _nextCruise.IsNotYetActive())
                return _nextCruise;
            return null;
        }
    }

    public string CurrentCruiseID
    {
        get
        {
            if (CurrentCruise != null)
                return CurrentCruise.Id;
            return string.Empty;
        }
    }
    
    public bool AnyCruiseActive
    {
        get
        {
            if (CurrentCruise != null)
                return CurrentCruise.IsActive();
            return false;
        }
    }

    public long CurrentCruiseEndTimestamp
    {
        get
        {
            if (CurrentCruise != null)
                return CurrentCruise.EndTimestamp;
            return 0;
        }
    }
    
    public long CurrentCruiseStartTimestamp
    {
        get
        {
            if (CurrentCruise != null)
                return CurrentCruise.StartTimestamp;
            return 0;
        }
    }

    public CruiseShipDAO()
    {
    }

    /// <summary>
    /// On success each slot is updated the same way: an empty slot adopts the response's ship, a
    /// null in the response clears the slot, and otherwise the response is merged into the held
    /// ship with Load.
    /// </summary>
    void GetServerData(System.Action<bool> callback = null)
    {
        LambdaService.CruiseShip.GetCruiseStatus((response) => {

            bool result = false;
            if (response != null && response.Result == LambdaService.Result.Success
                && response.ResponseContainer != null && response.ResponseContainer.Data != null)
            {
                Initialized = true;
                if (_currentCruise == null)
                {
                    _currentCruise = response.ResponseContainer.Data.CurrentCruise;
                }
                else if (response.ResponseContainer.Data.CurrentCruise == null)
                {
                    _currentCruise = null;
                }
                else
                {
                    //We're already tracking a cruise, merge.
                    _currentCruise.Load(response.ResponseContainer.Data.CurrentCruise);
                }

                if (_nextCruise == null)
                {
                    _nextCruise = response.ResponseContainer.Data.NextCruise;
                    // The reminder is replaced only when a new next cruise is adopted, not on
                    // merges, and is scheduled at that cruise's StartTimestamp.
                    LocalNotificationManager.Instance.RemoveLocalNotification("cruise_ship_next_cruise");
                    if (_nextCruise != null)
                    {
                        string loc = string.Empty;
                        // A theme-specific text is used when it exists, and the generic one
                        // otherwise.
                        if (ZLoc.Exists("App", "CruiseShip_NextCruiseStarted_" + _nextCruise.ThemeId))
                        {
                            loc = ZLoc.T("App", "CruiseShip_NextCruiseStarted_" + _nextCruise.ThemeId);
                        }
                        else
                        {
                            loc = ZLoc.T("App", "CruiseShip_NextCruiseStarted");
                        }

                        LocalNotif notif = new LocalNotif("cruise_ship_next_cruise", 
                            2, 
                            loc, 
                            _nextCruise.StartTimestamp, 
                            "reminder_feature",
                            "cruise_ship_next_cruise",
                            null,
                            null,
                            null);
                        LocalNotificationManager.Instance.SetLocalNotification(notif);
                    }
                }
                else if (response.ResponseContainer.Data.NextCruise == null)
                {
                    _nextCruise = null;
                }
                else
                {
                    //We're already tracking a cruise, merge.
                    _nextCruise.Load(response.ResponseContainer.Data.NextCruise);
                }

                if (_lastCruise == null)
                {
                    _lastCruise = response.ResponseContainer.Data.LastCruise;
                }
                else if (response.ResponseContainer.Data.LastCruise == null)
                {
                    _lastCruise = null;
                }
                else
                {
                    //We're already tracking a cruise, merge.
                    _lastCruise.Load(response.ResponseContainer.Data.LastCruise);
                }

                result = true;
                
                // DAOInitialized fires on the first success and again after ForceRefresh(true)
                // resets _initialCall.
                if (_initialCall)
                {
                    _initialCall = false;
                    RaiseDAOInitialized();
                }
                RaiseDAOUpdate();
            }
            else if (response != null && response.ResponseContainer != null && 
                response.ResponseContainer.ErrorData.Code == LambdaErrorCode.CRUISESHIPS_NOT_FINALIZED)
            {
                // Pending cruises must be finalized first. On success the whole fetch is retried
                // with the same callback, so _busy stays set until that retry finishes; a failed
                // finalize reports false.
                LambdaService.CruiseShip.Finalize(response.ResponseContainer.ErrorData.Detail, (finalizeResponse) => 
                {
                    if (finalizeResponse.Result == LambdaService.Result.Success)
                    {
                        GetServerData(callback);
                    }
                    else
                    {
                        if (callback != null)
                            callback(false);
                    }
                });
                return;
            }
            
            // Other failures report false, which schedules a retry delay.
            if (callback != null)
                callback(result);
        });
    }

    public void Initialize()
    {
        _refreshPeriodSeconds = SVProtoDatabase.GetSettingOrDefault<int>(DAO_UPDATE_PERIOD_ID, _refreshPeriodSeconds);
        // Periodic checks start here, and an immediate fetch follows.
        SVEngineNotifications.PeriodicUpdate3sec += PeriodicUpdate;
        Refresh();
    }

    public void PeriodicUpdate()
    {
        long now = NetStatus.ServerTime;
        // Skips while server time is unknown (-1), while connectivity is down, or while a fetch is
        // still running.
        if (now == -1 || !SocialManager.FastConnectivityCheck())
            return;
        if (_busy)
            return;

        if (ShouldCheckServer)
        {
            Refresh();
        }
    }

    void SetNextRefreshTimestamp(bool wasSuccess)
    {
        long now = NetStatus.ServerTime;
        // The local clock stands in when server time is unknown.
        if (now == -1)
            now = SVTime.CurrentUnix();
        if (wasSuccess)
        {
            // With now at 1000 and the default 300, the next poll is at 1300; a success also
            // restarts the failure sequence.
            _nextUpdateTimestamp = now + _refreshPeriodSeconds;
            _failureDelayCount = 0;
        }
        else
        {
            // The index is read and then advanced, and is clamped so that the last delay repeats.
            _nextUpdateTimestamp = now + _failureCooldowns[_failureDelayCount++];
            if (_failureDelayCount >= _failureCooldowns.Length)
                _failureDelayCount = _failureCooldowns.Length - 1;
        }
    }

    void Refresh()
    {
        // With the feature disabled nothing is fetched and the timestamp stays unchanged, so every
        // tick checks again.
        if (!CruiseShipManager.IsFeatureEnabled())
            return;
        
        // Set before the request so that ticks don't start a second fetch; cleared only in the
        // callback.
        _busy = true;
        GetServerData(
            (success) => 
            {
                _busy = false;
                SetNextRefreshTimestamp(success);
            });
    }

    bool _initialCall = true;
    
    public void ForceRefresh(bool resetInitialized = false)
    {
        // Does not fetch by itself; the next periodic tick polls once no fetch is running.
        _nextUpdateTimestamp = 0;
        if (resetInitialized)
        {
            Initialized = false;
            _initialCall = true;
        }
    }

    public void Reset()
    {
        // The next successful fetch adopts fresh instances from the response instead of merging.
        _lastCruise = null;
        _currentCruise = null;
        _nextCruise = null;
    }

    ~CruiseShipDAO()
    {
        Dispose();
    }

    /// <summary>
    /// Only the tick subscription is released; the cruise ships and their leaderboards are left as
    /// they are.
    /// </summary>
    public void Dispose()
    {
        SVEngineNotifications.PeriodicUpdate3sec -= PeriodicUpdate;
    }
}
