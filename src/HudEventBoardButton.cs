/*
 * View model for the HUD button that opens the event board. Start caches the current event and
 * pool, initializes itself if that has not happened yet, and subscribes to pool changes, resource
 * changes and HUD widget disabling. OnDestroy removes those same three handlers. Each of these
 * events makes views re-read isActive, which evaluates a configured expression setting. timeLeft
 * counts down to the pool item's stop time, and OnClick pans to the event board before spawning
 * its dialog.
 */
using UnityEngine;

public class HudEventBoardButton : ViewModelBase
{
    private EventBoardEvent _event;
    private EventBoardEventPool _pool;

    void Start()
    {
        if (EventBoardManager.Instance != null)
        {
            _event = EventBoardManager.Instance.CurrentEvent;
            _pool = EventBoardManager.Instance.CurrentPool;
        }

        if (!IsInitialized)
        {
            Initialize(null, null);
        }

        EventBoardManager.NewCurrentPool += OnNewCurrentPool;
        SVEngineNotifications.ResourceChanged += OnResourceChanged;
        HUDWidgetPriorityHandler.HudWidgetDisabled += OnHudWidgetDisabled;
    }

    private void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
    {
        // Only changes to these two item names refresh isActive; all other resource changes are
        // ignored.
        if (itemName == "Saw_Current_Event_Board_MOTD" || 
            itemName == "Saw_Current_Event_Board_Reminder_MOTD")
        {
            NotifyPropertyChanged("isActive");
        }
    }

    void OnDestroy()
    {
        EventBoardManager.NewCurrentPool -= OnNewCurrentPool;
        SVEngineNotifications.ResourceChanged -= OnResourceChanged;
        HUDWidgetPriorityHandler.HudWidgetDisabled -= OnHudWidgetDisabled;
    }

    public void OnNewCurrentPool(EventBoardEventPool currentPool, EventBoardEventPool lastPool)
    {
        if (EventBoardManager.Instance != null)
        {
            _event = EventBoardManager.Instance.CurrentEvent;
            // The pool comes from the event argument, while the event is re-read from the manager.
            _pool = currentPool;
        }
        NotifyPropertyChanged("isActive");
    }

    public void OnHudWidgetDisabled()
    {
        NotifyPropertyChanged("isActive");
    }

    [Observe(ObserveFrequency.Second)]
    public float timeLeft
    {
        get
        {
            // With no event cached, the countdown shows 0.
            if (_event == null)
            {
                return 0.0f;
            }

            float seconds = SVTime.SecondsUntil(_pool.PoolItemStopTimestamp);

            return seconds;
        }
    }

    public bool isActive
    {
        get
        {
            ProtoSetting expression = SVProtoDatabase.GetSetting("EventBoardHUDIconExpression");
            if (expression != null)
            {
                // Visibility depends only on the EventBoardHUDIconExpression setting, with false
                // when the setting is missing and false as the EvaluateOrDefault default.
                return expression.expressionValue.EvaluateOrDefault(false);
            }
            return false;
        }
    }

    public void OnClick()
    {
        // The fraction 0.15 is converted to the controller's non-normalized distance before the
        // pan.
        float f = SVRtsCameraController.GetNonNormalizedDistance(0.15f);

        GameActionUtils.PanCameraUninterrupted(
			EventBoard.Instance.transform.position,
			f,
			() =>
			{
                // The dialog is spawned from the callback passed to the pan, not right after the
                // pan starts.
                EventBoard.Instance.SpawnDialog();
			},
			false,
			false
		);
    }
}
