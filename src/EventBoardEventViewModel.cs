/*
 * Serves as the view model for an event-board event card, shown either as its own SVDialog or as a
 * card inside MotdMainDialog. Start initializes once from the manager's current event and marks
 * the current message, and near the pool's end the reminder message, as seen. It then subscribes
 * to the manager's pool-change event, and OnDestroy unsubscribes. Initialize builds one milestone
 * status model per milestone and caches the current and queued pools, and the bound properties
 * read event data, localized text and timers from that state. When a new pool arrives, the card
 * either closes and reopens the board dialog or asks the host dialog to rebuild its cards.
 */
using UnityEngine;
using Legacy.Wellezo.Zdk.ZLocalization;



public class EventBoardEventViewModel : ViewModelBase,
    IMotdData
{

    public delegate void NewCurrentPoolHandler(EventBoardEventPool currentEventPool, EventBoardEventPool lastEventPool);
    /// <summary>
    /// This static event is raised through RaiseNewCurrentPool. Instances of this class listen to
    /// EventBoardManager's event of the same name, not to this one.
    /// </summary>
    public static event NewCurrentPoolHandler NewCurrentPool;

    /// <summary>
    /// Initialize accepts exactly one model, which must be either an EventBoardEvent or null.
    /// </summary>
    private const int REQUIRED_ARGUMENT_COUNT = 1;

    protected EventBoardEvent _eventBoardEvent;
    protected EventBoardEvent _nextBoardEvent;
    protected EventBoardEventPool _eventBoardEventPool;
    protected EventBoardEventPool _nextBoardEventPool;
    protected EventBoardEventMilestoneStatusModel[] _milestoneStatusModels;

    public ProtoMotd MotdData { get; set; }
    public MotdMainDialog MotdMainDialog { get; set; }

    public EventBoardEvent EventBoardEvent { get { return _eventBoardEvent; } protected set { _eventBoardEvent = value; } }
    public EventBoardEvent NextBoardEvent { get { return _nextBoardEvent; } protected set { _nextBoardEvent = value; } }
    public EventBoardEventPool EventBoardEventPool { get { return _eventBoardEventPool; } protected set { _eventBoardEventPool = value; } }
    public EventBoardEventPool NextBoardEventPool { get { return _nextBoardEventPool; } protected set { _nextBoardEventPool = value; } }

    //Player cannot complete the event and get rewards due sec issues.
    public bool UnqualifiedForEvent { get; set; }

    public static void RaiseNewCurrentPool(EventBoardEventPool currentEventPool, EventBoardEventPool lastEventPool)
    {
        if (NewCurrentPool != null)
        {
            NewCurrentPool(currentEventPool, lastEventPool);
        }
    }

    public void Start()
    {
        // The guard keeps a view model that was already initialized, for example by a parent, from
        // being reset to the manager's current event.
        if (IsInitialized == false)
        {
            Initialize(null, EventBoardManager.Instance.CurrentEvent);
            EventBoardManager.SawCurrentMOTD = true;
            // The setting is compared with the seconds left before the pool stops. For example, a
            // duration of 3600 and a pool ending in 1800 seconds marks the reminder as seen.
            long reminderDuration = (int)SVProtoDatabase.GetSetting("EventBoardEventEndingHudReminderDuration");
            if (EventBoardEvent != null // is currently event
                && EventBoardEventPool.PoolItemStopTimestamp - SVTime.CurrentUnix() <= reminderDuration) // is now reminder
            {
                EventBoardManager.SawReminderMOTD = true;
            }

            if (EventBoardEvent != null)
            {
                UnqualifiedForEvent = EventBoardEvent.Unqualified;
            }
        }
        
        // This subscription runs on every Start, whether or not initialization happened here, and
        // pairs with the removal in OnDestroy.
        EventBoardManager.NewCurrentPool += OnNewCurrentPool; 
    }

    void OnDestroy()
    {
        EventBoardManager.NewCurrentPool -= OnNewCurrentPool;
    }

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);
        // If the parameters don't match, return.
        if (models.Length != REQUIRED_ARGUMENT_COUNT || (!(models[0] is EventBoardEvent) && (models[0] != null)))
        {
            return;
        }

        EventBoardEvent = models[0] as EventBoardEvent;
        
        if (EventBoardEvent != null)
        {
            if (EventBoardEvent.Data.milestones != null)
            {
                _milestoneStatusModels = new EventBoardEventMilestoneStatusModel[EventBoardEvent.Data.milestones.Length];
                for (int i = 0; i < EventBoardEvent.Data.milestones.Length; i++)
                {
                    // Only the last milestone is flagged as big. With 4 milestones, only index 3
                    // gets true.
                    bool isBig = (i == EventBoardEvent.Data.milestones.Length - 1);
                    _milestoneStatusModels[i] = new EventBoardEventMilestoneStatusModel(EventBoardEvent, i, isBig);
                }
            }
        }

        // Get best pool as our current data
        EventBoardEventPool = EventBoardManager.Instance.CurrentPool;
        // The pools are cached even when the event is null, so the timers can still run.
        NextBoardEventPool = EventBoardManager.Instance.QueuedPool;
    }

    /// <summary>
    /// Observed once per second. It returns -1 when there is no current pool.
    /// </summary>
    [Observe(ObserveFrequency.Second)]
    public float timeLeft
    {
        get
        {
            if (EventBoardEventPool == null)
            {
                return -1.0f;
            }
            float timeLeft = SVTime.SecondsUntil(EventBoardEventPool.PoolItemStopTimestamp);
            return timeLeft;
        }
    }

    public string descriptionTitle
    {
        get
        {
            if (EventBoardEvent == null || EventBoardEvent.Data == null)
            {
                return null;
            }

            return ZLoc.T("Dialogs", EventBoardEvent.Data.descriptionTitleKey);
        }
    }

    public string description
    {
        get
        {
            if (EventBoardEvent == null || EventBoardEvent.Data == null)
            {
                return null;
            }

            return ZLoc.T("Dialogs", EventBoardEvent.Data.descriptionKey);
        }
    }

    public string icon
    {
        get
        {
            if (EventBoardEvent == null || EventBoardEvent.Data == null)
            {
                return null;
            }

            return EventBoardEvent.Data.icon;
        }
    }

    public string bonusIcon
    {
        get
        {
            if (EventBoardEvent == null || EventBoardEvent.Data == null)
            {
                return null;
            }

            return EventBoardEvent.Data.bonusIcon;
        }
    }
    public string bonusQuantity
    {
        get
        {
            if (EventBoardEvent == null || EventBoardEvent.Data == null)
            {
                return null;
            }

            // An empty key yields an empty string instead of a lookup, so showBonusInfo treats
            // that part as absent.
            if (string.IsNullOrEmpty(EventBoardEvent.Data.bonusQuantityKey))
            {
                return string.Empty;
            }
            return ZLoc.T("Dialogs", EventBoardEvent.Data.bonusQuantityKey);
        }
    }

    public string bonusDescription
    {
        get
        {
            if (EventBoardEvent == null || EventBoardEvent.Data == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(EventBoardEvent.Data.bonusDescriptionKey))
            {
                return string.Empty;
            }
            return ZLoc.T("Dialogs", EventBoardEvent.Data.bonusDescriptionKey);
        }
    }

    // for the motd status block layout
    public bool showBonusInfo
    {
        get
        {
            // The bonus block is hidden only when the icon, quantity and description are all null
            // or empty.
            if (string.IsNullOrEmpty(bonusIcon) == true &&
                string.IsNullOrEmpty(bonusQuantity) == true &&
                string.IsNullOrEmpty(bonusDescription) == true)
            {
                return false;
            }
            return true;
        }
    }

    public float milestoneProgressRatio
    {
        get
        {
            if (EventBoardEvent == null)
            {
                return 0.0f;
            }
            return EventBoardEvent.GetMilestoneProgressRatio();
        }
    }

    public EventBoardEventMilestoneStatusModel[] milestoneStatusModels
    {
        get
        {
            return _milestoneStatusModels;
        }
    }

    public string progressText
    {
        get
        {
            if (EventBoardEvent == null)
            {
                return null;
            }

            // The text is built as progress over the milestone total. For example, progress 7 with
            // 5 past milestones and a current incremental milestone of 5 gives "7/10".
            return string.Empty
                + EventBoardEvent.GetMilestoneProgress()
                + "/"
                + (EventBoardEvent.PastTotalMilestones + EventBoardEvent.CurrentIncrementalMilestone).ToString();
        }
    }

    public string phylumStat
    {
        get
        {
            if (EventBoardEvent == null)
            {
                return null;
            }

            return (EventBoardEvent != null) ? EventBoardEvent.GetEventTypeStat() : "no_event";
        }
    }

    public string nextEventTitle
    {
        get
        {
            if (NextBoardEvent == null || NextBoardEvent.Data == null)
            {
                return null;
            }

            return ZLoc.T("Dialogs", NextBoardEvent.Data.descriptionTitleKey);
        }
    }

    [Observe(ObserveFrequency.Second)]
    public float nextEventStartsIn
    {
        get
        {
            // This returns -1 unless both the queued pool and a next event exist. NextBoardEvent
            // is assigned only through its protected setter, never inside this class.
            if (NextBoardEventPool == null || NextBoardEvent == null)
            {
                return -1.0f;
            }

            float timeLeft = SVTime.SecondsUntil(NextBoardEventPool.PoolItemStartTimestamp);
            return timeLeft;
        }
    }

    public bool hasNextEventPool
    {
        get
        {
            return NextBoardEventPool != null;
        }
    }

    public void OnCloseClick()
    {
        // Without an SVDialog on the same object, the card is hosted by MotdMainDialog and is
        // dismissed through it. With neither, the click is only logged.
        SVDialog dialog = GetComponent<SVDialog>();
        if (dialog == null)
        {
            if (MotdMainDialog == null)
            {
                SVDebugLog.SplunkLog("EventBoardEventViewModel.OnCloseClick dialog=null && MotdMainDialog=null", string.Empty, string.Empty);
                return;
            }
            MotdMainDialog.DismissCardNow(this);
        }
        else
        {
            dialog.CloseDialog();
        }
    }

    public void OnNewCurrentPool(EventBoardEventPool currentPool, EventBoardEventPool lastPool)
    {
        // A standalone dialog is closed and the board dialog is reopened to show the new pool. A
        // hosted card instead asks its host to rebuild all cards.
        SVDialog dialog = GetComponent<SVDialog>();
        if (dialog == null)
        {
            if (MotdMainDialog == null)
            {
                SVDebugLog.SplunkLog("EventBoardEventViewModel.OnNewCurrentPooldialog=null && MotdMainDialog=null", string.Empty, string.Empty);
                return;
            }
            MotdMainDialog.PopulateMotdCards();
        }
        else
        {
            dialog.CloseDialog();
            EventBoardManager.Instance.OpenEventBoardDialog();
        }
    }
}
